/*
 * Asks how many of a bait to sell and shows the total price for that count. Show must run first,
 * because SetCount reads the bait.
 */
using System;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Asks how many of a bait to sell (one to all the player has).
/// </summary>
public class SellBaitPopup : CommonPopup
{
	public UILabel nameLabel;
	public UILabel countLabel;
	public UILabel priceLabel;

	Bait bait;
	int count;
	Action<int> sellAction;

	public int Count { get { return count; } }

	public void Show(Bait value, Action<int> onSell)
	{
		bait = value;
		sellAction = onSell;
		SetCount(1);
		nameLabel.text = bait.baitName;
		// The lambda reads count when OK is pressed, so the callback gets the last clamped value,
		// not the starting 1.
		Show(ButtonType.OK_CANCEL, "CONFIRM_SELL_BAIT", () => sellAction(count));
	}

	void SetCount(int n)
	{
		// Max(1, amount) keeps the upper bound at least 1. With an amount of 0 the count stays 1,
		// and with 5 in stock Plus stops at 5.
		count = Mathf.Clamp(n, 1, Mathf.Max(1, bait.amount));
		countLabel.text = count.ToString();
		priceLabel.text = (bait.sellPrice * count).ToString("N0");
	}

	void OnClickPlus() { SetCount(count + 1); }
	void OnClickMinus() { SetCount(count - 1); }
	void OnClickAll() { SetCount(bait.amount); }
}
