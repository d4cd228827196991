/*
 * Adapts ListViewBase to whichever grid component is assigned: Grid is used whenever it is set,
 * otherwise ZeusGrid, so at least one of the two must be non-null for every member here.
 */
using UnityEngine;

public abstract class ListView<TItem, TValue> : ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public UIGrid Grid;
	public ZeusUIGrid ZeusGrid;

	public override GameObject GridGameObject => (Grid == null) ? ZeusGrid.gameObject : Grid.gameObject;

	public override void RepositionGrid()
	{
		DraggablePanel.DisableSpring();

		if (Grid == null)
		{
			ZeusGrid.repositionNow = true;
		}
		else
		{
			Grid.repositionNow = true;
		}
	}

	public override Vector2 GridCellSize
	{
		get
		{
			return (Grid != null) ? new Vector2(Grid.cellWidth, Grid.cellHeight) : new Vector2(ZeusGrid.cellWidth, ZeusGrid.cellHeight);
		}
	}

	public override int MaxPerLine
	{
		get
		{
			return (Grid != null) ? Grid.maxPerLine : ZeusGrid.maxPerLine;
		}
	}
}
