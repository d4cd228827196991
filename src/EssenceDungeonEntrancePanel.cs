/*
 * Drives the essence dungeon entrance screen: deck selection, ranking display and starting a run.
 * Show starts Initialize to build the deck list and select the player's last-used deck, and
 * requests the overall ranking. That result passes through onLoadCompleteRanking into
 * InitializeRanking, which sets play counts, buttons and the EssenceDungeonRecord list.
 * OnClickSort switches between overall and friend rankings by issuing the other request, with
 * clicks disabled until ClickTimer re-enables them after success or error. OnClickGo needs the
 * ranking container loaded, since it decides the dungeon type and the essence-cap warning.
 */
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using UnityEngine;

public class EssenceDungeonEntrancePanel : PanelBase
{
	/// <summary>
	/// Records which ranking list is shown; OnClickSort requests the other one.
	/// </summary>
	private enum DisplayMode
	{
		OVEVRALL 		= 0,
		FRIEND_ONLY	= 1,
	}

	/// <summary>
	/// 정수 덱리스트
	/// </summary>
	public CombatDeckSelectPanel.DeckInfoPanel deckInfoPanel;
	public CombatDeckSelectPanel.DeckListPanel deckListPanel;

	public UILabel playCountLabel;
	public GameObject buttonCombat;
	public GameObject buttonPracticeCombat;
	public GameObject eventTag;

	public EssenceDungeonRecord essenceDungeonRecord;

	public UILabel sortButtonLabel;
	public UILabel essendungeonTitle;


	/// <summary>
	/// Deck change requested by PrevDeck or NextDeck, applied and reset to 0 in Update.
	/// </summary>
	private int combatDeckDelta = 0;
	/// <summary>
	/// Stays 0 until Initialize assigns it; ChangeDeck keeps it between 1 and 5.
	/// </summary>
	private DeckType combatDeckType = 0;
	/// <summary>
	/// Filled by the overall ranking response; OnClickGo does nothing while it is null.
	/// </summary>
	private RankingContainer rankingContainer = null;
	private DisplayMode displayMode = DisplayMode.OVEVRALL;
	private Player player;

	int mPage = 1;

	//----------------------------------------------------------------------
	// Properties
	//----------------------------------------------------------------------

	private DeckType selectedCombatDeckType { 
		get { return this.combatDeckType; }
		// Setting this refreshes the deck list and stats only once the inventory exists; otherwise
		// only the value is stored.
		set {
			this.combatDeckType = value;
			if(this.SceneManager.Inventory!=null) {
				this.deckListPanel.SetDeckType(this.SceneManager.Inventory, this.combatDeckType);
				this.UpdateDeckStats();
			}
		}
	}

	//----------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------

	private void Awake()
	{
		rankingContainer = null;
		
		base.gameObject.SetActive(false);
	}

	public override void Show(params object[] param)
	{
		base.Show(param);

		StartCoroutine(Initialize());

		// The ranking request goes out while Initialize is still waiting its first frame, so deck
		// setup and ranking loading overlap.
		SceneManager.Popup("LoadingPopup").ShowProgress<RankingContainer>(
			ApiRequestFactory.GetEssenceDungeonRanking(mPage),
			(result) => {
				onLoadCompleteRanking(result);
			},
			(errorCode, message) => {
				return onErrorLoadRanking(errorCode, message);
			}
		);
	}

	private void onLoadCompleteFriendRanking(List<Ranking> result)
	{
		if(result != null && essenceDungeonRecord != null) {
			int myRank = 0;
			if(player == null) {
				player = SessionUtil.FindPlayer();
			}
			// Friend ranks are assigned from list position, 1-based; myRank stays 0 when the
			// player is not in the list.
			for(int i = 0; i < result.Count; ++i) {
				result [i].rank = i + 1;
				// Uses the player field, read here when InitializeRanking has not set it yet.
				if(result [i].playerNum == player.playerNum) {
					myRank = i + 1;
				}
			}
			essenceDungeonRecord.ClearRecord();
			essenceDungeonRecord.AddList(result);
			// A myRank of 0 makes UpdateMyRank fall back to the overall rank held by the record.
			essenceDungeonRecord.UpdateMyRank(player, myRank);				
		}
		displayMode = DisplayMode.FRIEND_ONLY;
		// The sort button and the title use opposite order keys, and InitializeRanking swaps them
		// back for overall mode.
		sortButtonLabel.text = Localization.Localize("ESSENCE_DUNGEON_ORDER1");
		essendungeonTitle.text = Localization.Localize("ESSENCE_DUNGEON_TITLE") + " " + Localization.Localize("ESSENCE_DUNGEON_ORDER2");
		StartCoroutine(ClickTimer());	
	}

	IEnumerator ClickTimer()
	{
		// Re-enables clicks, disabled by OnClickSort, half a second after a ranking load finishes
		// or fails.
		yield return new WaitForSeconds(0.5f);
		SceneManager.EnableClick (true);

	}

	private void onLoadCompleteRanking(RankingContainer result)
	{
		rankingContainer = result;
		
		StartCoroutine(InitializeRanking());
	}

	private bool onErrorLoadRanking(int code, string msg) {
		// Clicks are re-enabled on failure too, so a failed request does not leave the screen
		// locked.
		StartCoroutine(ClickTimer());	
		return false;
	}

	private void OnClickSort()
	{
		SceneManager.EnableClick (false);
		// Requests the list for the mode not currently shown; the matching completion handler then
		// sets displayMode.
		switch(displayMode) {
		case DisplayMode.OVEVRALL:
			SceneManager.Popup("LoadingPopup").ShowProgress<List<Ranking>>(ApiRequestFactory.GetEssenceDungeonFriendRanking(),
				(result) => { 
				onLoadCompleteFriendRanking(result); 
			},
				(errorCode, message) => { return onErrorLoadRanking(errorCode, message); }
			);
			break;
		case DisplayMode.FRIEND_ONLY:
			SceneManager.Popup("LoadingPopup").ShowProgress<RankingContainer>(ApiRequestFactory.GetEssenceDungeonRanking(mPage),
				(result) => { 
				onLoadCompleteRanking(result);
				}, 
				(errorCode, message) => { return onErrorLoadRanking(errorCode, message); }
			);
			break;

		}
	}

	private IEnumerator Initialize()
	{
		// Waits one frame before building the deck list.
		yield return null;

		Player player = SessionUtil.FindPlayer ();
		
		deckListPanel.CreateCard(true);

		if (player != null) {
			// A last-used deck number of 0 or below falls back to deck 1.
			this.selectedCombatDeckType = (DeckType)(player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum);
		}
		// Hooks long press on each created card so it opens MonsterInfoPanel with that card's
		// monster.
		foreach (MonsterItem item in deckListPanel.Monsters) {
			if (item.UI != null && item.UI.Card != null) {
				item.UI.Card.LongPressAction = OnLongPressCard;
			}
		}
	}
	private void OnLongPressCard(MonsterCard card){
		Monster monster = card.Monster;
		if(monster!=null){
			SceneManager.ShowPanel("MonsterInfoPanel", new object[] { monster });
		}		
	}
	private IEnumerator InitializeRanking()
	{
		yield return null;

		player = SessionUtil.FindPlayer();
		
		if (this.rankingContainer != null) {
			
			if (playCountLabel != null) {
				playCountLabel.text = string.Format ("{0} / {1}", rankingContainer.possiblePlayCount, rankingContainer.maxPlayCount);
				var color = playCountLabel.GetComponent<TweenColor>();
				if(color) {
					// A maximum above 3 enables the color tween, and the event tag shows only when
					// plays also remain.
					color.enabled = rankingContainer.maxPlayCount > 3;
					eventTag.SetActive(rankingContainer.maxPlayCount > 3 && rankingContainer.possiblePlayCount > 0);
				} 
			}
			// 횟수 자체가 없으면 연습 버튼
			if (rankingContainer.possiblePlayCount < 1) {
				if (buttonPracticeCombat != null) {
					// The normal button is hidden only when a practice button exists to take its
					// place.
					buttonCombat.SetActive(false);
					buttonPracticeCombat.SetActive (true);
				}
			}
			
			if (essenceDungeonRecord != null) {
				essenceDungeonRecord.ClearRecord();
				essenceDungeonRecord.SetRecord(rankingContainer);	
			}

		}	
		displayMode = DisplayMode.OVEVRALL;
		sortButtonLabel.text = Localization.Localize("ESSENCE_DUNGEON_ORDER2");
		essendungeonTitle.text = Localization.Localize("ESSENCE_DUNGEON_TITLE") + " " + Localization.Localize("ESSENCE_DUNGEON_ORDER1");
		StartCoroutine(ClickTimer());			
	}

	private void UpdateDeckStats()
	{
		List<Monster> monsters = this.deckListPanel.GetDeck();
		this.deckListPanel.Update(monsters);
		this.deckInfoPanel.Update(monsters);
	}

	private void ChangeDeck(int delta)
	{
		// Clamps to decks 1 to 5; e.g. deck 5 with delta +1 stays 5, deck 1 with delta -1 stays 1.
		this.selectedCombatDeckType = (DeckType)Mathf.Clamp((int)this.combatDeckType + delta, 1, 5);
	}

	//----------------------------------------------------------------------
	// Callbacks
	//----------------------------------------------------------------------

	private void OnClickMoveDeck()
	{
		this.SceneManager.GoToScene ("deck", null);
	}
	
	private void Update()
	{

		// Deck changes are applied in Update, then the request is cleared so it takes effect once.
		if (this.combatDeckDelta != 0) {
			this.ChangeDeck(this.combatDeckDelta);
			this.combatDeckDelta = 0;
		}
	}

	private void PrevDeck()
	{
		this.combatDeckDelta = -1;
	}
	
	private void NextDeck()
	{
		this.combatDeckDelta = 1;
	}

	private void OnClickGo()
	{

		Player player = SessionUtil.FindPlayer ();
		
		if (this.rankingContainer == null || player == null) {
			return;
		}
		
		if (!this.rankingContainer.possibleCombat) {
			this.SceneManager.Popup ("CommonPopup").Show (CommonPopup.ButtonType.OK, "COULDNT_START_STAGE", null, null);
			return;
		}
		
		var param = new StageStartParam();
		// With plays left the run is ESSENCE, otherwise AMETHYST.
		param.dungeonType = (this.rankingContainer.possiblePlayCount > 0 ? StageStartParam.DungeonType.ESSENCE : StageStartParam.DungeonType.AMETHYST);
		param.CombatDeckNum = (int)this.combatDeckType;
		param.deckType = this.combatDeckType;
		param.configBGM = Constant.Configuration("bgm");
		param.configSFX = Constant.Configuration("sfx");
		param.configVibrate = Constant.Configuration("vibrate");
		if (param.dungeonType == StageStartParam.DungeonType.ESSENCE) {
			// Only an essence run checks the gem inventory; when the check reports full the start
			// is abandoned, and its callback leads to the gem scene.
			if (InventoryData.CheckGemInventoryFull (false, () => { 
				this.SceneManager.GoToScene("gem");
			})) {
				return;
			}
		}
		
		// Warns when the predicted reward would reach or pass the essence cap; e.g. max 100,
		// essence 90 and predicted 15 give 10 - 15 = -5, so the popup asks before loading.
		int remain_essence = player.maxEssence - player.essence;
		if(remain_essence - rankingContainer.predictRewardEssence <= 0 &&
		   param.dungeonType == StageStartParam.DungeonType.ESSENCE){
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "ED_MAX_ESSENCE",

			    ()=>{SceneManager.GoToScene ("loading", param);},
			    null, Localization.Localize("ED_MAX_ESSENCE_BTN"));
		}
		else{
			this.SceneManager.GoToScene ("loading", param);
		}

	}
}
