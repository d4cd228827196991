using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>
/// Confirms the purchase of one bait pack. Without the money the charge popup is offered
/// instead; after the server's answer (which brings the new player and bait amounts)
/// onCompleteBuyBait is told.
/// </summary>
public class PopupBuyBait : CommonPopup
{
	public UILabel nameLabel;
	public UILabel amountLabel;
	public UILabel priceLabel;
	public Action<BaitProduct, Product> onCompleteBuyBait;

	BaitProduct baitProduct;
	Product product;

	public void ShowPopup(BaitProduct baitProduct, Product product)
	{
		this.baitProduct = baitProduct;
		this.product = product;
		nameLabel.text = baitProduct.baitName;
		amountLabel.text = string.Format(Localization.Localize("BAIT_COUNT"), product.baitAmount);
		priceLabel.text = product.price.ToString();
		Show(ButtonType.OK_CANCEL, "CONFIRM_BUY_BAIT", OnConfirm, null);
	}

	void OnConfirm()
	{
		Player player = SessionUtil.FindPlayer();
		if (product.NoMoney(player))
		{
			SceneManager.Instance.PopupChargeMoney(product.priceMoneyType);
			return;
		}
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress<bool>(ApiRequestFactory.PurchaseBait(product.productNum), r =>
		{
			if (onCompleteBuyBait != null)
				onCompleteBuyBait(baitProduct, product);
		});
	}
}
