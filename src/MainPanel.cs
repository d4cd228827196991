/*
 * Drives the main hub screen. When shown with an optional Home snapshot, it fills the player
 * header, menu buttons, deck summary and last played theme from the session player and inventory.
 * It then runs the tutorial, smart advice, banners, notices and popups in that order. Without a
 * player or inventory it sends the user back to login. Nested serializable classes hold the
 * inspector references for each area and are initialized from Show, and later handlers reuse the
 * stored Home, such as stage start, mailbox close and the tower timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;


public class MainPanel : PanelBase
{

	/// <summary>
	/// Below this level the essence dungeon button is locked, its counter maximum is shown as 0,
	/// and a click shows a notice instead of changing scene.
	/// </summary>
	private const int ESSENCE_DUNGEON_LEVEL = 7;
	public const int ESSENCE_DUNGEON_COUNT_MAX = 3;
	/// <summary>
	/// Same gating for daily missions: locked, a zero counter maximum and a notice popup below this
	/// level.
	/// </summary>
	private const int DAILY_MISSION_LEVEL = 5;
	private const int DAILY_MISSION_COUNT_MAX = 5;
	private const int RAID_LEVEL = 10;
	/// <summary>
	/// The tower button is shown only when player.tier is at least this value and the hole is open.
	/// </summary>
	private const int TOWER_TIER_LIMIT = 5;

	// 팝업 메뉴
	public GameObject	InventoryPopupMenuPanel;
	public GameObject	PlayerPopupMenuPanel;
	public VIP_PopupCurrent vipPopupCurrent = null;
	public UILabel vipButtonLabel;
	public PlayerScorePopup playerScorePopup;
	public PopupSpecialGift popupSpecialGift;

	/// <summary>
	/// Header area with name, level, revive star, XP and combat power rank, plus a foldable layer
	/// whose state is stored in PlayerPrefs under "MainLayerFolding".
	/// </summary>
	[Serializable]
	public class PlayerInfoPanel
	{
		public UILabel id;
		public UILabel level;
		public UILabel percent;
		public UISlider xp;
		public UILabel tier;
		public UISprite star;
		public UILabel playerScoreRank;
		public UILabel playerScoreScore;

		public GameObject layer;
		public TweenRotation360 buttonTweener;

		TweenPosition foldTweener;
		TweenPosition unfoldTweener;
		bool isFolding;

		/// <summary>
		/// Refreshes the name, level, star and XP from the session player, and does nothing when
		/// there is none. Unlike Initialize, it leaves the score labels, tweeners and fold state
		/// untouched.
		/// </summary>
		public void UpdatePlayerInfo(){
			Player player = SessionUtil.FindPlayer();
			if( player != null )
			{
				id.text = player.nickname;
				// The level goes in {0} and the NGUI color code in {1}, so level 50 gives "Lv
				// [ff0000]50"; red starts at 50.
				level.text = string.Format("Lv [{1}]{0}", player.level, player.level >= 50 ? "ff0000":"beeb35");

				// A star shows only for revive counts 1 to 5, and the count becomes the sprite
				// suffix, e.g. 3 gives "icon_card_s_star_3". A count of 0 or 6 and above hides it.
				if( player.reviveCount > 0 && player.reviveCount < 6 ) {
					star.spriteName = "icon_card_s_star_" + player.reviveCount.ToString();
					star.gameObject.SetActive( true );
				}
				else {
					star.gameObject.SetActive( false );
				}

				// levelupProgressRate is a percent, so the slider gets it divided by 100, e.g. 45
				// gives 0.45.
				percent.text = player.ReachMaxLevel() ? "MAX" : string.Format("{0}%", player.levelupProgressRate );
				xp.sliderValue = player.levelupProgressRate / 100.0f;
			}
		}

		/// <summary>
		/// Full setup: the same fields as UpdatePlayerInfo, plus the combat power labels and the
		/// fold tweeners. The fold state is read from prefs. A null player leaves everything as it
		/// was.
		/// </summary>
		public void Initialize(Player player, Home home)
		{
			if (player == null) return;

			id.text		= player.nickname;
			level.text	=  string.Format("Lv [{1}]{0}", player.level, player.level >= 50 ? "ff0000":"beeb35");

			if( player.reviveCount > 0 && player.reviveCount < 6 ) {
				star.spriteName = "icon_card_s_star_" + player.reviveCount.ToString();
				star.gameObject.SetActive( true );
			}
			else {
				star.gameObject.SetActive( false );
			}


			percent.text	= player.ReachMaxLevel()  ? "MAX" :string.Format("{0}%", player.levelupProgressRate );
			xp.sliderValue	= player.levelupProgressRate / 100.0f;

			if( home != null && home.combatPowerList != null ) {
				// Ranks 1 to 100 show the rank with a localized suffix. Any other rank shows the
				// percent rounded to a whole number, e.g. 12.3 gives "12%".
				playerScoreRank.text =  home.combatPowerList.rank > 0 && home.combatPowerList.rank <= 100 ? home.combatPowerList.rank + Localization.Localize("RANK")  :
					string.Format("{0:N0}%", home.combatPowerList.percent );

				playerScoreScore.text = home.combatPowerList.myCombatPower.ToString("N0");
			}
			else {
				playerScoreRank.text = string.Empty;
				playerScoreScore.text = string.Empty;
			}


			// Tweeners on the layer are picked by tweenGroup: group 2 folds and group 1 unfolds.
			// If neither is found, Fold only writes the preference.
			var tweeners = layer.GetComponents<TweenPosition>();
			foreach( var tp in tweeners )
			{
				if( tp.tweenGroup == 2 )
					foldTweener = tp;
				else if( tp.tweenGroup == 1 )
					unfoldTweener = tp;
			}

			isFolding = PlayerPrefs.GetInt("MainLayerFolding", 0) == 1;

			// Until the tutorial is complete, the layer is treated as folded whatever the stored
			// preference says.
			if( player.tutorialStatus != TutorialStatus.COMPLETE ) {
				isFolding = true;
			}

			// Nothing is played when folded, so the layer keeps its current position. Unfolding
			// plays the unfold tween and writes 0 back to prefs.
			if( !isFolding ) {
				Fold( isFolding );
			}
		}

		/// <summary>
		/// Flips the state and saves it; called from the side button.
		/// </summary>
		public void Toggle()
		{
			isFolding = !isFolding;
			Fold( isFolding );
		}

		/// <summary>
		/// The preference is saved before any animation, so it persists even without a matching
		/// tweener. Reset then Play(true) restarts the tween from its start. The button tween runs
		/// forward when folding and in reverse when unfolding.
		/// </summary>
		public void Fold( bool folding )
		{
			PlayerPrefs.SetInt( "MainLayerFolding", folding ? 1 : 0 );
			PlayerPrefs.Save();

			if( folding && foldTweener != null )
			{
				foldTweener.Reset();
				foldTweener.Play( true );
				buttonTweener.Play( true );
			}
			else if( !folding && unfoldTweener != null )
			{
				unfoldTweener.Reset();
				unfoldTweener.Play( true );
				buttonTweener.Play( false );
			}
		}

	}

	/// <summary>
	/// References to every hub button, configured from player level, inventory counts, Home flags
	/// and the current daily event.
	/// </summary>
	[Serializable]
	public class ButtonGroup
	{
		public MainButton infoButton;
		public MainButton dailyMission;
		public MainButton upgrade;
		public MainButton  essenceDungeon;
		public MainButton achievement;
		public MainButton yard;
		public MainButton theme;
		public MainButton monsters;
		public MainButton grow;
		public MainButton shop;
		public MainButton gacha;		
		public MainButton notice;
		public MainButton mailbox;
		public MainButton raid;
		public MainButton towerInTheSky;
		public MainButton monsterBook;
		public MainButton inv;
		public MainButton gem;

		public GameObject reincarnation;

		/// <summary>
		/// Requires a non-null player and inventory. When home is null, the Home-driven counters,
		/// tags and event flags keep whatever they showed before. Also called again after an
		/// inventory extension.
		/// </summary>
		public void Initialize( Player player, Inventory inventory, Home home )
		{
			dailyMission.SetLock(player.level < DAILY_MISSION_LEVEL);
			upgrade.gameObject.SetActive( false );
			essenceDungeon.SetLock(player.level < ESSENCE_DUNGEON_LEVEL);
			raid.SetLock( player.level < RAID_LEVEL );

			if( home != null ) {
				if( home.raidStatus == RaidStatus.RUNNING ) {
					// titleLabels index 3 holds the raid progress text, so the raid button needs
					// at least four title labels.
					raid.titleLabels[3].text = Localization.Localize("MAIN_RAID_PROGRESS_1");
				}
				else {
					raid.titleLabels[3].text = Localization.Localize("MAIN_RAID_PROGRESS_2");					
				}
			}
			else {
				raid.titleLabels[3].text = Localization.Localize("MAIN_RAID_PROGRESS_2");
			}

			// new Collected 검색.
			Monster findedMonster = inventory.monsters.Find( m => m.newCollected );


			// Both the monster and inventory buttons show owned monsters over slot capacity. Their
			// new tag reflects newCollected flags as they stand before MonsterDeckInfo clears them
			// for deck monsters, because Show initializes this group first.
			monsters.SetCounter( inventory.monsters.Count , (int)player.inventorySlot );
			monsters.NewTag( findedMonster != null || (home != null && home.newCollectionMonster));
			inv.NewTag( findedMonster != null );
			inv.SetCounter( inventory.monsters.Count , (int)player.inventorySlot);
			// Counts only gems not in use, against a fixed maximum of 99.
			gem.SetCounter( inventory.playerGems.FindAll( g => !g.IsUsing ).Count , 99 );
			monsterBook.NewTag( home != null && home.newCollectionMonster );

			if( home != null ) {
				// 일일임무
				dailyMission.SetCounter((int)home.remainDailyMissionCount, player.level >= DAILY_MISSION_LEVEL ? DAILY_MISSION_COUNT_MAX : 0);
				dailyMission.SetSpecialTag(home.emergencyDailyMission);

				yard.NewTag( home.yardFull );

				shop.SetEvent( home.shopEvent );
				gacha.SetEvent( home.gatcharEvent );
				mailbox.NewTag( home.newArrivalMail );
				achievement.SetSpecialTag( home.approchAchievement );

				essenceDungeon.SetCounter( home.essenceDungeonPlayCount, player.level >= ESSENCE_DUNGEON_LEVEL ? home.essenceDungeonPlayMaxCount : 0);
				if( essenceDungeon.counterLabel ) {
					TweenColor tc = essenceDungeon.counterLabel.GetComponent<TweenColor>();
					if( tc ) {
						// The counter pulses only when the maximum exceeds 3 and plays remain,
						// e.g. max 4 with 2 left is on, and max 3 is always off.
						tc.enabled = home.essenceDungeonPlayMaxCount > 3 && home.essenceDungeonPlayCount > 0;
					}
				}
				notice.NewTag( home.newNotice );

				infoButton.NewTag( home.newNotice );
			}

			// Runs even without a Home, in which case the tower button is hidden.
			InitializeTowerButton( player, home );

			// 발탁 이벤트 적용
			if( Constant.dailyEvent != null && Constant.dailyEvent.isInTime ) {
				// Event highlights: grow and monsters for GROW, yard for the three yard event
				// types, theme for combat XP or event stage. Outside an active event these flags
				// are not touched.
				grow.SetEvent(Constant.dailyEvent.eventType == DailyEventType.GROW);
				monsters.SetEvent(Constant.dailyEvent.eventType == DailyEventType.GROW );
				yard.SetEvent(Constant.dailyEvent.eventType == DailyEventType.ESSENCE_YARD || Constant.dailyEvent.eventType == DailyEventType.GATCHAR_POINT_YARD || Constant.dailyEvent.eventType == DailyEventType.TUNE_YARD );
				theme.SetEvent(Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP || Constant.dailyEvent.eventType == DailyEventType.EVENT_STAGE );
			}
		}

		/// <summary>
		/// The tower button is visible only while the hole has seconds left, the player has the
		/// tier and the hole is open. Otherwise it is hidden. The counter shows the hole's time
		/// string. UpdateTowerLeftTime calls this again.
		/// </summary>
		public void InitializeTowerButton( Player player, Home home ) {
			if (player != null && home != null && home.hole != null && home.hole.leftSeconds > 0) {
				towerInTheSky.gameObject.SetActive(player.tier >= TOWER_TIER_LIMIT && home.hole.open);
				towerInTheSky.SetCounter( home.hole.GetTimeString() );
			}
			else {
				towerInTheSky.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Deck summary: fills the slot cards for the last used combat deck and shows the summed stats.
	/// </summary>
	[Serializable]
	public class MonsterDeckInfo
	{
		public UILabel deckNumber;
		public UILabel costCounter;
		public UILabel hp;
		public UILabel attack;
		public UILabel critFactor;
		public UILabel critRate;
		public MonsterItem[] monsters;

		public GameObject CardPrefab;
		
		public Action<Monster> onPressMonsterCard;
		
		DeckType deckType;
		/// <summary>
		/// Deck numbers below 1 map to deck type 1. Cards are created first because the Deck setter
		/// touches item.UI.Card. Stats are then summed from the filled slots.
		/// </summary>
		public void Initialize( Inventory inventory, Player player )
		{
			var deckNum = player.lastUseCombatDeckNum;
			deckType = (DeckType)( player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum );
			CreateCard();
			Deck = inventory.GetDeck( deckType );

			// Totals start from the player's base hp and attack, and each deck monster adds its
			// own stats.
			int hp = player.baseHp;
			int attack = player.baseAttackPower;
			int cost = 0;
			double critFactor = 0;
			double critRate = 0;

			Deck.ForEach( m => {
				cost += m.deckCost;
				hp += m.monsterStat.hp;
				attack += m.monsterStat.attackPower;
				critFactor += m.monsterStat.criticalAttackFactor;
				critRate += m.monsterStat.criticalAttackRate;
			});

			deckNumber.text = deckNum.ToString();
			// Cost over the maximum, with the part after the slash in grey, e.g. cost 12 and max
			// 20 give "12[cccccc]/20".
			costCounter.text = string.Format("{0}[cccccc]/{1}", cost, player.maxDeckCost );
			this.hp.text = hp.ToString("N0");
			this.attack.text = attack.ToString("N0");
			this.critFactor.text = critFactor.ToString("N2");
			// critRate sums fractions and is shown times 100, e.g. 0.15 plus 0.10 gives "25%".
			this.critRate.text =  string.Format("{0:N0}%", critRate * 100d );
		}

		/// <summary>
		/// Builds a new list on each read from the slots holding a monster, in slot order. Editing
		/// the list does not change the slots.
		/// </summary>
		public List<Monster> Deck
		{
			get
			{
				var deck = new List<Monster>();
				foreach( var monsterItem in monsters )
				{
					if( monsterItem.Monster != null )
						deck.Add( monsterItem.Monster );
				}

				return deck;
			}
			// Each slot takes the monster whose slot number for the current deckType matches its
			// own, or null, which hides the card. Placed monsters lose their newCollected flag.
			private set
			{
				foreach( var monsterItem in monsters )
				{
					// Local copy captured by the Find predicate for this slot.
					var item = monsterItem;

					var m = value.Find( mm => mm.GetSlotNumber( deckType ) == item.slotNumber );

					if( m != null ) {
						m.newCollected = false;
					}

					item.Monster = m;

					item.UI.Card.gameObject.SetActive( m != null );
					// Long-press handlers read onPressMonsterCard at press time, so it can be
					// assigned after Initialize, as Show does.
					item.UI.Card.LongPressAction = ( MonsterCard i ) => {
						if( onPressMonsterCard != null )
							onPressMonsterCard( i.Monster );
					};
					item.LongPressAction = ( MonsterItem i ) => {
						if( onPressMonsterCard != null )
							onPressMonsterCard( i.Monster );
					};

					item.ClickAction = ( MonsterItem obj ) => {
						SceneManager.Instance.GoToScene("deck", null);
					};
				}
			}
		}

		/// <summary>
		/// Instantiates the card prefab under each slot's "Card" child only where no card exists
		/// yet, so repeated calls reuse existing cards.
		/// </summary>
		void CreateCard()
		{
			foreach( var monsterItem in monsters )
			{
				if( monsterItem.UI.Card == null )
				{
					monsterItem.UI.Card = NGUITools.AddChild( monsterItem.transform.FindChild("Card").gameObject, CardPrefab ).GetComponent<MonsterCard>();
					monsterItem.UI.Card.EnableSkillIcon = true;
					monsterItem.UI.Card.showCardLock = false;
					monsterItem.AttachCardAction();
					monsterItem.UI.Card.LongPressAction = ( MonsterCard item ) => {
						if( onPressMonsterCard != null )
							onPressMonsterCard( item.Monster );
					};
				}
			}
		}
	}

	[Serializable]
	public class LastPlayedThemeInfo
	{
		public UISprite themeSprite;
		public UILabel themeName;
		public void Initialize( Home home )
		{
			if( home != null && home.playableTheme != null ) {
				themeSprite.spriteName = SpriteName.Theme( home.playableTheme );
				// Theme and stage numbers are clamped to 1 to 99, e.g. theme 0 and stage 5 give
				// "1-5". Without a theme the sprite is left unchanged and the name shows "-".
				themeName.text = string.Format( "{0}-{1}", Mathf.Clamp(home.playableTheme.themeNum,1,99), Mathf.Clamp((int)home.stageNum,1,99));
			}
			else {
				themeName.text = "-";
			}
		}
	}


	public PlayerInfoPanel playerInfoPanel;
	public ButtonGroup buttonGroup;
	public MonsterDeckInfo monsterDeckInfo;
	public LastPlayedThemeInfo lastPlayedThemeInfo;
	public AudioClip themeSound;

	public PostBox postBox;

	public GameObject upgradeButton;
	public UILabel tierLabel;


	/// <summary>
	/// Home from the last Show that passed one. Later Show calls without a Home keep it.
	/// </summary>
	Home home;

	/// <summary>
	/// False while the main tutorial prefab plays, which makes the back button do nothing.
	/// </summary>
	bool enableExit = true;

	void Awake()
	{
		// Subscribed once in Awake, so every postbox close updates the mail flag and tag.
		postBox.OnClosePostbox += OnClosePostbox;
	}

	/// <summary>
	/// Called every 0.2 s once Show starts the repeat. The button is rebuilt only when
	/// UpdateLeftSeconds returns true.
	/// </summary>
	void UpdateTowerLeftTime()
	{
		var player = SessionUtil.FindPlayer();

		if( home != null && home.hole != null && home.hole.UpdateLeftSeconds() ) {
			buttonGroup.InitializeTowerButton( player, home );
		}
	}

	/// <summary>
	/// Shows VIP level 0 when no VIP gift info is loaded, then refreshes the header.
	/// </summary>
	public void UpdateVipInfo() {
		int val = 0;

		if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipGiftInfo != null)
			val = Constant.clientVIPInformation.vipGiftInfo.vipLevel;

		if (vipButtonLabel) 
			vipButtonLabel.text = string.Format("VIP : {0}", val);

		// 통합 메뉴에서 표시
		playerInfoPanel.UpdatePlayerInfo();
	}

	public override void Show( params object[] param )
	{	
		base.Show( param );

		SceneManager.DestroyPanel("RewardPanel");

		// The stored Home is replaced only when the first parameter is a Home.
		if( param.Length > 0 && param[0] is Home ) {
			home = param[0] as Home;
		}

		var player = SessionUtil.FindPlayer();

		// Both the player and the inventory are required. Otherwise the user goes to login and no
		// later step runs.
		if(player != null && SceneManager.Inventory != null )
		{
		    buttonGroup.Initialize( player, SceneManager.Inventory, home );
			playerInfoPanel.Initialize( player, home );
			monsterDeckInfo.Initialize( SceneManager.Inventory, player );
		    monsterDeckInfo.onPressMonsterCard = OnLongPressCard;
		    lastPlayedThemeInfo.Initialize(home);

			if( player.level >= 50 && player.reviveCount < 5 && home != null && home.reviveEnable ) {
				buttonGroup.reincarnation.SetActive(true);
			}
			else {
				buttonGroup.reincarnation.SetActive(false);
			}

			buttonGroup.reincarnation.SetActive(false);

			if( home != null && home.hole != null && home.hole.open ) {
				// First refresh after 1 s, then every 0.2 s, only while the hole is open at show
				// time.
				InvokeRepeating("UpdateTowerLeftTime", 1.0f, 0.2f );
			}
		}
		else
		{
			SceneManager.GoToScene("login","game");
			return;
		}

		if( player != null ) {
			UpdateVipInfo();
			tierLabel.text = string.Format("{0}{1}", player.tier, Localization.Localize("TIER_STEP"));
			upgradeButton.SetActive( player.tierUpEnable );
		}

		// 튜토리얼이 완료되지 않았다면 튜토리얼을 불러옴
		if (player.tutorialStatus != TutorialStatus.COMPLETE)
		{
			// 첫 튜토리얼이라면 일단 전투로 넘긴다
			if (player.tutorialStatus == TutorialStatus.NONE)
			{
				// First tutorial stage: skips the rest of the hub setup and enters combat in
				// tutorial mode with the current audio and vibrate settings.
				StageStartParam _param = new StageStartParam()
				{
					configBGM = Constant.Configuration("bgm"),
					configSFX = Constant.Configuration("sfx"),
					configVibrate = Constant.Configuration("vibrate"),
					tutorial = true
				};

				SceneManager.GoToScene("ingame", _param);
				return;
			}
			else
			{
				// Later tutorial stages load the main tutorial prefab under the panel's parent.
				// The back button stays disabled until it reports finished.
				GameObject obj = Resources.Load<GameObject>("Tutorial/Tutorial_01_Main");
				if (obj != null)
				{
					GameObject go = NGUITools.AddChild(gameObject.transform.parent.gameObject, obj);
					var tut = go.GetComponent<Tutorial>();

					enableExit = false;
					tut.OnFinishTutorial += (sender, e) => { enableExit = true; };
					tut.Play();
				}
			}
		}

		// 현재 보여줄 Smart Advice 가 있다면 패널에 추가
		SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
		// Tier-up and reincarnation banners appear only when no smart advice was shown. The
		// tier-up OK popup opens after the banner animation ends.
		if (SceneManager.SmartAdviceOnEnter() == false)
		{
			// 공지사항 보다 튜토리얼이 우선이기 때문에 분리.
			if( home != null && home.tierUpComplete ) {
				SceneManager.Popup<BannerText>("BannerText").ShowBanner( Localization.Localize("MAIN_TIERUP_COMPLETE"), false ).onFinishAnimation =
					() => {
						SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "TIUP_2_UPGRADE", null, null );
					};
			}

			if( home != null && home.reincarnation ) {
				// The localization key is suffixed with the revive count, e.g.
				// "REINCARNATION_END2".
				SceneManager.Popup<BannerText>("BannerText").ShowBanner(
					Localization.Localize("REINCARNATION_END" + player.reviveCount.ToString()), false );
			}
		}

		// With notices pending, the notice panel opens and this Show skips Android push setup, the
		// on-time reward popup and the gift popup.
		if (home != null && home.notices != null && home.notices.Count > 0)
		{
			SceneManager.ShowPanel("NoticePanel", new object[] { home.notices });
		}
		else
		{
			if( Application.platform == RuntimePlatform.Android ) {
				Debug.Log("*** start android init");
				StartCoroutine( InitAndroidDevice() );
			}

			SceneManager.DestroyPanel("NoticePanel");

			if( home != null && home.onTimeEventReward ) {
				// The flag is cleared on the stored Home so the popup shows once per Home.
				home.onTimeEventReward = false;
				SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "ONTIME_EVENT_POPUP", null, null);
			}

			if( home != null && home.sendedGatchar > 0 ) {
				popupSpecialGift.Show( home.sendedGatchar );
			}
		}


		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Waits one frame, then reuses a stored GCM key or registers and waits for the callback to
	/// deliver one.
	/// </summary>
	IEnumerator InitAndroidDevice()
	{
		yield return null;

		Debug.Log(SceneManager.iapObject);
		Debug.Log(SceneManager.iapObject);
		if( Application.platform == RuntimePlatform.Android && SceneManager.iapObject != null ) {
			string key = SceneManager.iapObject.GetGCMKey();
			
			if( string.IsNullOrEmpty( key ) ) {
				SceneManager.iapObject.onRegisteredGCM = this.onRegisteredGCM;
				SceneManager.iapObject.RegistGCM();
			}
			else {
				onRegisteredGCM(key);
			}
		}
	}

	/// <summary>
	/// Empty keys are ignored and nothing is sent.
	/// </summary>
	void onRegisteredGCM( string key )
	{
		if( !string.IsNullOrEmpty( key ) ) {
			StartCoroutine( RegistGCMKey( key ));
		}
	}

	/// <summary>
	/// Sends the device identifier and push key to the server and waits for the request coroutine
	/// to finish.
	/// </summary>
	IEnumerator RegistGCMKey( string key )
	{
		GCMRequestData data = new GCMRequestData
		{
			di = SystemInfo.deviceUniqueIdentifier,
			dt = key
		};

		yield return StartCoroutine(ApiRequestFactory.RegistGCMKey(data).Send(null));
	}

	/// <summary>
	/// Handles the "extendSlot" advice. With less than 50 NEP it opens the charge popup, whose
	/// callback runs this handler again. Otherwise it extends the inventory and refreshes the
	/// buttons.
	/// </summary>
	void OnCloseSmartAdviceGameObject(SmartAdvice a)
	{
		Player player = SessionUtil.FindPlayer();
		if (player == null) return;

		if (a.parameterObject != null && a.parameterObject is string)
		{
			switch ((string)a.parameterObject)
			{
				case "extendSlot":
					if( !player.HasMoney(MoneyType.NEP, 50) ) {
						SceneManager.PopupChargeMoney( MoneyType.NEP, ()=>{ OnCloseSmartAdviceGameObject(a); }, null);
					}
					else {
						SceneManager.InventoryData.ExtendInventory( onExtendInventory );
					}

					break;
			}
		}
	}

	/// <summary>
	/// The result flag is not checked, so the buttons are rebuilt either way.
	/// </summary>
	void onExtendInventory(bool r)
	{
		var player = SessionUtil.FindPlayer();

		if(player != null && SceneManager.Inventory != null )
		{
			buttonGroup.Initialize( player, SceneManager.Inventory, home );
		}
	}

	void OnLongPressCard( Monster monster )
	{
		if (monster != null)
		{
			SceneManager.ShowPanel( "MonsterInfoPanel", monster );
		}
	}

	void OnClickSideButton()
	{
		playerInfoPanel.Toggle();
	}

	void OnClickHelp()
	{
		SceneManager.Popup( "PopupCardInfo").Show();
	}
	
	/// <summary>
	/// Opens the community page. The sign is the MD5 of the query fields, concatenated in query
	/// order and followed by the key string. The account and nickname are lowercased.
	/// </summary>
	void onClickCafe()
	{
		var player = SessionUtil.FindPlayer();
		if( player == null || Constant.naverPlayer == null )
			return;

		string channel = "gardetro";
		string accounts = Constant.naverPlayer.memberNo.ToLower();
		string game = "th";
		string server = "0";
		string role = SessionUtil.FindNick().ToLower();
		string time = FunctionUtil.DateTimeToJavaTimeStamp( System.DateTime.Now ).ToString();

		string key = "CAFE_SIGN_KEY";
		string sign = FunctionUtil.GetMD5String( channel + accounts + game + server + role + time + key );


		Application.OpenURL(Localization.Localize("CAFE_URL")+ "channel=" + channel + "&accounts=" + accounts + "&game=" + game + "&server=" + server + "&role=" + role + "&time="+time+"&sign=" + sign );
	}

	void OnClickTower()
	{
		SceneManager.GoToScene("theme", "tower");
	}

	void MoveYard()
	{
		if( SceneManager != null ) {
			SceneManager.GoToScene("yard", null);
		}
	}

	// 의상 (팝업 메뉴 호출)
	void OpenInventoryPopupMenu()
	{
		// Opening one popup menu closes the other; clicking again toggles it.
		ClosePlayerPopupMenu();
		
		NGUITools.SetActive( InventoryPopupMenuPanel, !NGUITools.GetActive( InventoryPopupMenuPanel ) );
	}

	void CloseInventoryPopupMenu()
	{
		InventoryPopupMenuPanel.SetActive(false);
	}

	void MoveInventory()
	{
		SceneManager.GoToScene("inventory", null);
	}
	
	// 성장
	void MoveGrow()
	{
		SceneManager.GoToScene("grow", null);
		
	}
	void MoveUpgrade(){
		
		SceneManager.GoToScene("upgrade" , null);
	}

	// 믹스
	void MoveMix()
	{
		SceneManager.GoToScene("mix", null);		
	}

	// 장착 보석
	void MoveGemEquip()
	{
		SceneManager.GoToScene("gem", GemPanel.GemPanelDisplayMode.EQUIP );
		
	}
	
	// 보유 보석
	void MoveGemInventory()
	{
		SceneManager.GoToScene("gem", null);		
	}

	

	// 우편함
	void OnClickPostBox()
	{
		postBox.Show();
	}
	
	/// <summary>
	/// leftMail tells whether unread mail remains. It syncs both the Home flag and the mailbox tag.
	/// </summary>
	void OnClosePostbox( bool leftMail ) {
		if( home != null ) {
			home.newArrivalMail = leftMail;
			buttonGroup.mailbox.NewTag( leftMail );
		}
	}
	// 테마
	void MoveTheme()
	{
		if (themeSound != null)
			MusicManager.PlaySoundOneShot( themeSound );

		if( SceneManager != null ) {
			
			SceneManager.GoToScene("theme", null);
		}
	}
	
	// 상점
	void MoveShop()
	{
		SceneManager.GoToScene("shop", null);
	}

	void MoveGacha()
	{
		SceneManager.GoToScene("gacha", null);
	}

	void MoveMonsterBook() {
		SceneManager.GoToScene("monsterBook", null);
	}

	void OnClickPlayerButton()
	{
		CloseInventoryPopupMenu();
		
		NGUITools.SetActive( PlayerPopupMenuPanel, !NGUITools.GetActive( PlayerPopupMenuPanel ) );
	}

	void ClosePlayerPopupMenu()
	{
		NGUITools.SetActive( PlayerPopupMenuPanel, false );
	}

	void OnClickUpgrade()
	{
		SceneManager.GoToScene("myinfo",null);
	}

	void MoveMyInfo()
	{
		SceneManager.GoToScene("myinfo", null);
	}
	
	// 설정
	void MoveConfig()
	{
		SceneManager.GoToScene("setup",null);
	}

	// 공지
	void MoveNotice()
	{
		SceneManager.GoToScene("notice", null);
	}

	// 업적
	void MoveAchievement()
	{
		SceneManager.GoToScene("achievement", null);		
	}

	// 덱
	void MoveDeck()
	{
		SceneManager.GoToScene("deck", null);
	}

	// 스테이지
	void MoveStage()
	{
		// Plays the theme cutscene until it has been displayed. After that it enters the stage
		// with a reStage result built from the stored theme and stage numbers.
		if (home != null && home.playableTheme != null )
		{
			if( !home.playableTheme.displayCutScene )
				SceneManager.GoToScene("cutScene1", home.playableTheme );
			else {
				SceneManager.GoToScene("stage", new object[] { home.playableTheme, new CombatResult { reStage = true, themeNum = home.playableTheme.themeNum, stageNum = home.stageNum } });
			}

		}
		else
		{
			SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "MAIN_NO_STAGE" );
		}
	}

	/// <summary>
	/// On restore, only the Android push setup is rerun.
	/// </summary>
	public override void Restore( object param )
	{	
		base.Restore( param );

		if( Application.platform == RuntimePlatform.Android ) {
			Debug.Log("*** start android init");
			StartCoroutine( InitAndroidDevice() );
		}
	}

	/// <summary>
	/// Level-gated: below the unlock level a popup explains the lock.
	/// </summary>
	void OnClickDailyMission()
	{
		Player player = SessionUtil.FindPlayer();
		if (player != null)
		{
			if (player.level < DAILY_MISSION_LEVEL)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MAIN_DAILYMISSION_B1" );
			}
			else
			{
				SceneManager.GoToScene("dailyMission", null);
			}
		}
	}
	
	void OnClickEssenceDungeon()
	{
		var player = SessionUtil.FindPlayer();
		if (player != null)
		{
			if (player.level < ESSENCE_DUNGEON_LEVEL)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MAIN_ESSENCE_DUNGEON_B1");
			}
			else
			{
				SceneManager.GoToScene("essenceDungeon", null);
			}
		}
	}

	/// <summary>
	/// Below the raid level a popup shows instead of the raid scene.
	/// </summary>
	void OnClickRaid()
	{
		var player = SessionUtil.FindPlayer();
		if (player != null)
		{
			if (player.level < RAID_LEVEL)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "RAID_UNDER_CONSTRUCTION");
			}
			else
			{
				SceneManager.GoToScene("raid", null);
			}
		}
	}
	
	/// <summary>
	/// 친구
	/// </summary>
	void OnClickFriend()
	{
		SceneManager.GoToScene("friend", null);
	}

	void OnClickReincarnation() {
		SceneManager.Popup<ReincarnationPopup>("ReincarnationPopup").Show( home );
	}

	#region 뒤로 버튼 관련 처리
	
	/// <summary>
	/// Quits, then requests the login scene, which takes effect where Quit is ignored, such as in
	/// the editor.
	/// </summary>
	void OnApplicationQuitPopupConfirm()
	{
		Application.Quit();
		SceneManager.GoToScene("login",null);
		
	}
	
	void OnApplicationQuitPopupCancel()
	{
		iCountBackPress = 0;
	}
	
	/// <summary>
	/// Back presses counted here decay by one per second in Update. fTick marks the last press or
	/// decay.
	/// </summary>
	int iCountBackPress = 0;
	float fTick = 0.0f;
	
	/// <summary>
	/// Order of handling: ignored during the tutorial, then an open inventory menu closes, then an
	/// open player menu closes. Any other press opens the quit confirmation.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		if( !enableExit ) return;
		
		if( InventoryPopupMenuPanel.activeSelf )
		{
			InventoryPopupMenuPanel.gameObject.SetActive(false);
			return;
		}
		else if( PlayerPopupMenuPanel.activeSelf ) 
		{
			PlayerPopupMenuPanel.gameObject.SetActive(false);
			return;
		}		
		
		fTick = Time.time;
		++iCountBackPress;
		if (iCountBackPress >= 1)
		{
			iCountBackPress = 0;
			SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK_CANCEL
			                                       ,"APPLICATION_QUIT_CONFIRM"
			                                       ,OnApplicationQuitPopupConfirm, OnApplicationQuitPopupCancel);
		}
	}
	
	/// <summary>
	/// Every second since fTick, the press count drops by one and never goes below zero.
	/// </summary>
	void Update()
	{
		if (iCountBackPress > 0)
		{
			if (Time.time - fTick >= 1.0f )
			{
				fTick = Time.time;
				
				--iCountBackPress;
				iCountBackPress = Mathf.Max(iCountBackPress,0);
			}
		}
	}
	#endregion //

	void OnClickVIP() {
		if (vipPopupCurrent) {
			vipPopupCurrent.ShowCurrentVIP();
		}
	}

	void GoToChampionShip() {
		SceneManager.Instance.GoToScene("championShip", null);
	}

	void OnClickPlayerScore() {
		SceneManager.ShowPanel("AttackRankInfoPopup");
	}
}
