using UnityEngine;

/// <summary>
/// Flashes the combo bar when a combo step earns skill points.
/// </summary>
public class ComboBonusHighlight : MonoBehaviour
{
	public GameObject highlight;
	public float showTime = 0.5f;

	public void Highlighting()
	{
		highlight.SetActive(true);
		CancelInvoke("HighlightEnd");
		Invoke("HighlightEnd", showTime);
	}

	void HighlightEnd()
	{
		highlight.SetActive(false);
	}
}
