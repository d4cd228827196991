using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Another player's card, opened from a ranking row (param[0]: the FriendSearch the server gave):
/// the nickname, level and revive star, the stage reached, and the first combat deck with its
/// totals. A long press on a card opens its monster's info.
/// </summary>
public class FriendInformationPopup : PanelBase
{
	public UILabel nicknameLabel;
	public UILabel levelLabel;
	public UILabel stageLabel;
	public UISprite starSprite;
	public PlayerScoreBestScore.MonsterDeckInfo monsterDeckInfo;

	public override void Show(params object[] param)
	{
		FriendSearch fs = param.Length > 0 ? param[0] as FriendSearch : null;
		if (fs == null)
			return;

		nicknameLabel.text = fs.nickname;
		levelLabel.text = "Lv " + fs.level;
		stageLabel.text = fs.themeNum + "-" + fs.stageNum;
		starSprite.spriteName = "icon_card_s_star_" + fs.reviveCount;
		starSprite.gameObject.SetActive(fs.reviveCount > 0 && fs.reviveCount < 6);

		monsterDeckInfo.CreateCard();
		monsterDeckInfo.onPressMonsterCard = m => SceneManager.ShowPanel("MonsterInfoPanel", m);
		monsterDeckInfo.Deck = fs.deckInfo;
		monsterDeckInfo.Initialize(fs);

		base.Show();
	}
}
