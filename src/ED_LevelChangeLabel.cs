using UnityEngine;

/// <summary>
/// Shows the new level of an essence dungeon run for a moment when it is reached.
/// </summary>
public class ED_LevelChangeLabel : MonoBehaviour
{
	public UILabel label;
	public float showTime = 1.5f;

	public void Play(int playLevel)
	{
		label.text = (playLevel + 1).ToString();
		gameObject.SetActive(true);
		CancelInvoke("Hide");
		Invoke("Hide", showTime);
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}
}
