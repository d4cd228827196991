/*
 * A buy button for one sales product of a bait. Setting product switches the NEP or TUNE icon and
 * fills the price and amount labels. Reposition places the button in a row, and a click passes the
 * product to onClickHandler.
 */
using UnityEngine;
using Zenrilin.Model;
using System;

public class ButtonBuyBait : MonoBehaviour {
	public UILabel labelPrice;
	public UILabel labelAmount;
	public GameObject iconNep;
	public GameObject iconTune;
	private Product baitSales;
	public Action<Product> onClickHandler;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Reposition(int count) {
		// Index 0, 1 and 2 gives x of 0, 135 and 270 at a fixed y.
		transform.localPosition = new Vector3(count * 135, -285f, 0);
	}
	
	public Product product {
		get {
			return baitSales;
		}
		set {
			baitSales = value;
			
			if(iconNep != null) {
				iconNep.SetActive(baitSales.priceMoneyType == MoneyType.NEP);
			}
			
			if(iconTune != null) {
				iconTune.SetActive(baitSales.priceMoneyType == MoneyType.TUNE);
			}
			
			if(labelPrice != null) {
				labelPrice.text = string.Format("{0}", baitSales.price);
			}
			
			if(labelAmount != null) {
				// The localized BAIT_COUNT text is used as a format string with the bait amount as
				// its argument.
				labelAmount.text = string.Format(Localization.Localize("BAIT_COUNT"), baitSales.baitAmount);
			}
		}
	}

	public void OnClickButton() {
		if(onClickHandler != null) {
			onClickHandler(baitSales);
		}
	}
}
