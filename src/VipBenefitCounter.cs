/*
 * Fills one VIP benefit badge and decides whether it is shown at all. For the given gift type,
 * SetVipBenefit reads the remaining count from the vipFree or vipDaily counters, or from
 * GetRemainCount. It hides the object when too little is left, and otherwise writes the benefit
 * text and the count into the two labels.
 */
using UnityEngine;

public class VipBenefitCounter : MonoBehaviour {

	public UILabel benefitLabel;
	public UILabel remainCountLabel;

	public void SetVipBenefit(VIP_GIFT_TYPE vipChanceType, ClientVIPInformation vipInfomation, int benefitAmount) {
		// Without VIP data the badge is hidden for every type.
		if (vipInfomation == null) {
			gameObject.SetActive(false);
			return;
		}

		// Each case either returns after hiding the badge or breaks to the SetActive(true) at the
		// end. A bare break therefore shows the badge with whatever the labels already hold.
		switch (vipChanceType)
		{
			case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
				break;

			case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.retryCount < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				// The bracketed hex is NGUI colour markup, and [-] in later cases ends the colour.
				// REMAIN_COUNT is a localized format string that takes the count as {0}.
				benefitLabel.text = "[a8ff00] FREE";
				remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), 
				                                       (vipInfomation.vipFree != null ? vipInfomation.vipFree.retryCount : 0).ToString());
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.raidFreeJoin < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00] FREE";
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), (vipInfomation.vipFree != null ? vipInfomation.vipFree.raidFreeJoin : 0).ToString());
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:
				if(vipInfomation.vipDaily == null || vipInfomation.vipDaily.growBonus < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				// The text shows the caller's benefitAmount, while visibility depends on the daily
				// growBonus count.
				benefitLabel.text = "exp[a8ff00] +" + benefitAmount.ToString();
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), (vipInfomation.vipDaily != null ? vipInfomation.vipDaily.growBonus : 0).ToString());
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.premiumGrow < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00]50% [-]OFF";
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), (vipInfomation.vipFree != null ? vipInfomation.vipFree.premiumGrow : 0).ToString());
				break;
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP: break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.freeShield < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
                // Only the bare count is written, and benefitLabel keeps whatever text it had.
                remainCountLabel.text = string.Format("{0}", (vipInfomation.vipFree != null ? vipInfomation.vipFree.freeShield : 0).ToString());
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS: break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER: break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM: break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO: 
				if(vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO) < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				// Shown as the count followed by the localized SECOND text, without the
				// REMAIN_COUNT format.
				remainCountLabel.text = vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO).ToString() + Localization.Localize("SECOND");
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.freeHoleSameMonster < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00] FREE";
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), (vipInfomation.vipFree != null ? vipInfomation.vipFree.freeHoleSameMonster : 0).ToString());
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:
				Debug.Log(vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY));
				if(vipInfomation.vipFree == null || vipInfomation.vipFree.freeHoleRetry < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00] FREE";
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY).ToString());
			break;
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:
				if(vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT) < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				// The VIP_ENTER_FEE_FREE text is prefixed to the formatted count in
				// remainCountLabel. benefitLabel is not written.
				remainCountLabel.text = Localization.Localize("VIP_ENTER_FEE_FREE") + " : " + string.Format(Localization.Localize("REMAIN_COUNT"), vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT).ToString());
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:
				// Shown only from 6 up, and the label shows the amount above 5. For example, a
				// count of 8 gives "+3" followed by the localized ADD text, while 5 or less hides
				// the badge.
				if(vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX) < 6 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00] " + Localization.Localize("CAN_COMBAT_COUNT");
				remainCountLabel.text = "+" + (vipInfomation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX) - 5).ToString() + " " + Localization.Localize("ADD");
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER: 
				// Like GROW_BONUS, this case reads vipDaily rather than vipFree.
				if(vipInfomation.vipDaily == null || vipInfomation.vipDaily.fatherHelp < 1 ) {
					gameObject.SetActive(false); 
					return;
				}
				benefitLabel.text = "[a8ff00] FREE";
                remainCountLabel.text = string.Format(Localization.Localize("REMAIN_COUNT"), (vipInfomation.vipDaily != null ? vipInfomation.vipDaily.fatherHelp : 0).ToString());
				break;
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS: break;
		}
		
		// Reached by every case that did not return, and by any value that no case matches.
		gameObject.SetActive(true);
	}
	
}
