using UnityEngine;

/// <summary>
/// A tap on an item of a scrolled panel brings it to the panel's center.
/// </summary>
public class ClickToCenter : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	public void OnClick()
	{
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (draggablePanel != null)
			draggablePanel.MoveRelative(-transform.localPosition);
	}
}
