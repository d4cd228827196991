using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The gacha point machine: one draw, or as many as the points pay for (at most ten). The choice
/// (the number of draws) goes to the gacha screen's OnClickGacha.
/// </summary>
public class CheapGachaPopup : MonoBehaviour
{
	public UILabel oneLabel;
	public UILabel maxLabel;
	public UIImageButton oneButton;
	public UIImageButton maxButton;

	public int MaxCount { get; private set; }

	public void SetButton(int gachaPoint, Product product)
	{
		MaxCount = product.price > 0 ? Mathf.Clamp(gachaPoint / product.price, 1, 10) : 1;
		oneLabel.text = product.price.ToString("N0");
		maxLabel.text = string.Format("{0} x{1}", (product.price * MaxCount).ToString("N0"), MaxCount);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void OnClickOne()
	{
		transform.parent.gameObject.SendMessage("OnClickGacha", 1, SendMessageOptions.RequireReceiver);
	}

	void OnClickMax()
	{
		transform.parent.gameObject.SendMessage("OnClickGacha", MaxCount, SendMessageOptions.RequireReceiver);
	}
}
