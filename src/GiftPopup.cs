using System;

/// <summary>
/// A gift for the player (the tutorial's gacha points): its message, and OK to take it.
/// </summary>
public class GiftPopup : CommonPopup
{
	public void ShowGift(string kind, Action closeAction)
	{
		Show(ButtonType.OK, "GIFT_" + kind.ToUpper(), closeAction);
	}
}
