using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of items made from ItemPrefab, one for each value: InitList builds them on the
/// grid (InitItem fills each), OnAddItem is told of each one, and a tap on an item goes to
/// OnPressItem and OnClickItem. ListView and SortedListView say which grid lays them out.
/// </summary>
[Serializable]
public abstract class ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public GameObject ItemPrefab;
	public UIDraggablePanel DraggablePanel;

	public Action<TItem, TValue> OnAddItem;
	public Action<TItem> OnPressItem;
	public Action<TItem> OnClickItem;

	readonly List<TItem> items = new List<TItem>();

	public List<TItem> Items { get { return items; } }

	public abstract GameObject GridGameObject { get; }
	public abstract void RepositionGrid();
	public abstract Vector2 GridCellSize { get; }
	public abstract int MaxPerLine { get; }

	protected abstract void InitItem(TItem item, TValue value);

	/// <summary>Replaces the items with one for each value; null clears the list.</summary>
	public virtual void InitList(List<TValue> values)
	{
		ClearItems();
		if (values != null)
		{
			foreach (TValue value in values)
			{
				TItem item = NGUITools.AddChild(GridGameObject, ItemPrefab).GetComponent<TItem>();
				item.gameObject.SetActive(true);
				InitItem(item, value);
				item.ClickAction = OnItemClicked;
				if (DraggablePanel != null)
					item.SetDraggablePanel(DraggablePanel, false);
				items.Add(item);
				if (OnAddItem != null)
					OnAddItem(item, value);
			}
		}
		RepositionGrid();
	}

	void OnItemClicked(TItem item)
	{
		if (OnPressItem != null)
			OnPressItem(item);
		if (OnClickItem != null)
			OnClickItem(item);
	}

	public void ClearItems()
	{
		foreach (TItem item in items)
		{
			if (item != null)
				NGUITools.Destroy(item.gameObject);
		}
		items.Clear();
	}

	public void ResetPosition()
	{
		if (DraggablePanel != null)
			DraggablePanel.ResetPosition();
	}

	/// <summary>Scrolls back to the top once the grid has laid the items out (the next frame).</summary>
	public IEnumerator ResetScrollPosition()
	{
		yield return null;
		ResetPosition();
	}
}
