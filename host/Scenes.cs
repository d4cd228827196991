using System;
using System.Collections.Generic;
using com.unity3d.player;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Support;

namespace Host
{
	/// <summary>
	/// The scene builders: for each Unity scene the code loads, the game's root objects that the
	/// scene held (what the scene's own panels and fields hold comes as blank placeholders). The
	/// host and the tests load scenes through these.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Points the game at the server: the login host the code names (Constant.ApiHost) becomes
		/// the server stand-in's address, and the phone's signed-in account is set.
		/// </summary>
		public static void Setup(string serverHost, string account, string dataDir)
		{
			if (dataDir != null)
				PlayerLoop.dataPath = dataDir;
			Constant.ApiHost = serverHost;
			// The stand-in's own certificate, which the phone trusts (the API comes over https).
			string certificate = GameServer.Front.CertificateFile(serverHost);
			if (System.IO.File.Exists(certificate))
				PlayerLoop.trustedCertificate = System.Security.Cryptography.X509Certificates.X509Certificate2.CreateFromPem(System.IO.File.ReadAllText(certificate));
			// The image, card, resource and report hosts the code names are answered here too.
			foreach (string named in new[] { "203.0.113.18", "cards.example", "resources.example", "reports.example" })
			{
				PlayerLoop.redirects[named] = serverHost;
#pragma warning disable SYSLIB0014
				System.Net.WebRequest.RegisterPrefix("http://" + named + "/", new Redirected());
#pragma warning restore SYSLIB0014
			}
			PhoneActivity.account = account;
			Register();
		}

		public static void Register()
		{
			PlayerLoop.RegisterScene("login", () => Shell());
			PlayerLoop.RegisterScene("main", () => Main(Shell()));
			PlayerLoop.RegisterScene("loading", () => Shell());
			// The gacha is a Unity scene of its own (a tutorial player's points depend on it).
			PlayerLoop.RegisterScene("gacha", () => Gacha(Shell()));
			PlayerLoop.RegisterScene("ingame", () =>
			{
				Fight<IngameManager>(Shell(), "ingame");
				TutorialBattle();
			});
			PlayerLoop.RegisterScene("essenceDungeonIngame", () =>
			{
				EssenceDungeonManager fight = Fight<EssenceDungeonManager>(Shell(), "essenceDungeonIngame");
				fight.launchPoint = Children<Transform>(fight.gameObject, "launchPoint", 3);
				fight.resultPanel = Child<ED_ResultPanel>(fight.gameObject, "resultPanel");
				fight.resultPanel.gameObject.SetActive(false);
			});
			PlayerLoop.RegisterScene("raidIngame", () =>
			{
				RaidCombatManager fight = Fight<RaidCombatManager>(Shell(), "raidIngame");
				fight.monsterObject = Children<Transform>(fight.gameObject, "monster", 4).ConvertAll(t => t.gameObject);
				fight.monsterObject.ForEach(m => m.SetActive(false));
				fight.monsterColorTween = Children<TweenColor>(fight.gameObject, "monsterColor", 4);
				// The camera's places round the boss, as the way points index them.
				fight.cameraWayPoints = Children<Transform>(fight.gameObject, "cameraWayPoint", 18);
				fight.targetPoints = Children<Transform>(fight.gameObject, "targetPoint", 18);
				fight.friendFlights = Children<RaidFriendFlightMove>(fight.gameObject, "friendFlight", 5);
				fight.friendFlights.ForEach(f => f.gameObject.SetActive(false));
				fight.raidResultPanel = Child<RaidResultPanel>(fight.gameObject, "raidResultPanel");
				fight.raidResultPanel.totalDamageLabel = Children<UILabel>(fight.raidResultPanel.gameObject, "digit", 8);
				fight.raidResultPanel.gameObject.SetActive(false);
			});
			PlayerLoop.RegisterScene("cutScene0", () =>
			{
				// The cut scene's animation ends (after 18 s) by calling CutSceneEnd.
				Tutorial_CutScene01 cut = NGUITools.AddChild(Shell()).AddComponent<Tutorial_CutScene01>();
				cut.gameObject.name = "cutScene0";
				PlayerLoop.Schedule(18f, () => { if (cut) cut.CutSceneEnd(); });
			});
			// The sample scenes: the analytics started with a key and a level (and paused and
			// resumed with the app), the download of a pack, and the empty scene that frees memory
			// and loads the scene "stage".
			PlayerLoop.RegisterScene("example", () =>
			{
				new GameObject("Example").AddComponent<Example>();
				new GameObject("UmengManager").AddComponent<UmengManager>();
			});
			PlayerLoop.RegisterScene("test", () => new GameObject("test").AddComponent<test>());
			PlayerLoop.RegisterScene("emptyScene", () => new GameObject("emptyScene").AddComponent<emptyScene>());
			PlayerLoop.RegisterScene("cutScene1", () => NGUITools.AddChild(Shell()).AddComponent<CutSceneManager>().gameObject.name = "cutScene1");
		}

		/// <summary>The home screen's panel, with the rows of labels its buttons index.</summary>
		static void Main(GameObject manager)
		{
			MainPanel main = Child<MainPanel>(manager, "UIPanel");
			main.gameObject.SetActive(false);
			main.buttonGroup = new MainPanel.ButtonGroup();
			main.buttonGroup.raid = Child<MainButton>(main.gameObject, "raid");
			main.buttonGroup.raid.titleLabels = Children<UILabel>(main.buttonGroup.raid.gameObject, "title", 4);
			main.monsterDeckInfo = new MainPanel.MonsterDeckInfo();
			main.monsterDeckInfo.monsters = DeckSlots(main.gameObject, "deckSlot", 3).ToArray();
			DeckPanel(manager, "CombatDeckSelectPanel");
			// The deck settings' three slots.
			CombatDeckSettingPanel decks = Child<CombatDeckSettingPanel>(manager, "deck");
			decks.gameObject.SetActive(false);
			decks.DeckList = new CombatDeckSelectPanel.DeckListPanel { Monsters = DeckSlots(decks.gameObject, "deckSlot", 3).ToArray() };
			EssenceDungeonEntrancePanel essence = Child<EssenceDungeonEntrancePanel>(manager, "essenceDungeon");
			essence.deckListPanel = new CombatDeckSelectPanel.DeckListPanel();
			essence.deckListPanel.Monsters = DeckSlots(essence.gameObject, "deckSlot", 3).ToArray();
			Raid(manager);
			// The grow and upgrade screens' five feed slots and the mix screen's two.
			GrowMonsterPanel grow = Child<GrowMonsterPanel>(manager, "grow");
			grow.gameObject.SetActive(false);
			grow.SourceCardSlot = Slots<GrowMonsterPanel.CardSlot>(5);
			UpgradeMonsterPanel upgrade = Child<UpgradeMonsterPanel>(manager, "upgrade");
			upgrade.gameObject.SetActive(false);
			upgrade.SourceCardSlot = Slots<UpgradeMonsterPanel.CardSlot>(5);
			// The probability counts up from the number its label shows.
			upgrade.Probability = Child<CRollingNums>(upgrade.gameObject, "Probability");
			upgrade.Probability.label = Child<UILabel>(upgrade.Probability.gameObject, "label");
			upgrade.Probability.label.text = "0";
			// The monster book's count reads "captured/total", and its monster's page has three skill slots.
			MonsterBookPanel bookList = Child<MonsterBookPanel>(manager, "monsterBook");
			bookList.gameObject.SetActive(false);
			bookList.CapturedMonster = Child<StringFormat>(bookList.gameObject, "CapturedMonster");
			bookList.CapturedMonster.format = "{0}/{1}";
			// The grid's item template sits high in the scene, so that the cards made from it hold their parts.
			bookList.GridView = Child<MonsterGridView>(bookList.gameObject, "GridView");
			bookList.GridView.ItemPrefab = PlayerLoop.MakePlaceholder(manager, "bookItem");
			bookList.GridView.ItemPrefab.SetActive(false);
			BookMonsterInfoPanel book = Child<BookMonsterInfoPanel>(manager, "BookMonsterInfoPanel");
			book.gameObject.SetActive(false);
			book.MonsterInfo = new BookMonsterInfoPanel.MonsterInfoPanel
			{
				Skills = Slots<BookMonsterInfoPanel.SkillPanel>(3),
				BaitList = new BookMonsterInfoPanel.MonsterInfoPanel.BaitCardList { Grid = Child<UIGrid>(book.gameObject, "baitGrid"), ItemPrefab = PlayerLoop.MakePlaceholder(book.gameObject, "baitCard") },
			};
			MixMonsterPanel mix = Child<MixMonsterPanel>(manager, "mix");
			mix.gameObject.SetActive(false);
			mix.CardSlots = Slots<MixMonsterPanel.CardSlot>(2);
			// The shop's four sections (common, theme, monster, stage lures), each a grid in its own box.
			BaitShopPanel shop = Child<BaitShopPanel>(manager, "shop");
			shop.gameObject.SetActive(false);
			shop.BaitListCommon = BaitList(shop.gameObject, "common");
			shop.BaitListTheme = BaitList(shop.gameObject, "theme");
			shop.BaitListMonster = BaitList(shop.gameObject, "monster");
			shop.BaitListStage = BaitList(shop.gameObject, "stage");
			// The VIP popup opens from its button, with a bar for each gift of the player's tier and its
			// own header, whose back closes it.
			main.vipPopupCurrent = Child<VIP_PopupCurrent>(main.gameObject, "vipPopupCurrent");
			main.vipPopupCurrent.gameObject.SetActive(false);
			main.vipPopupCurrent.commonHeader = Child<CommonHeader>(main.vipPopupCurrent.gameObject, "header");
			main.vipPopupCurrent.infoContentsLayer = Child<VIP_Info_Contents>(main.vipPopupCurrent.gameObject, "infoContentsLayer");
			main.vipPopupCurrent.infoContentsLayer.vipInfoBarPrefab = VipBar();
			// The player scores: a row for each player (a tap on it tells the list), and the best player's deck.
			main.playerScorePopup = Child<PlayerScorePopup>(manager, "AttackRankInfoPopup");
			main.playerScorePopup.gameObject.SetActive(false);
			main.playerScorePopup.playerScoreList = Child<PlayerScoreList>(main.playerScorePopup.gameObject, "playerScoreList");
			main.playerScorePopup.playerScoreList.rankBarPrefab = Resources.Load<GameObject>("Panels/PlayerScoreBar");
			main.playerScorePopup.playerScoreList.rankBarPrefab.GetComponent<PlayerScoreBar>();
			main.playerScorePopup.playerScoreList.rankBarPrefab.GetComponent<UIButtonMessage>().functionName = "OnClickBar";
			main.playerScorePopup.playerScoreBestScore = Child<PlayerScoreBestScore>(main.playerScorePopup.gameObject, "bestScore");
			main.playerScorePopup.playerScoreBestScore.monsterDeckInfo = new PlayerScoreBestScore.MonsterDeckInfo { monsters = DeckSlots(main.playerScorePopup.gameObject, "deckSlot", 3).ToArray() };
			// The achievement screen's two tabs: not completed and completed; a row's tap opens it.
			AchievementPanel achievements = Child<AchievementPanel>(manager, "achievement");
			achievements.gameObject.SetActive(false);
			achievements.topButton = Child<AchievementTopButton>(achievements.gameObject, "topButton");
			achievements.topButton.buttonLabels = Slots<AchievementTopButton.ButtonLabel>(2);
			achievements.achievementPrefab = PlayerLoop.MakePlaceholder(achievements.gameObject, "achievementPrefab");
			achievements.achievementPrefab.SetActive(false);
			achievements.achievementPrefab.GetComponent<AchievementPane>();
			Tell(achievements.achievementPrefab, achievements.gameObject, "OnClickPanel");
			Child<ChampionShipBanner>(main.gameObject, "championShipBanner");
			ChampionShipPanel championship = Child<ChampionShipPanel>(manager, "championShip");
			championship.gameObject.SetActive(false);
			// One goal view for each of the rally kinds' three looks.
			// A rank row tells the panel of a tap.
			championship.rankBarPrefab = PlayerLoop.MakePlaceholder(championship.gameObject, "rankBar");
			championship.rankBarPrefab.GetComponent<UIButtonMessage>().functionName = "OnClickRankBar";
			championship.rankBarPrefab.SetActive(false);
			championship.infoView = Child<ChampionShipInfoView>(championship.gameObject, "infoView");
			championship.infoView.infoByTargets = Children<Transform>(championship.infoView.gameObject, "target", 3).ConvertAll(t => t.gameObject);
			Child<SocialFeed>(manager, "SocialFeed");
			// The gem screen: a gem of the list and a slot of the monster tell the screen of a tap.
			GemPanel gems = Child<GemPanel>(manager, "gem");
			gems.gameObject.SetActive(false);
			gems.gemPrefab = PlayerLoop.MakePlaceholder(gems.gameObject, "gemPrefab");
			gems.gemPrefab.SetActive(false);
			Tell(gems.gemPrefab, gems.gameObject, "OnClickGem");
			gems.monsterSlots = Children<GemObject>(gems.gameObject, "slot", 3).ToArray();
			foreach (GemObject slot in gems.monsterSlots)
				Tell(slot.gameObject, gems.gameObject, "OnClickSlot");
			// The settings' toggles, keyed as their handlers name them (the push ones in capitals,
			// as the all-button matches them): a check mark shows each one on.
			ConfigPanel config = Child<ConfigPanel>(manager, "setup");
			config.gameObject.SetActive(false);
			config.toggleButtons = Array.ConvertAll(new[] { "bgm", "sfx", "vibrate", "YARD1", "YARD2", "YARD3", "YARD4", "RAID", "EVENT", "YARD_ALL" }, key =>
			{
				GameObject toggle = PlayerLoop.MakePlaceholder(config.gameObject, key);
				UISprite check = Child<UISprite>(toggle, "check");
				check.spriteName = "check";
				return new ConfigPanel.ConfigToggleButton { key = key, label = Child<UILabel>(toggle, "label"), background = toggle.GetComponent<UISprite>(), checkedMarker = check.gameObject };
			});
			// One background a tier; the manager keeps the player's.
			BackgroundManager background = Child<BackgroundManager>(manager, "Background");
			background.backgrounds = new BackgroundManager.Background[4];
			for (int tier = 0; tier < 4; tier++)
				background.backgrounds[tier] = new BackgroundManager.Background { tier = tier, bg = PlayerLoop.MakePlaceholder(background.gameObject, "tier" + tier) };
		}

		/// <summary>
		/// The raid's lobby with its ready and reward screens: the boss pictures and NEP icons it
		/// indexes, a line of the damage record, and the reward table's rows (by rank) and columns
		/// (by the HP left).
		/// </summary>
		static void Raid(GameObject manager)
		{
			RaidReadyManager raid = Child<RaidReadyManager>(manager, "raid");
			raid.gameObject.SetActive(false);
			raid.monsterSprites = Children<UISprite>(raid.gameObject, "monster", 4);
			raid.monsterSprites.ForEach(m => m.gameObject.SetActive(false));
			raid.nepIcons = Children<UISprite>(raid.gameObject, "nepIcon", 2);
			raid.raidDamageSumPanel = Child<RaidDamageSumPanel>(raid.gameObject, "raidDamageSumPanel");
			raid.raidDamageSumPanel.gameObject.SetActive(false);
			raid.raidDamageSumPanel.records = new List<RaidDamageRecordLine> { RecordLine(raid.raidDamageSumPanel.gameObject, "record") };
			raid.raidDamageSumPanel.recordLinePrefab = RecordLine(raid.raidDamageSumPanel.gameObject, "recordLine").gameObject;
			raid.raidDamageSumPanel.recordLinePrefab.SetActive(false);
			// The winner's overlay covers the screen (and holds the last attack's reward a level deeper).
			raid.raidWinnerInfoPanel = Child<RaidWinnerInfoPanel>(manager, "raidWinnerInfoPanel");
			raid.raidWinnerInfoPanel.raidManager = raid;
			raid.raidWinnerInfoPanel.cards = Children<MonsterCard>(raid.raidWinnerInfoPanel.gameObject, "card", 3);
			raid.raidWinnerInfoPanel.gameObject.SetActive(false);

			// The ready and reward screens are the SceneManager's, beside the lobby.
			RaidCombatReadyPanel ready = Child<RaidCombatReadyPanel>(manager, "RaidCombatReadyPanel");
			raid.raidCombatReadyPanel = ready;
			ready.gameObject.SetActive(false);
			ready.DeckList = new RaidCombatReadyPanel.DeckListPanel();
			ready.DeckList.Monsters = DeckSlots(ready.gameObject, "deckSlot", 3).ToArray();
			ready.raidReadyManager = raid;

			RaidRewardPanel reward = Child<RaidRewardPanel>(manager, "RaidRewardPanel");
			raid.raidRewardPanel = reward;
			reward.gameObject.SetActive(false);
			reward.rewardLineList = Children<RaidRewardLine>(reward.gameObject, "rewardLine", 16);
			foreach (RaidRewardLine line in reward.rewardLineList)
			{
				line.rewardByRateLabel = Children<UILabel>(line.gameObject, "reward", 3);
				line.focusHighLight = Children<TweenScale>(line.gameObject, "focus", 3);
			}
			reward.verticalHighLight = Children<Transform>(reward.gameObject, "hpColumn", 3).ConvertAll(t => t.gameObject);
			reward.categoryHighlightlabels = Children<UILabel>(reward.gameObject, "hpLabel", 3);
		}

		/// <summary>
		/// The gacha screen: its four machines (gacha points, better, best, gems) with their pin
		/// tweens, the last with its vending machine, the premium list's slide that ends by telling
		/// the list, and the popups and scenes that wait hidden.
		/// </summary>
		static void Gacha(GameObject manager)
		{
			// The scene's camera and anchors, where the gacha finds its dim layer and zoom.
			PlayerLoop.MakePlaceholder(manager, "Camera");
			GachaPanel gacha = Child<GachaPanel>(manager, "gacha");
			gacha.gameObject.SetActive(false);
			ObjectPhone.PhoneType[] types = { ObjectPhone.PhoneType.NORMAL, ObjectPhone.PhoneType.BEST, ObjectPhone.PhoneType.PREMIUM, ObjectPhone.PhoneType.GEM };
			for (int i = 0; i < types.Length; i++)
			{
				ObjectPhone phone = Child<ObjectPhone>(gacha.gameObject, "phone" + (i + 1));
				phone.phoneType = types[i];
				phone.GetComponent<TweenPosition>().tweenGroup = 1;
				if (types[i] == ObjectPhone.PhoneType.GEM)
					phone.GetComponent<GemVendingMachine>();
			}
			TweenPosition slide = Child<NepGachaPopup>(gacha.gameObject, "NepGachaPopup").GetComponent<TweenPosition>();
			slide.eventReceiver = slide.gameObject;
			slide.callWhenFinished = "OnFinishAnimation";
			// The machines' popups, the draw's scenes and the skip button wait hidden.
			foreach (string hidden in new[] { "CheapGachaPopup", "NepGachaPopup", "GemGachaPopup", "CutScene", "ResultScene", "EggDrop", "Character", "SkipButton" })
				gacha.transform.FindChild(hidden).gameObject.SetActive(false);
		}

		static T[] Slots<T>(int count) where T : new()
		{
			var slots = new T[count];
			for (int i = 0; i < count; i++)
				slots[i] = new T();
			return slots;
		}

		static BaitShopPanel.BaitListPanel BaitList(GameObject shop, string section)
		{
			return new BaitShopPanel.BaitListPanel { Grid = Child<SortedGrid>(PlayerLoop.MakePlaceholder(shop, section), "grid") };
		}

		static RaidDamageRecordLine RecordLine(GameObject parent, string name)
		{
			RaidDamageRecordLine line = Child<RaidDamageRecordLine>(parent, name);
			line.orderLabels = Children<UILabel>(line.gameObject, "order", 4);
			line.damageLabels = Children<UILabel>(line.gameObject, "damage", 4);
			return line;
		}

		/// <summary>
		/// A fight's scene: its panel under the SceneManager, the fight's manager (tagged as the code
		/// looks it up) with its monster and launcher, the 6 x 3 pad grid, the card, skill and
		/// buff rows it indexes, and the sounds it picks from.
		/// </summary>
		static T Fight<T>(GameObject manager, string panelName) where T : CombatPlayManager
		{
			GameObject panel = NGUITools.AddChild(manager);
			panel.name = panelName;
			panel.AddComponent<IngamePanel>();

			var root = new GameObject(typeof(T).Name) { tag = "IngameManager" };
			root.AddComponent<AudioSource>();
			T fight = root.AddComponent<T>();
			fight.stageStatus = StageStatus.LOADING;
			new GameObject("MonsterMoveManager") { tag = "monster" }.AddComponent<MonsterMoveManager>();
			new GameObject("MonsterLauncher").AddComponent<MonsterLauncher>();

			fight.padDisplayPanel = PlayerLoop.MakePlaceholder(root, "padDisplayPanel");
			fight.padsList = Children<Pad>(fight.padDisplayPanel, "pad", 18);
			for (int i = 0; i < fight.padsList.Count; i++)
			{
				fight.padsList[i].mIndex = i;
				fight.padsList[i].transform.localPosition = CombatPlayManager.GetPadPositionByIndex(i);
			}

			fight.playerMonster = new List<MonsterCard>();
			fight.playerCardTween = new List<TweenPosition>();
			for (int i = 0; i < 3; i++)
			{
				TweenPosition slot = Child<TweenPosition>(root, "playerSlot" + i);
				slot.enabled = false;
				fight.playerCardTween.Add(slot);
				fight.playerMonster.Add(Child<MonsterCard>(slot.gameObject, "card"));
			}
			// The cards' entry tween ends by letting the player's HP bar fill.
			fight.playerCardTween[2].eventReceiver = root;
			fight.playerCardTween[2].callWhenFinished = "PlayerHpSliding";

			fight.skillButtons = new List<GameObject>();
			foreach (SkillButtonScript button in Children<SkillButtonScript>(root, "skillButton", 3))
			{
				button.target = root;
				button.functionName = "Skill" + (fight.skillButtons.Count + 1) + "ButtonClick";
				fight.skillButtons.Add(button.gameObject);
			}
			fight.pauseSkillIcon = Children<Transform>(root, "pauseSkillIcon", 3).ConvertAll(t => t.gameObject).ToArray();
			fight.playerBuffIconPanel = BuffIcons(root, "playerBuffIconPanel", "PlayerBuffEnd", "PlayerBuffTic");
			fight.playerDebuffIconPanel = BuffIcons(root, "playerDebuffIconPanel", "PlayerDeBuffEnd", "PlayerDeBuffTic");
			fight.enemyBuffIconPanel = BuffIcons(root, "enemyBuffIconPanel", "MonsterBuffEnd", "MonsterBuffTic");
			fight.enemyDebuffIconPanel = BuffIcons(root, "enemyDebuffIconPanel", "MonsterDeBuffEnd", "MonsterDeBuffTic");
			fight.specialPadHelpPanel = Child<SpecialPadTutorial>(root, "specialPadHelpPanel");
			fight.specialPadHelpPanel.amoebaTweenObjects = Children<Transform>(fight.specialPadHelpPanel.gameObject, "amoeba", 3).ConvertAll(t => t.gameObject);
			fight.specialPadHelpPanel.gameObject.SetActive(false);
			fight.ComboSound = Clips("Sound/CombatSE/se_combo", 2);
			fight.HitSound = Clips("Sound/CombatSE/se_hit", 4);

			IngameManager stage = fight as IngameManager;
			if (stage != null)
			{
				FirstCombatHelperPanel help = Child<FirstCombatHelperPanel>(root, "firstCombatHelperPanel");
				help.Steps = Children<Transform>(help.gameObject, "step", 3).ConvertAll(t => t.gameObject);
				help.gameObject.SetActive(false);
				stage.firstCombatHelperPanel = help.gameObject;
				// The fight's deck select (the tower's and the re-hunt's) is a screen of the scene.
				stage.stageReadyDeckSelectPanel = DeckPanel(manager, "CombatDeckSelectPanel");
				// The pause, fail and capture panels hold their cards, and show when the code opens them.
				stage.pausePanel = PlayerLoop.MakePlaceholder(root, "pausePanel");
				stage.pausePanelMonsterGrid = PlayerLoop.MakePlaceholder(stage.pausePanel, "pausePanelMonsterGrid");
				stage.failPanel = PlayerLoop.MakePlaceholder(root, "failPanel");
				stage.failPanelMonsterGrid = PlayerLoop.MakePlaceholder(stage.failPanel, "failPanelMonsterGrid");
				stage.captureMonsterPanel = PlayerLoop.MakePlaceholder(root, "captureMonsterPanel");
				stage.captureMonsterInfoPanel = PlayerLoop.MakePlaceholder(root, "captureMonsterInfoPanel");
				stage.captureMonsterInfoCard = PlayerLoop.MakePlaceholder(root, "captureMonsterInfoCard");
				stage.pauseMonsterCard = Children<MonsterCard>(stage.pausePanelMonsterGrid, "pauseMonsterCard", 3).ToArray();
				stage.failMonsterCard = Children<MonsterCard>(stage.failPanelMonsterGrid, "failMonsterCard", 3).ToArray();
				stage.failMonsterFocus = Children<Transform>(stage.failPanelMonsterGrid, "failMonsterFocus", 3).ConvertAll(t => t.gameObject);
				stage.captureMonsterCard = Children<MonsterCard>(stage.captureMonsterPanel, "captureMonsterCard", 3);
				foreach (GameObject hidden in new[] { stage.pausePanel, stage.failPanel, stage.captureMonsterPanel, stage.captureMonsterInfoPanel, stage.captureMonsterInfoCard })
					hidden.SetActive(false);
				// The result's counters go on to the next step when they end, as the scene wires them.
				stage.expLabel = Child<UILabel>(root, "expLabel");
				stage.clearBonusScoreLabel = Child<UILabel>(root, "clearBonusScoreLabel");
				stage.sumScoreLabel = Child<UILabel>(root, "sumScoreLabel");
				Then(stage.expLabel.GetComponent<CommonLabelCountEffect>(), root, "ExpShowEnd");
				Then(stage.clearBonusScoreLabel.GetComponent<CommonLabelCountEffectRandom>(), root, "ResultRightEnd");
				Then(stage.sumScoreLabel.GetComponent<CommonLabelCountEffect>(), root, "SumScoreShowEnd");
				stage.expProgressBar = Child<UISlider>(root, "expProgressBar");
				CommonSliderEffect bar = stage.expProgressBar.GetComponent<CommonSliderEffect>();
				bar.eventReceiver = root;
				bar.callWhenWrapped = "LevelChange";
				stage.targetMark = Children<Transform>(root, "targetMark", 3).ConvertAll(t => t.gameObject);
				stage.newLabel = Children<Transform>(root, "newLabel", 3).ConvertAll(t => t.gameObject);
				stage.levelUpPanel = PlayerLoop.MakePlaceholder(root, "levelUpPanel");
				stage.levelUpPanel.SetActive(false);
				stage.newLevelLabel = Child<UILabel>(stage.levelUpPanel, "newLevelLabel");
				stage.levelUpInfoTextGrid = Child<UIGrid>(stage.levelUpPanel, "levelUpInfoTextGrid");
				stage.levelUpInfoNumGrid = Child<UIGrid>(stage.levelUpPanel, "levelUpInfoNumGrid");
				stage.levelUpInfoText = Children<UILabel>(stage.levelUpInfoTextGrid.gameObject, "levelUpInfoText", 4);
				stage.levelUpInfoNum = Children<UILabel>(stage.levelUpInfoNumGrid.gameObject, "levelUpInfoNum", 4);
				// The tower's roulette: a card in a slot, a name, a new label and a highlight for each enemy.
				IngameRoulettePanel roulette = Child<IngameRoulettePanel>(root, "roulettePanel");
				roulette.gameObject.SetActive(false);
				roulette.cards = Children<Transform>(roulette.gameObject, "slot", 3).ConvertAll(t => Child<MonsterCard>(t.gameObject, "card"));
				roulette.names = Children<UILabel>(roulette.gameObject, "name", 3);
				roulette.newLabels = Children<Transform>(roulette.gameObject, "newLabel", 3).ConvertAll(t => t.gameObject);
				roulette.highlihgts = Children<Transform>(roulette.gameObject, "highlight", 3).ConvertAll(t => t.gameObject);
				stage.roulettePanel = roulette;
				stage.baitSound = Clips("Sound/CombatSE/se_bait", 1);
				stage.largeCardPop = Clips("Sound/Card/se_large_card", 2);
			}
			return fight;
		}

		/// <summary>A tap on the object sends that function, with the object, to the receiver.</summary>
		static void Tell(GameObject button, GameObject receiver, string function)
		{
			UIButtonMessage message = button.GetComponent<UIButtonMessage>();
			message.target = receiver;
			message.functionName = function;
		}

		static void Then(CommonLabelCountEffect counter, GameObject receiver, string step)
		{
			counter.eventReceiver = receiver;
			counter.callWhenFinished = step;
		}

		static void Then(CommonLabelCountEffectRandom counter, GameObject receiver, string step)
		{
			counter.eventReceiver = receiver;
			counter.callWhenFinished = step;
		}

		/// <summary>A pool of buff icons that report their end and tics to the fight.</summary>
		static GameObject BuffIcons(GameObject root, string name, string end, string tic)
		{
			GameObject panel = PlayerLoop.MakePlaceholder(root, name);
			panel.GetComponent<BuffIconManager>().buffIcon = new List<GameObject>();
			foreach (BuffIcon icon in Children<BuffIcon>(panel, "buffIcon", 6))
			{
				icon.target = root;
				icon.endFunctionName = end;
				icon.ticFunctionName = tic;
				icon.icon = Child<UISprite>(icon.gameObject, "icon");
				icon.icon.spriteName = "noneSkill";
				icon.gameObject.SetActive(false);
				panel.GetComponent<BuffIconManager>().buffIcon.Add(icon.gameObject);
			}
			return panel;
		}

		static List<AudioClip> Clips(string path, int count)
		{
			var clips = new List<AudioClip>();
			for (int i = 1; i <= count; i++)
				clips.Add(Resources.Load<AudioClip>(path + "_" + i));
			return clips;
		}

		/// <summary>The deck screen before a fight: its deck's card slots and its four elixirs.</summary>
		static CombatDeckSelectPanel DeckPanel(GameObject parent, string name)
		{
			CombatDeckSelectPanel deck = Child<CombatDeckSelectPanel>(parent, name);
			deck.gameObject.SetActive(false);
			deck.DeckList = new CombatDeckSelectPanel.DeckListPanel();
			deck.DeckList.Monsters = DeckSlots(deck.gameObject, "deckSlot", 3).ToArray();
			deck.elixirs = new CombatDeckSelectPanel.Elixir[4];
			for (int i = 0; i < 4; i++)
				deck.elixirs[i] = new CombatDeckSelectPanel.Elixir();
			return deck;
		}

		/// <summary>A deck's card slots, numbered from 1.</summary>
		static List<MonsterItem> DeckSlots(GameObject parent, string name, int count)
		{
			List<MonsterItem> slots = Children<MonsterItem>(parent, name, count);
			for (int i = 0; i < count; i++)
				slots[i].slotNumber = i + 1;
			return slots;
		}

		/// <summary>
		/// The tutorial battle's prefab, made with the fight scene so that what it holds refers to
		/// the scene's own IngameManager: its steps, talk boxes, pads (on the grid's places) and cards.
		/// </summary>
		static void TutorialBattle()
		{
			GameObject tutorial = (GameObject)Resources.Load("Ingame/Prefab/IngameTutorial");
			CombatTutorial battle = tutorial.GetComponent<CombatTutorial>();
			if (battle.steps.Count == 0)
			{
				battle.steps = Children<Transform>(tutorial, "step", 7).ConvertAll(t => t.gameObject);
				battle.talkLabel = Children<UILabel>(tutorial, "talk", 25);
				battle.step2Pads = TutorialPads(tutorial, "step2Pad", 4);
				battle.step4Pads = TutorialPads(tutorial, "step4Pad", 6);
				battle.step5Pads = TutorialPads(tutorial, "step5Pad", 6);
				battle.step6Pads = TutorialPads(tutorial, "step6Pad", 18);
				battle.step2Fingers = Children<Transform>(tutorial, "step2Finger", 4).ConvertAll(t => t.gameObject);
				battle.step3Highlights = Children<Transform>(tutorial, "step3Highlight", 4).ConvertAll(t => t.gameObject);
				battle.step5_6Fingers = Children<Transform>(tutorial, "step5Finger", 7).ConvertAll(t => t.gameObject);
				battle.largeCardMonsters = Children<MonsterCard>(tutorial, "largeCard", 3);
				battle.largeCards = battle.largeCardMonsters.ConvertAll(c => c.gameObject);
				battle.largeCards.ForEach(c => c.SetActive(false));
				// The cards' pop ends by handing the turn back to the tutorial.
				TweenScale pop = battle.largeCards[2].GetComponent<TweenScale>();
				pop.eventReceiver = tutorial;
				pop.callWhenFinished = "CardPopEnd";
			}
		}

		/// <summary>
		/// What the prefabs hold that the code looks for: the banner's letter template, the
		/// tutorials' scripts, the damage label's, the championship's record and reward rows, and
		/// the friend card's deck slots.
		/// </summary>
		static void Prefabs()
		{
			Resources.Load<GameObject>("Tutorial/Tutorial_01_Main").GetComponent<Tutorial_01_Main>();
			Resources.Load<GameObject>("Tutorial/Tutorial_04_Theme").GetComponent<Tutorial_04_Theme>();
			Resources.Load<GameObject>("Tutorial/Tutorial_03_Yard").GetComponent<Tutorial_03_Yard>();
			Resources.Load<GameObject>("Ingame/Prefab/DamageLabel").GetComponent<UpAndDestroyLabel>();
			ChampionShipRecordPopup record = Resources.Load<GameObject>("Popups/ChampionShipRecordPopup").GetComponent<ChampionShipRecordPopup>();
			if (record.rankCounts == null)
				record.rankCounts = Children<UILabel>(record.gameObject, "rankCount", 3);
			// A reward tab for each tier (1st, 2nd, 3rd, 4-10, 11-50, 51-100, beyond), each with a look for each reward type.
			ChampionShipRewardPopup rewards = Resources.Load<GameObject>("Popups/ChampionShipRewardPopup").GetComponent<ChampionShipRewardPopup>();
			if (rewards.rewardTabs == null)
			{
				rewards.rewardTabs = Children<ChampionShipRewardTab>(rewards.gameObject, "tab", 7);
				rewards.rewardTabs.ForEach(tab => tab.rewardObjectsByType = Children<Transform>(tab.gameObject, "reward", 4).ConvertAll(t => t.gameObject));
			}
			// The lure's popup: a card slot for each of its three workers.
			BaitInfoPopup lure = Resources.Load<GameObject>("Popups/BaitInfoPopup").GetComponent<BaitInfoPopup>();
			if (lure.WorkerMonster == null)
				lure.WorkerMonster = new BaitInfoPopup.WorkerMonsterPanel { CardPanels = Children<Transform>(lure.gameObject, "workerPanel", 3).ConvertAll(t => t.gameObject).ToArray() };
			FriendInformationPopup friend = Resources.Load<GameObject>("Panels/FriendInformationPopup").GetComponent<FriendInformationPopup>();
			if (friend.monsterDeckInfo == null)
				friend.monsterDeckInfo = new PlayerScoreBestScore.MonsterDeckInfo { monsters = DeckSlots(friend.gameObject, "deckSlot", 3).ToArray() };

			// The NEP popup: a pack's button buys it, and its VIP bar opens the tier list (a panel
			// for each tier, with a bar for each gift).
			NepPopup nep = Resources.Load<GameObject>("Popups/NepPopup").GetComponent<NepPopup>();
			if (nep.itemPrefab == null)
			{
				nep.itemPrefab = PlayerLoop.MakePlaceholder(nep.gameObject, "pack");
				UIButtonMessage buy = nep.itemPrefab.GetComponent<UIButtonMessage>();
				buy.target = nep.gameObject;
				buy.functionName = "OnClickProduct";
				VIP_Progressbar vip = nep.GetComponent<VIP_Progressbar>();
				vip.vipContentsPrefab = Resources.Load<GameObject>("Popups/VIP_Info_Contents");
				vip.vipContentsPrefab.GetComponent<VIP_Info_Contents>().vipInfoBarPrefab = VipBar();
				vip.vipInfoPrefab = Resources.Load<GameObject>("Popups/VIP_Info");
				vip.vipInfoPrefab.GetComponent<VIP_Info>().infoContentsPrefab = vip.vipContentsPrefab;
			}

			// The coupon's and the recommender's popups, each with its input.
			foreach (string asks in new[] { "Popups/CouponPopup", "Popups/RecommendeePopup" })
			{
				GameObject popup = Resources.Load<GameObject>(asks);
				if (popup.GetComponentsInChildren<UIInput>(true).Length == 0)
					Child<UIInput>(popup, "input");
			}
			// The reincarnation's five pages, and its finish that goes on when its effect ends.
			ReincarnationPopup revive = Resources.Load<GameObject>("Popups/ReincarnationPopup").GetComponent<ReincarnationPopup>();
			if (revive.pages == null)
			{
				revive.pages = Children<Transform>(revive.gameObject, "page", 5).ConvertAll(t => t.gameObject);
				revive.backgrounds = Children<Transform>(revive.gameObject, "background", 5).ConvertAll(t => t.gameObject);
				revive.finishObject = PlayerLoop.MakePlaceholder(revive.gameObject, "finishObject");
				revive.finishObject.SetActive(false);
				TweenAlpha effect = revive.finishObject.GetComponent<TweenAlpha>();
				effect.eventReceiver = revive.gameObject;
				effect.callWhenFinished = "FinishObjectPlayEnd";
			}

			Transform letter = ((GameObject)Resources.Load("Popups/BannerText")).transform.FindChild("Letter");
			if (letter.GetComponentsInChildren<UILabel>(true).Length == 0)
			{
				Child<UILabel>(letter.gameObject, "label");
				letter.gameObject.GetComponent<TweenScale>();
				letter.gameObject.GetComponent<TweenPosition>();
			}
		}

		static GameObject VipBar()
		{
			GameObject bar = Resources.Load<GameObject>("Popups/VIP_Info_Bar");
			bar.GetComponent<VIP_Info_Bar>();
			return bar;
		}

		static List<TutorialPad> TutorialPads(GameObject parent, string name, int count)
		{
			List<TutorialPad> pads = Children<TutorialPad>(parent, name, count);
			for (int i = 0; i < count; i++)
			{
				pads[i].transform.localPosition = CombatPlayManager.GetPadPositionByIndex(i);
				pads[i].audioClipAttack = Clips("Sound/CombatSE/se_attack", 7);
				pads[i].audioClipDefence = Clips("Sound/CombatSE/se_defence", 7);
				pads[i].audioClipSlice = Clips("Sound/CombatSE/se_slice", 7);
			}
			return pads;
		}

		/// <summary>A blank child of the scene carrying that component.</summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			return PlayerLoop.MakePlaceholder(parent, name).GetComponent<T>();
		}

		static List<T> Children<T>(GameObject parent, string name, int count) where T : Component
		{
			var list = new List<T>();
			for (int i = 0; i < count; i++)
				list.Add(Child<T>(parent, name + i));
			return list;
		}

		/// <summary>What every scene holds: the SceneManager with its InventoryData, LoginManager and AchievementPopup, the IAPobject and the MusicManager.</summary>
		static GameObject Shell()
		{
			Prefabs();
			var iap = new GameObject("IAPobject");
			iap.AddComponent<IAPobject>();
			// The music, kept from scene to scene.
			var music = new GameObject("MusicManager");
			music.AddComponent<AudioSource>();
			music.AddComponent<MusicManager>();
			var manager = new GameObject("SceneManager");
			// The popup that tells of achievements and daily missions newly done.
			manager.AddComponent<SceneManager>().AchievementPopup = Child<AchievementPopup>(manager, "AchievementPopup");
			manager.AddComponent<InventoryData>();
			manager.AddComponent<LoginManager>();
			return manager;
		}
	}
}
