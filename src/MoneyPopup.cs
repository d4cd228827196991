/*
 * A popup that charges TUNE or ESSENCE with a shop product. ShopPopup turns the player away with a
 * message when that money is already full. Otherwise it shows the popup, and LoadShop fetches any
 * missing VIP daily data and shop data before Initialize picks the product and works out how many
 * charges are left. OnClickChargeButton checks the remaining count and the NEP balance, then
 * charges through the loading popup and animates the headers.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class MoneyPopup : CommonPopup {
	public MoneyType chargeType;
	private Shop shop = null;
	public UILabel priceLabel;
	public UILabel remainCountLabel;
	private Product product = null;
	private int remainChargeCount;
	public GameObject CommonHeaderPrefab;
	public CommonHeader.HeaderOptions headerOption;
	private CommonHeader header;

	void Awake () {
		// Sets the popup's z to -50 and the child header's z to -15; the header is added only when
		// CommonHeaderPrefab is set.
		Vector3 localPosition = transform.localPosition;
		localPosition.z = -50.0f;
		transform.localPosition = localPosition;
		
		// 헤더 프리팹
		if(CommonHeaderPrefab != null) {
			header = NGUITools.AddChild(gameObject, CommonHeaderPrefab).GetComponent<CommonHeader>();
			var pos = header.transform.localPosition;
			pos.z = -15.0f;
			header.transform.localPosition = pos;
			header.Options = headerOption;
		}		
	}
	
	void Start () {
		ShopPopup();	
	}

	/// <summary>
	/// Start calls this with no arguments, so shop is null and LoadShop fetches it.
	/// </summary>
	public void ShopPopup(Shop s = null, Action okAction = null, Action cancelAction = null) {
		var player = SessionUtil.FindPlayer();
		if(player == null) { return; }
		if(player.HasFullMoney(chargeType)) {
		
			string message = null;
			// Only TUNE and ESSENCE have a full-money message; any other type returns without a
			// message.
			switch(chargeType) {
			case MoneyType.TUNE:
				message = "POPUP_MAX_TUNE";
				break;
			case MoneyType.ESSENCE:
				message = "POPUP_MAX_ESSENCE";
				break;
			}
			if(!string.IsNullOrEmpty(message) && SceneManager.Instance != null) {
				SceneManager.Instance.ShowMessage(message);
			}
			return;
		}
		
		shop = s;
		Show(okAction, cancelAction);
		
		StartCoroutine(LoadShop());
	}
	
	/// <summary>
	/// When data is missing, clicks stay blocked for at least 0.3 seconds. The deadline is taken
	/// before the requests and waited out afterwards. When the data is already there, it goes
	/// straight to Initialize.
	/// </summary>
	private IEnumerator LoadShop() {
		if(shop == null || Constant.clientVIPInformation == null || Constant.clientVIPInformation.vipDaily == null) {
			SceneManager.Instance.EnableClick(false);

			var time = Time.time + 0.3f;
			
			// 일일 정보 받아오기
			if(Constant.clientVIPInformation == null || Constant.clientVIPInformation.vipDaily == null) {
				yield return StartCoroutine(ClientVIPInformation.UpdateDaily(true));
			}
			
			if(shop == null) {
				// get shop
				yield return StartCoroutine(ApiRequestFactory.GetShopInformation().Send<Shop>((r) => {
					shop = r;
				}));
			}

			while (Time.time < time) {
				yield return null;
			}
			SceneManager.Instance.EnableClick(true);
		}
		Initialize();
	}
	
	private void Initialize() {
		product = null;
		remainChargeCount = 0;
		var player = SessionUtil.FindPlayer();
		if(player == null) { return; }

		// 남은 횟수
		switch(chargeType) {
		case MoneyType.TUNE:
			product = shop.tuneProduct;
			// Three minus the charges used, plus the free daily charges, floored at 0. Example:
			// chargeTune 1 and freeTune 1 give 3 - 1 + 1 = 3. An essence count of 5 with no free
			// charges gives -2, then 0.
			remainChargeCount = 3 - player.chargeTune;
			break;
		case MoneyType.ESSENCE:
			product = shop.essenceProduct;
			remainChargeCount = 3 - player.chargeEssence;
			break;
		}
		if(product != null && priceLabel != null) {
			priceLabel.text = product.price.ToString("N0");
		}
		
		// 무료 일일충전 횟수
		if(Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipDaily != null) {
			switch(chargeType) {
			case MoneyType.TUNE:
				remainChargeCount += Constant.clientVIPInformation.vipDaily.freeTune;
				break;
			case MoneyType.ESSENCE:
				remainChargeCount += Constant.clientVIPInformation.vipDaily.freeEssence;
				break;
			}
		}
		
		remainChargeCount = Mathf.Max(0, remainChargeCount);
		if(remainCountLabel) {
			remainCountLabel.text = string.Format("{0}", remainChargeCount);
		}
	}

	private void OnClickChargeButton() {
		var player = SessionUtil.FindPlayer();
		if(player == null || player.HasFullMoney(chargeType) || SceneManager.Instance == null || product == null) { return; }

		string message = null;
		// With no charges left, an OK popup hides this one. When NEP is short, OK opens the NEP
		// popup and Cancel hides this one. Otherwise the popup hides and the charge for chargeType
		// starts.
		if(remainChargeCount <= 0) {
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "POPUP_NO_REMAIN_COUNT",  delegate{
				Hide();
			}, null);
			return;
		
		// 보유 네프로 튠 수로
		} else if(product.priceMoneyType == MoneyType.NEP && player.nep < product.price) {
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "POPUP_LACK_OF_NEP", OnClickNep, delegate{
				Hide();
			});
			return;
		}
		
		if(!string.IsNullOrEmpty(message)) {
			Hide();
			SceneManager.Instance.ShowMessage(message);
		} else {
			Hide();
			switch(chargeType) {
			case MoneyType.TUNE:
				ChargeTune(product);
				break;
			case MoneyType.ESSENCE:
				ChargeEssence(product);
				break;
			}
		}
	}
	
	// 네프 충전 팝업
	private void OnClickNep() {
		if(SceneManager.Instance != null) {
			SceneManager.Instance.Popup<NepPopup>("NepPopup").ShopPopup(shop);
		}
	}
	
	// get essence
	public void ChargeEssence(Product product) {
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress(
			ApiRequestFactory.ChargeEssence(product.productNum), 
			delegate {
				var p = SessionUtil.FindPlayer();
				// Spark rate falls as the money fills. Example: essence 30 of 100 gives 1.5 × 0.7
				// = 1.05; full essence gives 0.
				var sparkRate = 1.5f * (1.0f - (float)p.essence / (float)p.maxEssence);
				SceneManager.Instance.HeaderPanel.AnimateLastChange(sparkRate);
				// header is only created when CommonHeaderPrefab is set, so it is skipped without
				// one.
				if(header != null) {
					header.AnimateLastChange(sparkRate);
				}
				Hide();
				SceneManager.Instance.ShowMessage("POPUP_COMPLETE_ESSENCE");
			}, null);
	}
	
	
	// get tune
	public void ChargeTune(Product product) {
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress(
			ApiRequestFactory.ChargeTune(product.productNum), 
			delegate {
				var p = SessionUtil.FindPlayer();
				var sparkRate = 1.5f * (1.0f - (float)p.tune / (float)p.maxTune);
				SceneManager.Instance.HeaderPanel.AnimateLastChange(sparkRate);
				if(header != null) {
					header.AnimateLastChange(sparkRate);
				}
				Hide();
				SceneManager.Instance.ShowMessage("POPUP_COMPLETE_TUNE");
			}, null);
	}
	
	/// <summary>
	/// Error handler for a charge: closes this popup and the loading popup, shows the server
	/// message and returns true.
	/// </summary>
	bool OnErrorCharge(int code, string msg) {
		Hide();
		SceneManager.Instance.Popup("LoadingPopup").Hide();
		SceneManager.Instance.ShowMessage(msg);
		return true;
	}	
}
