using System;
using System.Collections;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// Sells NEP for real money: one button a pack of the shop (loaded when not handed in). A tap
/// starts the store's purchase through the IAPobject; a paid purchase closes the popup with its
/// OK action, a failed one leaves it open.
/// </summary>
public class NepPopup : CommonPopup
{
	public UIGrid grid;
	public GameObject itemPrefab;

	Shop shop;

	public void ShopPopup(Shop shop, Action okAction = null, Action cancelAction = null)
	{
		this.shop = shop;
		Show(okAction, cancelAction);
		StartCoroutine(LoadShop());
	}

	IEnumerator LoadShop()
	{
		if (shop == null || shop.nepProducts == null)
		{
			yield return StartCoroutine(ApiRequestFactory.GetShopInformation().Send<Shop>(r => shop = r));
		}
		if (shop == null || shop.nepProducts == null)
			yield break;

		foreach (Transform child in grid.transform)
			Destroy(child.gameObject);
		for (int i = 0; i < shop.nepProducts.Count; i++)
		{
			GameObject item = NGUITools.AddChild(grid.gameObject, itemPrefab);
			item.name = "Product" + i;
			item.SetActive(true);
			item.GetComponentInChildren<UILabel>().text = shop.nepProducts[i].name + " " + shop.nepProducts[i].price;
		}
		grid.Reposition();
	}

	/// <summary>A pack's button, named by its place in the list.</summary>
	void OnClickProduct(GameObject button)
	{
		Product product = shop.nepProducts[int.Parse(button.name.Substring("Product".Length))];
		IAPobject iap = SceneManager.Instance.iapObject;
		iap.onPaymentComplete = OnPaymentComplete;
		// Only the one-store purchases read an application id, and the game holds none.
		iap.StartPurchase(null, product.iapProductId, product, shop.nepProducts);
	}

	void OnPaymentComplete(Product product, bool success)
	{
		if (success)
			OnClickOk();
	}
}
