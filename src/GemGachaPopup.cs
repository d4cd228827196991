/*
 * Builds the gem gacha popup from a GatcharProduct. It sets up one or two buttons priced in gacha
 * points and two buttons priced in NEP, then slides the popup in or out with its TweenPosition.
 * SetButton must run before any click handler, because the handlers read the gachaPoint,
 * gachaGemProduct, gachaMax and premiumGemProducts values it stores. Every purchase click ends as
 * an "OnClickGacha" message to the parent object, carrying a GemPurchaseForm with the chosen
 * product and draw amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenrilin.Model;

public class GemGachaPopup : MonoBehaviour
{
	public UILabel freeLabel;
	public LeftTimeCounter freeTimer;
	
	/// <summary>
	/// Number of draws the second gacha-point button buys; it stays 1 unless SetButton finds points
	/// for at least two draws.
	/// </summary>
	private int gachaMax = 1;
	
	bool isShow;
	
	public void Show()
	{
		isShow = true;
		gameObject.SetActive(true);
		GetComponent<TweenPosition>().Play(true);
	}
	
	public void Hide()
	{
		isShow = false;
		
		GetComponent<TweenPosition>().Play(false);
	}
	
	public void SetProducts()
	{	
		
	}
	
	private int gachaPoint;
	private Product gachaGemProduct;
	private List<Product> premiumGemProducts;
	
	public void SetButton(int gacha, GatcharProduct product)
	{
		if (product == null)
		{
			throw new Exception("?");
		}
		
		gachaPoint = gacha;
		
		int count = product.gemGatchars.Count;
				
		if (product.gemGatchars != null)
		{
			if (product.gemGatchars.Find(m => m.priceMoneyType == MoneyType.GATCHAR_POINT) != null)
			{
				gachaGemProduct = product.gemGatchars.Find(m => m.priceMoneyType == MoneyType.GATCHAR_POINT);
			}
		}
		
		if (gachaGemProduct == null)
		{
			return;
		}
		
		// count feeds the grid offset at the end of SetButton; it is raised here and lowered again
		// if the second button is hidden.
		count++;
		
		// set Gacha buttons
		int price = gachaGemProduct.price;
		transform.FindChild("Grid/Button1/Label").GetComponent<UILabel>().text = price.ToString("N0");
		
		// The multi-draw button appears only when points cover two draws, e.g. price 100 with 150
		// points hides it and labels Button1 with the product amount.
		if (gacha < price * 2)
		{
			transform.FindChild("Grid/Button2").gameObject.SetActive(false);
			count--;
			transform.FindChild("Grid/Button1/LabelCount").GetComponent<UILabel>().text = gachaGemProduct.description + " " + string.Format(Localization.instance.Get("BAIT_COUNT"), gachaGemProduct.amount);
		}
		else
		{
			// Capped at 10 draws: 1250 points at price 100 gives 12, cut to 10, so Button2 shows
			// "1,000".
			int gachaCount = Mathf.Min(10, gacha / price);
			int gachaPrice = gachaCount * price;
			transform.FindChild("Grid/Button2/Label").GetComponent<UILabel>().text = gachaPrice.ToString("N0");
			transform.FindChild("Grid/Button2/LabelCount").GetComponent<UILabel>().text = gachaGemProduct.description + " " + string.Format(Localization.instance.Get("BAIT_COUNT"), gachaCount);
			transform.FindChild("Grid/Button2").gameObject.SetActive(true);
			
			gachaMax = gachaCount;
		}
		
		if (product.gemGatchars.FindAll(m => m.priceMoneyType == MoneyType.NEP) != null)
		{
			premiumGemProducts = product.gemGatchars.FindAll(m => m.priceMoneyType == MoneyType.NEP);
			// Ascending price order puts the cheapest NEP product on Button3 (index 0) and the
			// next one on Button4 (index 1).
			premiumGemProducts.Sort(delegate(Product a, Product b) {return a.price < b.price ? -1 : (a.price == b.price ? 0 : 1);});
		}
		
		// set NEP buttons
		transform.FindChild("Grid/Button3/Label").GetComponent<UILabel>().text = premiumGemProducts[0].price.ToString("N0");
		transform.FindChild("Grid/Button3/LabelCount").GetComponent<UILabel>().text = premiumGemProducts[0].description;
		
		// A free product shows the free label; otherwise a positive remaining time shows a synced
		// countdown that swaps to the label when it ends, and no time left hides both.
		if (premiumGemProducts[0].free)
		{
			freeLabel.gameObject.SetActive(true);
			freeTimer.gameObject.SetActive(false);
		}
		else
		{
			if (premiumGemProducts[0].remainFreeTime > 0F)
			{
				freeLabel.gameObject.SetActive(false);
				freeTimer.gameObject.SetActive(true);
				
				freeTimer.InitSync(premiumGemProducts[0].remainFreeTime, null, ()=>{freeLabel.gameObject.SetActive(true);freeTimer.gameObject.SetActive(false);}, premiumGemProducts[0].remainFreeTimeLastUpdated);
			}
			else
			{
				freeLabel.gameObject.SetActive(false);
				freeTimer.gameObject.SetActive(false);
			}
		}
		
		transform.FindChild("Grid/Button4/Label").GetComponent<UILabel>().text = premiumGemProducts[1].price.ToString("N0");
		transform.FindChild("Grid/Button4/LabelCount").GetComponent<UILabel>().text = premiumGemProducts[1].description;
				
		transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		// The grid's vertical offset follows count, e.g. 3 products with Button2 shown gives count
		// 4 and y = 60·4 − 120 = 120; with Button2 hidden, count 3 gives y = 60.
		transform.FindChild("Grid").transform.localPosition = new Vector3(0, 60 * count - 120, 0);
	}
	
	void OnClickGachaButton1()
	{
		// Points are checked against a single draw's price; a shortfall opens the common OK popup
		// instead of sending a purchase.
		if (gachaPoint < gachaGemProduct.price)
	    {
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_ENOUGH_GACHA", null, null);
			return;
		}
		
		OnClickGemNormalGacha(new GemPurchaseForm(){product = gachaGemProduct, amount = 1});
	}
	
	void OnClickGachaButton2()
	{
		// Uses gachaMax as set by the last SetButton call.
		OnClickGemNormalGacha(new GemPurchaseForm(){product = gachaGemProduct, amount = gachaMax});
	}
	
	void OnClickGemNormalGacha(object obj)
	{		
		// RequireReceiver makes Unity log an error if no component on the parent handles
		// OnClickGacha.
		gameObject.transform.parent.gameObject.SendMessage("OnClickGacha", obj, SendMessageOptions.RequireReceiver);
	}
	
	void OnClickNepButton1()
	{
		if (freeLabel != null)
		{
			// A visible free label marks the first NEP product as free, so the form sent to the
			// parent carries free = true.
			if (freeLabel.gameObject.activeSelf == true)
			{
				if (premiumGemProducts[0].free == false)
				{
					premiumGemProducts[0].free = true;
				}
			}
		}
		
		gameObject.transform.parent.gameObject.SendMessage("OnClickGacha", new GemPurchaseForm(){product = premiumGemProducts[0], amount = 1}, SendMessageOptions.RequireReceiver);
	}
	
	void OnClickNepButton2()
	{
		gameObject.transform.parent.gameObject.SendMessage("OnClickGacha", new GemPurchaseForm(){product = premiumGemProducts[1], amount = 1}, SendMessageOptions.RequireReceiver);
	}
}
