using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>
/// The player's information ("myinfo"), as GetPlayerInformation answers it: nickname, level and
/// tier, the stage reached, the base HP and attack, the deck cost, the raids played. The tier-up
/// button shows while the player's tierUpEnable says so; a tier-up goes back to the home screen,
/// which then tells of it (RewardPanel's "tierupComplete").
/// </summary>
public class MyInfoPanel : PanelBase
{
	public UILabel nicknameLabel;
	public UILabel levelLabel;
	public UILabel tierLabel;
	public UILabel stageLabel;
	public UILabel hpLabel;
	public UILabel attackLabel;
	public UILabel deckCostLabel;
	public UILabel raidLabel;
	public GameObject tierUpButton;

	public override void Show(params object[] param)
	{
		base.Show(param);
		tierUpButton.SetActive(false);
		SceneManager.Popup("LoadingPopup").ShowProgress<FriendSearch>(ApiRequestFactory.GetPlayerInformation(), info =>
		{
			// The answer brought the player anew.
			Player player = SessionUtil.FindPlayer();
			tierLabel.text = string.Format("{0}{1}", player.tier, Localization.Localize("TIER_STEP"));
			tierUpButton.SetActive(player.tierUpEnable);
			nicknameLabel.text = info.nickname;
			levelLabel.text = "Lv " + info.level;
			stageLabel.text = info.themeNum + "-" + info.stageNum;
			hpLabel.text = info.baseHP.ToString("N0");
			attackLabel.text = info.baseAttackPower.ToString("N0");
			deckCostLabel.text = info.maxDeckCost.ToString();
			raidLabel.text = info.raidCount + " / " + info.raidDamage.ToString("N0");
		});
	}

	void OnClickTierUp()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.TierUp(), r => SceneManager.GoToScene("main", "tierupComplete"));
	}
}
