/*
 * Fills the monster book's grid with one card item per collection entry and keeps them in order.
 * InitList destroys the old items, builds new ones and passes each card's tap and long press to
 * OnClickItem or OnLongPressItem. Setting SortBy then sorts the items and renames them so the grid
 * lays them out in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The monster book's grid: one item for each monster of the collection, in the order of SortBy.
/// A tap on an item goes to OnClickItem, a long press to OnLongPressItem.
/// </summary>
public class MonsterGridView : MonoBehaviour
{
	public UIGrid Grid;
	public GameObject ItemPrefab;
	public UIDraggablePanel DraggablePanel;

	public Action<MonsterGridViewItem> OnClickItem;
	public Action<MonsterGridViewItem> OnLongPressItem;

	readonly List<MonsterGridViewItem> items = new List<MonsterGridViewItem>();
	MonsterField sortBy = MonsterField.MONSTER_NAME;

	public List<MonsterGridViewItem> Items { get { return items; } }

	public MonsterField SortBy
	{
		get { return sortBy; }
		set
		{
			sortBy = value;
			Sort();
		}
	}

	public void InitList(List<MonsterCollectionData> monsters, MonsterField field, bool resetPosition)
	{
		foreach (MonsterGridViewItem item in items)
			Destroy(item.gameObject);
		items.Clear();
		foreach (MonsterCollectionData monster in monsters)
		{
			MonsterGridViewItem item = NGUITools.AddChild(Grid.gameObject, ItemPrefab).GetComponent<MonsterGridViewItem>();
			item.gameObject.SetActive(true);
			item.MonsterCollectionData = monster;
			// The lambdas capture the grid item and read the callbacks at tap time, so handlers
			// set after InitList still apply.
			item.Card.ClickAction = c => { if (OnClickItem != null) OnClickItem(item); };
			item.Card.LongPressAction = c => { if (OnLongPressItem != null) OnLongPressItem(item); };
			items.Add(item);
		}
		// This goes through the setter, so new items are sorted even when the field is unchanged.
		SortBy = field;
		if (resetPosition && DraggablePanel != null)
			DraggablePanel.ResetPosition();
	}

	void Sort()
	{
		items.Sort((a, b) => SimpleMonster.Compare(a.SimpleMonster, b.SimpleMonster, SimpleMonster.SortOrder[sortBy]));
		for (int i = 0; i < items.Count; i++)
			items[i].name = i.ToString("D4");
		Grid.sorted = true;
		Grid.Reposition();
	}
}
