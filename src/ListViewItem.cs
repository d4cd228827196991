using System;
using UnityEngine;

/// <summary>
/// One item of a list view. A tap runs ClickAction; holding it longer than LongPressTime runs
/// LongPressAction instead. SetDraggablePanel makes a drag on the item scroll the panel.
/// </summary>
public abstract class ListViewItem<T> : MonoBehaviour where T : ListViewItem<T>
{
	public float LongPressTime = 0.7f;

	public Action<T> ClickAction;
	public Action<T> LongPressAction;

	float pressedAt = -1f;
	bool longPressed;

	public void SetDraggablePanel(UIDraggablePanel panel, bool ownPanel)
	{
		UIDragPanelContents contents = GetComponent<UIDragPanelContents>() ?? gameObject.AddComponent<UIDragPanelContents>();
		contents.draggablePanel = panel;
	}

	void OnPress(bool pressed)
	{
		pressedAt = pressed ? Time.realtimeSinceStartup : -1f;
		if (pressed)
			longPressed = false;
	}

	void OnClick()
	{
		if (!longPressed && ClickAction != null)
			ClickAction((T)this);
	}

	protected void Update()
	{
		if (pressedAt < 0f || LongPressAction == null || Time.realtimeSinceStartup - pressedAt < LongPressTime)
			return;
		pressedAt = -1f;
		longPressed = true;
		LongPressAction((T)this);
	}
}
