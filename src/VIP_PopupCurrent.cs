/*
 * Shows the player's current VIP level and that level's gift rows as a view that hides itself on
 * the header's back action. ShowCurrentVIP activates the object and runs Initialize. Initialize
 * waits for the scene, fetches VIP data if none is cached, and then either fills VIP_Info_Contents
 * or reports that there is no VIP level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Support;


// Step.1  [VIP] 버튼을 누르면 -> 현재 VIP 정보 표시 (only)
//  Step.2  왼쪽 상단 <go back> [ <<<< ] 버튼을 누르면 -> Close
public class VIP_PopupCurrent : MonoBehaviour {
	public VIP_Info_Contents infoContentsLayer;
	public CommonHeader commonHeader;
	public UILabel vipLevelLabel;
	
	void Start() {	
		ShowCurrentVIP();
	}
	
	public void ShowCurrentVIP()
	{	
		// This must come first, because Unity cannot start a coroutine on an inactive GameObject.
		gameObject.SetActive(true);
		
		StartCoroutine( Initialize() );
		
		// Set the close action
		if(commonHeader) {

			commonHeader.BackAction = delegate {
				gameObject.SetActive(false);
			};
		}
	}
	
	IEnumerator Initialize()
	{
		// Wait for scene to be initialized.
		while(SceneManager.Instance == null) {
			yield return new WaitForEndOfFrame();
		}

		if(Constant.clientVIPInformation == null || Constant.clientVIPInformation.vipGiftInfo == null ) {
			yield return StartCoroutine( ClientVIPInformation.UpdateVIPInfo() );
		}

		if(Constant.clientVIPInformation.vipGiftInfo != null && Constant.clientVIPInformation.vipGiftInfo.vipGift != null && Constant.clientVIPInformation.vipGiftInfo.vipGift.Count > 0) {
			if(vipLevelLabel) {
				vipLevelLabel.text = string.Format("{0}{1}", Constant.clientVIPInformation.vipGiftInfo.vipLevel, Localization.Localize("VIP_PROGRESS_STEP"));
			}

			// A level of 0 or lower gets a notice popup, and the view is closed instead of filled.
			if(Constant.clientVIPInformation.vipGiftInfo.vipLevel <= 0) {
				SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_VIP_LEVEL", null);
				gameObject.SetActive(false);
			}
			else {
				// Rows are built only when a gift entry matches the player's level exactly.
				// Otherwise the list is left as it was.
				VipGift gift = Constant.clientVIPInformation.vipGiftInfo.vipGift.Find((g) => (g.vipLevel == Constant.clientVIPInformation.vipGiftInfo.vipLevel));
				if(gift != null) {
					infoContentsLayer.SetCurrentVipInfo(Constant.clientVIPInformation.vipGiftInfo.vipLevel, gift);
				}
			}
		}
	}
}
