/*
 * Scrollable list of NEP gacha banners. SetProducts adds one banner per product to the grid and
 * wires each banner to call this popup's OnClickButton. That method passes the product up to the
 * parent as "OnClickGacha". Hide plays the tween in reverse, and a later OnFinishAnimation call
 * while hidden destroys all banners and deactivates the popup.
 */
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

using System.Collections.Generic;

public class NepGachaPopup : MonoBehaviour {
	
	bool isShow;
	
	Vector3 prevPosition;
	public GameObject bannerPrefab;
	public GameObject GridPanel;
	public GameObject DragablePanel;
	
	// Use this for initialization
	void Start () {
		prevPosition = DragablePanel.transform.localPosition;
	}
	
	public void SetProducts(List<Product> productSales)
	{
		// Banners are only added, so calling SetProducts again before the banners are destroyed
		// doubles the list.
		foreach (Product p in productSales)
		{
			GameObject go = GetBanner(p);
		}
		
		// Force to reposition grid which contains banners.
		UIGrid tableComponent = GridPanel.GetComponent<UIGrid>();
		// repositionNow makes the grid lay out the new children on its next update instead of
		// immediately.
		tableComponent.repositionNow = true;
	}
	
	private GameObject GetBanner(Product product)
	{
		GameObject restoreBanner = NGUITools.AddChild(GridPanel, bannerPrefab);
		
		NepGachaBannerButton eventFarm = restoreBanner.GetComponent<NepGachaBannerButton>();
		eventFarm.target =  this.gameObject;
        eventFarm.functionName = "OnClickButton";
        eventFarm.GatcharProductSales = product;
		
		return restoreBanner;
	}
	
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
	
	public void OnFinishAnimation()
	{
		// Clean-up runs only when the last state was Hide, so a call after Show leaves the banners
		// in place.
		if (!isShow)
		{
			foreach (NepGachaBannerButton chan in GridPanel.GetComponentsInChildren<NepGachaBannerButton>())
			{
				NGUITools.Destroy(chan.gameObject);
			}
			 
			gameObject.SetActive(false);
		}
	}
	
	public void OnClickButton(object obj)
	{
		gameObject.transform.parent.gameObject.SendMessage("OnClickGacha", obj, SendMessageOptions.RequireReceiver);
	}
}
