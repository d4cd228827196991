/*
 * Builds the gift rows for one VIP level inside a UIGrid. Each public setter removes every
 * existing VIP_Info_Bar, adds one bar for each gift type the VipGift reports as a bonus, and then
 * flags the grid to lay out its children again. SetVipInfo and SetVipInfoWithAnimation also set
 * the title and background tint, while SetCurrentVipInfo builds only the bars.
 */
using UnityEngine;

public class VIP_Info_Contents : MonoBehaviour {
	public UILabel titleLabel;
	public UISprite backgroundSprite;
	public GameObject vipInfoBarPrefab;
	public UIGrid grid;

	/// <summary>
	/// vipLevel is the player's level and gift is the level being shown. The title uses
	/// gift.vipLevel, and the background is tinted only when the two levels match.
	/// </summary>
	public void SetVipInfo(int vipLevel, VipGift gift)
	{
		if(titleLabel) {
			string msg = Localization.Localize("VIP_GIFT_TITLE");
			titleLabel.text = string.Format(msg, gift.vipLevel);
		}

		if(backgroundSprite) {
			if(vipLevel == gift.vipLevel) {
				backgroundSprite.color = new Color(115.0f / 255.0f, 195.0f / 255.0f, 1.0f, 1.0f);
			}
			else {
				backgroundSprite.color = Color.white;
			}
		}

		// Passing true also finds bars on inactive children, so hidden rows from an earlier call
		// are removed too. Destroy takes effect at the end of the frame.
		VIP_Info_Bar[] bars = grid.GetComponentsInChildren<VIP_Info_Bar>(true);
		foreach(VIP_Info_Bar bar in bars) {
			Destroy (bar.gameObject);
		}

		// Enum.GetValues returns the values in ascending order, which fixes the order of the rows.
		// VIP_GIFT_NONE is skipped.
		VIP_GIFT_TYPE[] types = (VIP_GIFT_TYPE[])System.Enum.GetValues(typeof(VIP_GIFT_TYPE));
		foreach(VIP_GIFT_TYPE type in types) {
			if(type == VIP_GIFT_TYPE.VIP_GIFT_NONE) {
				continue;
			}

			if(gift.HasBonus(type)) {
				AddGiftBar(vipLevel, gift, type);
			}
		}
		grid.repositionNow = true;
	}
	
	public void SetVipInfoWithAnimation(int vipLevel, VipGift gift)
	{
		if(titleLabel) {
			string msg = Localization.Localize("VIP_GIFT_TITLE");
			titleLabel.text = string.Format(msg, gift.vipLevel);
		}
		
		if(backgroundSprite) {
			if(vipLevel == gift.vipLevel) {
				backgroundSprite.color = new Color(115.0f / 255.0f, 195.0f / 255.0f, 1.0f, 1.0f);
			}
			else {
				backgroundSprite.color = Color.white;
			}
		}
		
		VIP_Info_Bar[] bars = grid.GetComponentsInChildren<VIP_Info_Bar>(true);
		foreach(VIP_Info_Bar bar in bars) {
			Destroy (bar.gameObject);
		}
		
		VIP_GIFT_TYPE[] types = (VIP_GIFT_TYPE[])System.Enum.GetValues(typeof(VIP_GIFT_TYPE));
		foreach(VIP_GIFT_TYPE type in types) {
			if(type == VIP_GIFT_TYPE.VIP_GIFT_NONE) {
				continue;
			}
			
			if(gift.HasBonus(type)) {
				AddGiftBar(vipLevel, gift, type);
			}
		}
		grid.repositionNow = true;
	}
	
	public void SetCurrentVipInfo(int vipLevel, VipGift gift)
	{
		VIP_Info_Bar[] bars = grid.GetComponentsInChildren<VIP_Info_Bar>(true);
		foreach(VIP_Info_Bar bar in bars) {
			Destroy (bar.gameObject);
		}
		
		VIP_GIFT_TYPE[] types = (VIP_GIFT_TYPE[])System.Enum.GetValues(typeof(VIP_GIFT_TYPE));
		foreach(VIP_GIFT_TYPE type in types) {
			if(type == VIP_GIFT_TYPE.VIP_GIFT_NONE) {
				continue;
			}
			
			if(gift.HasBonus(type)) {
				AddGiftBar(vipLevel, gift, type, true);
			}
		}
		grid.repositionNow = true;
	}

	/// <summary>
	/// isCurrentInfo switches the bar to SetBarRemainInfo with a fixed width of 600. Otherwise
	/// SetBarInfo fills it at the prefab's own width.
	/// </summary>
	void AddGiftBar(int vipLevel, VipGift gift, VIP_GIFT_TYPE type, bool isCurrentInfo = false)
	{
		// Create Info Bar
		VIP_Info_Bar bar = NGUITools.AddChild(grid.gameObject, vipInfoBarPrefab).GetComponent<VIP_Info_Bar> ();
		if(bar) {
			if(isCurrentInfo){
				bar.SetBarRemainInfo(vipLevel, gift, type);
				bar.SetWidth (600);
			}else{
				bar.SetBarInfo(vipLevel, gift, type);
			}
			
		}
	}
}
