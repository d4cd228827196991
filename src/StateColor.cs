using UnityEngine;

/// <summary>
/// Colours its widget by state: its colour when enabled, grey when not.
/// </summary>
public class StateColor : MonoBehaviour
{
	public Color enabledColor = Color.white;
	public Color disabledColor = Color.gray;

	public void Enable(bool enable)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = enable ? enabledColor : disabledColor;
	}
}
