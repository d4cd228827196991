using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid whose children are put in order by SortAction before they are laid out.
/// </summary>
public class SortedGrid : UIGrid
{
	public Action<List<Transform>> SortAction;

	protected override void Sort(List<Transform> list)
	{
		if (SortAction != null)
			SortAction(list);
		else
			base.Sort(list);
	}
}
