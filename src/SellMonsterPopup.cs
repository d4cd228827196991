using System;
using System.Collections.Generic;
using Zenrilin.Model;

/// <summary>
/// Asks before monsters are sold: how many and for how much.
/// </summary>
public class SellMonsterPopup : CommonPopup
{
	public UILabel countLabel;

	public void Show(List<Monster> monsters, Action sellAction)
	{
		countLabel.text = monsters.Count.ToString();
		Show(ButtonType.OK_CANCEL, "CONFIRM_SELL_MONSTER", sellAction);
	}
}
