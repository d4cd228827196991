/*
 * Banner button for one gacha product. Setting GatcharProductSales fills the labels, the currency
 * sprite and the free/timer state. Start then loads the banner image from the product URL, or
 * shows the default banner when there is none, so the product must be assigned before Start runs.
 * A click forwards the product to the configured target method.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class NepGachaBannerButton : MonoBehaviour {
	
	public GameObject target;
	public string functionName;

	public UILabel descriptionLabel;
	public UILabel priceLabel;
	
	public GameObject spriteNep;
	public GameObject spriteGacha;
	
	public GameObject banner;
	public GameObject defaultBanner;
	
	public UILabel freeLabel;
	public LeftTimeCounter freeTimer;
	
	public GameObject freeLabelBg;
	
	Product product;
	
	public Product GatcharProductSales 
	{
		get {return product;}
		// The setter dereferences value without a check, so the product must not be null.
		set {
            product = value;
			
			NGUITools.SetActive(spriteNep, product.priceMoneyType == MoneyType.NEP);
			NGUITools.SetActive(spriteGacha, product.priceMoneyType == MoneyType.GATCHAR_POINT);
			
            descriptionLabel.text = string.Format("{0}", product.name);
            priceLabel.text = string.Format("{0}", product.price);
			
			if (product.free)
			{
				freeLabel.gameObject.SetActive(true);
				freeLabelBg.SetActive(true);
				freeTimer.gameObject.SetActive(false);
			}
			else
			{
				// This branch shows the countdown but leaves freeLabelBg as it was; the finish
				// callback turns only the label on.
				if (product.remainFreeTime > 0F)
				{
					freeLabel.gameObject.SetActive(false);
					freeTimer.gameObject.SetActive(true);
					
					freeTimer.InitSync(product.remainFreeTime, null, ()=>{freeLabel.gameObject.SetActive(true);freeTimer.gameObject.SetActive(false);}, product.remainFreeTimeLastUpdated);
				}
				else
				{
					freeLabel.gameObject.SetActive(false);
					freeLabelBg.SetActive(false);
					freeTimer.gameObject.SetActive(false);
				}
			}
        }
	}
	
	IEnumerator Start()
	{
		if (product != null)
		{
			if (!string.IsNullOrEmpty(product.imgUrl))
			{
				StartCoroutine(
				ApiRequestFactory.GetBannerImage(product.imgUrl)
				.GetBinary(onLoadBinary));
			}
			
			// The default banner shows only when no image URL exists; with a URL it is hidden
			// before the download completes.
			defaultBanner.SetActive(string.IsNullOrEmpty(product.imgUrl));
		}
		yield return null;
	}
	
	void onLoadBinary(byte[] data)
	{
		Texture2D tex = new Texture2D(435, 182, TextureFormat.ARGB32, false);
		// Texture2D.LoadImage resizes the texture to the decoded image, so the 435x182 size holds
		// only until it loads.
		tex.LoadImage(data);
		
		banner.renderer.material.mainTexture = tex;
		banner.renderer.material.shader = Shader.Find("Unlit/Premultiplied Colored");
	}
	
	public void OnClickButton()
	{
		if (target != null && !string.IsNullOrEmpty(functionName))
		{
			if (freeLabel != null)
			{
				if (freeLabel.gameObject.activeSelf == true)
				{
					// A visible free label marks the product free before it is sent, so the
					// receiver gets free = true.
					if (product.free == false)
					{
						product.free = true;
					}
				}
			}
			
			// Nothing is sent unless both target and functionName are set; DontRequireReceiver
			// keeps Unity silent if the target has no such method.
			target.SendMessage(functionName, product, SendMessageOptions.DontRequireReceiver);
		}
	}
}
