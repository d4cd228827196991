using UnityEngine;

/// <summary>
/// The deck change button of a fight: it counts the fight's time and the deck changes left.
/// </summary>
public class Ingame_DeckSelectButton : MonoBehaviour
{
	public UILabel countLabel;
	public float playTime;
	public int deckChangeCount;

	public void Reset()
	{
		playTime = 0f;
		deckChangeCount = 0;
		countLabel.text = string.Empty;
	}

	public void AddTime(float time)
	{
		playTime += time;
	}

	/// <summary>Shows how many deck changes are left.</summary>
	public void DecreaseDeckChangeCount(int left)
	{
		deckChangeCount = left;
		countLabel.text = left.ToString();
		GetComponentInChildren<UIImageButton>().isEnabled = left > 0;
	}
}
