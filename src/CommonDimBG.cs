using UnityEngine;

/// <summary>
/// The dim layer behind popups.
/// </summary>
public class CommonDimBG : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
