using System;
using System.Collections.Generic;
using Zenrilin.Model;

/// <summary>
/// Asks before monsters are sold: how many and for how much.
/// </summary>
public class SellMonsterPopup : CommonPopup
{
	public UILabel countLabel;
	public UILabel priceLabel;

	public void Show(List<Monster> monsters, Action sellAction)
	{
		int price = 0;
		monsters.ForEach(m => price += m.sellPrice);
		countLabel.text = monsters.Count.ToString();
		priceLabel.text = price.ToString("N0");
		Show(ButtonType.OK_CANCEL, "CONFIRM_SELL_MONSTER", sellAction);
	}
}
