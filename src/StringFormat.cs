using UnityEngine;

/// <summary>
/// A label that shows its localized format filled with values, e.g. "{0} / {1}".
/// </summary>
public class StringFormat : MonoBehaviour
{
	public UILabel label;
	public string format = "{0}";

	public void Format(params object[] args)
	{
		label.text = string.Format(Localization.Localize(format), args);
	}
}
