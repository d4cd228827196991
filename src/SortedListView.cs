/*
 * Shows items in a SortedGrid ordered by the caller's CompareItem delegate; InitList hooks
 * SortList into the grid before base setup, so the grid sorts its child transforms through
 * Compare.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SortedListView<TItem, TValue> : ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public delegate int CompareDelegate(TItem item1, TItem item2);

	public SortedGrid Grid;
	public CompareDelegate CompareItem;

	private int Compare(Transform x, Transform y)
	{
		TItem item1 = x.GetComponent<TItem>();
		TItem item2 = y.GetComponent<TItem>();

		if (CompareItem != null)
		{
			return CompareItem(item1, item2);
		}

		// With no CompareItem every pair compares equal, and since List.Sort is not stable the
		// resulting order need not match the original.
		return 0;
	}

	private void SortList(List<Transform> children)
	{
		children.Sort((x, y) => Compare(x, y));
	}

	public override void InitList(List<TValue> items)
	{
		Grid.SortAction = SortList;

		base.InitList(items);
	}

	public override GameObject GridGameObject => Grid.gameObject;

	public override void RepositionGrid()
	{
		Grid.Reposition();
	}

	public override Vector2 GridCellSize => new Vector2(Grid.cellWidth, Grid.cellHeight);

	public override int MaxPerLine => Grid.maxPerLine;
}
