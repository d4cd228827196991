/*
 * Sets up the combat scene: it loads prefabs, sounds and backgrounds, waits for the scene panel,
 * asks for the stage start (tower or normal), fills the deck slots and builds the first fight.
 * Awake shows the loading panel, and Start then runs as a coroutine. Start calls LoadBundle and
 * polls sceneManagerLoaded and panelInit every frame, and in a tower stage it also waits for
 * rouletteShowEnd. After the begin-API coroutine, stageStartResult decides whether the fight is
 * built through InitStageCombat or the scene goes back with a give-up result. The tutorial path
 * skips the API and builds a fixed theme-5 scene instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Ingame;

public partial class IngameManager : CombatPlayManager
{
	const int TIMER_NOT_SET = -99999;
	
	private bool gemAniPassed;
	public GameObject expEventLabel;
	public GameObject expEventLabelToFail;
	public GameObject deckSettingButton;
	
	private int tutorialStep;
	private bool showLog = false;
	
	// Widget for show status
	public UILabel monsterDataLabel;
	
	public UILabel expLabel;
	public UILabel levelLabel;
	public UILabel expProgressLabel;
	public UISlider expProgressBar;
	
	public GameObject levelUpPanel;
	public UILabel   newLevelLabel;
	
	public UIGrid  levelUpInfoTextGrid;
	public UIGrid  levelUpInfoNumGrid;
	
	public List<UILabel>  levelUpInfoText;
	public List<UILabel>  levelUpInfoNum;
	
	// Contents on Combat Capture Complete panel
	public GameObject captureMonsterPanel;
    public GameObject captureMonsterParent;
	public GameObject captureMonsterGem;
	
	private Vector3 originCaptureMonsterDragPanelPos;
	
	public List<MonsterCard> captureMonsterCard;
	public List<GameObject> targetMark;
	
	public UIDraggablePanel captureMonsterDragPanel;
	public GameObject captureMonsterExpPanel;
	public GameObject captuerMonsterBottom;
	
	public UIImageButton combatEndConfirmButton;
	public UIImageButton combatEndReStageButton;
	
	public GameObject mapPieces;
	public UISprite mapPiecesSprite;
	
	public GameObject captureMonsterInfoPanel;
	public GameObject captureMonsterInfoCard;
	
	public CombatDeckSelectPanel stageReadyDeckSelectPanel;
	
	// Contents on Pause panel
	public GameObject pausePanelMonsterGrid;
	public MonsterCard[] pauseMonsterCard;

	private bool isCombatEnd = false;
	
	// Contents on Fail panel
	public GameObject failPanel;
    public MonsterCard[] failMonsterCard;
	
	public List<GameObject> failMonsterFocus;
	public GameObject failPanelMonsterGrid;
	
	public GameObject failExpPanel;
	public UILabel failMidLineLabel;
	public UILabel failExpLabel;
	public UILabel failExpLevelLabel;
	public UILabel failExpProgressLabel;
	public UISlider failExpProgressBar;
	
	public UIImageButton failExitButton;
	public UIImageButton retryButton;
	public GameObject reStageButton;
	public GameObject beforeStageButton;
	
	public UILabel retryNepLabel;
	
	private bool isNepCharging = false;
	private bool isReHuntNepCharging = false;
	
	private bool failExitClicked = false;
	private bool forceShowLevelup = false;
	
	public GameObject defenceCutScenePanel;
	
	public GameObject 	bgSet;
	public UISprite[] 	bgSprite;
	public UISprite[] 	bgSpriteOdd;
	
	public GameObject 	baitPanel;
	public GameObject 	baitObject;
	/// <summary>
	/// Set in Start only for normal dungeons, and it refers to the bait's live Transform object
	/// rather than a saved position.
	/// </summary>
	private Transform 	originBaitTransform;
	public GameObject 	baitHighlight;
	public GameObject	baitPumping;
	/// <summary>
	/// Local position of the pumping effect, saved in Start only for normal dungeons.
	/// </summary>
	private Vector3 	originBaitPumpingPosition;
	public GameObject 	baitTextLabel;
	public tk2dSpriteAnimator baitSmokeAnimator;
	
	public GameObject 	hardSprite;
	
	public UILabel		retryCountLabel;
	public UILabel		reHuntingCountLabel;
	
	/// <summary>
	/// NonSerialized, so Unity keeps no inspector value for these and the initializer values (2 and
	/// 4 seconds) always apply.
	/// </summary>
	[NonSerialized] public float		firstCombatHelpInputDelay	= 2.0f;
	[NonSerialized] public float		cameraAnimationTime         = 4.0f;

	public tk2dSpriteAnimator	reHuntingBackAnimator;
	public tk2dSpriteAnimator	retryBackAnimator;
	
	private float		throwBaitTime       = 1.5f;
	private	float		throwBaitWaitTime   = 0.2f;
	
	/// <summary>
	/// Stays null unless the begin-API step fills it, and Start checks it for null to choose
	/// between building the fight and giving up.
	/// </summary>
	private StageStartResult stageStartResult = null;
	private StageEndResult  stageEndResult    = null;
	private StageResult     stageResult       = null;
	
	private int		retryCount				= 10;
	private float	retryTime               = 10.0f;
	private	float	reHuntingTime			= 10.0f;
	private int		reHuntingCount			= 10;
	private float	levelUpShowTime         = 4.0f;
	/// <summary>
	/// One-based enemy index: turn 1 reads stageStartResult.enemies[0] and uses failMonsterCard[0].
	/// </summary>
	private int 	turn						= 1;
	
	[NonSerialized] public bool monsterPoped 	= false;
	public MonsterCard deadMonsterCard;
	private bool monsterLive 					= false;
	
	/// <summary>
	/// Saved in Start after LoadBundle has scaled monster2D, so the stored scale is (0.1, 0.1,
	/// 0.1).
	/// </summary>
	private Vector3 	monsterOriginScale;
	private Quaternion 	monsterOriginRotation;
	
	private	Vector3		originMonsterDamageEffectScale;
	
	/// <summary>
	/// Cleared at the end of InitStageCombat, so a true value means the next stage still has to be
	/// built.
	/// </summary>
	private bool needStageInit = false;
	
	public GameObject resultPaperPanel;
	public GameObject resultBottom;
	public List<GameObject>	newLabel;
	public UILabel clearBonusScoreLabel;
	public UILabel clearPadCountLabel;
	public UILabel clearTimeLabel;
	public UILabel comboBonusScoreLabel;
	public UILabel failCountLabel;
	public UILabel sumScoreLabel;
	public UILabel timeBonusScoreLabel;

	public UILabel padClearTimeAverageLabel;
	public UILabel padClearPercentLabel;
	public UILabel maxComboCountLabel;
	public UILabel maxPadCountLabel;
	bool newLabelShowed;
	
	public UILabel bestCombatRecordLabel;
	public UILabel bestPlayerCombatRecordLabel;
	public GameObject bestScoreFlag;
	public GameObject bestScoreHighLigt;
	
	public AudioSource expBarSound;
	
	public List<AudioClip> baitSound;
	
	public AudioClip newLabelSound;
	public AudioClip bestScoreSound;
	
	public List<AudioClip> largeCardPop;
	
	public GameObject cheatPanel;
	public GameObject cheatButton;
	
	private bool cheatTime;
	private bool cheatPlayerInvincible;
	private bool cheatEnemyInvincible;
	
	public GameObject cheatPlayerInvincibleLock;
	public GameObject cheatEnemyInvincibleLock;
	public GameObject cheatTimeLock;

	//Combat Cheat
	int killCheatCountLeft;

	public GameObject retryReviveEffect;

	/// <summary>
	/// Set true when the smart-advice popup closes with "review", and cleared when it closes with
	/// no string parameter.
	/// </summary>
	bool reviewSASComback = false;

	public IngameRoulettePanel roulettePanel;
	int towerRetryCount;
	/// <summary>
	/// Start polls this every frame after showing the roulette panel in a tower stage, and tower
	/// setup does not go on until it becomes true.
	/// </summary>
	public bool rouletteShowEnd = false;

	public GameObject reHuntingButtonObject;
	public UIImageButton reHuntingButton;

	public UILabel endConfirmButtonLabel;
	public GameObject towerEndReHuntDesc;

	public ChampionShipRecord championshipRecord;
	public VipBenefitCounter vipBenefitCounterRetry;
	public VipBenefitCounter vipBenefitCounterRehunting;
	public VipBenefitCounter vipBenefitCounterToExp;
	public VipBenefitCounter vipBenefitCounterToFailExp;

	public GameObject autoCombatTimer;
	public UILabel autoCombatTimeLabel;
	int autoCombatTimeInt;
	bool rehuntingPass;

	/// <summary>
	/// Unity runs Awake before Start, so the loading panel is already up and the header's back
	/// panel hidden while Start waits for loading.
	/// </summary>
	private void Awake()
	{
		loadingPanel.SetActive(true);
		ingamePanel.header.BackPanel.SetActive(false);
	}

	/// <summary>
	/// Loads the skill, monster and wind prefabs from Resources and adds the wind effects and the
	/// 2D monster as children of the scene objects.
	/// </summary>
	protected override void LoadBundle()
	{
		monsterAPIncrease = (GameObject)Resources.Load<GameObject>("Ingame/Skill/AttackPowerIncrease");
		retryReviveEffect = (GameObject)Resources.Load<GameObject>("Ingame/Skill/Revive");

		nextMonsterPrefab = (GameObject)Resources.Load<GameObject>("Ingame/Monster/NextMonster");
		babyMonsterPrefab = (GameObject)Resources.Load<GameObject>("Ingame/Monster/BabyMonster");

		windLeft = NGUITools.AddChild(center, Resources.Load<GameObject>("Ingame/WindLeft"));
		windLeft.transform.localScale = new Vector3(100, 100, 1);
		windLeft.transform.localPosition = new Vector3(-540, 0, 331);

		windRight = NGUITools.AddChild(center, Resources.Load<GameObject>("Ingame/WindRight"));
		// The negative x scale mirrors the right wind horizontally, and its x position of 540
		// matches the left wind's -540.
		windRight.transform.localScale = new Vector3(-100, 100, 1);
		windRight.transform.localPosition = new Vector3(540, 0, 331);

		monster2D = NGUITools.AddChild(monsterMoveManager.gameObject, Resources.Load<GameObject>("Ingame/Monster/Monster"));
		// This 0.1 scale is the value Start records as monsterOriginScale.
		monster2D.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

	}

	/// <summary>
	/// Returning IEnumerator makes Unity run Start as a coroutine, so the waits below span frames
	/// without blocking the scene.
	/// </summary>
	IEnumerator Start()
	{
		resumeCountSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_22");
        timeBonusSound = (AudioClip)Resources.Load("Sound/Common/se_icon");

		// LoadBundle has to run before the monster2D reads further down, because it creates
		// monster2D.
		LoadBundle ();
		LoadSound ();

		padEffectManager.Init (this);

		// integrity is created first because combatResult.Init and the stat objects in
		// InitStageCombat take it.
		integrity = new CombatIntegrity();
		integrity.Init();
		
		monsterOriginScale = monster2D.transform.localScale;
		monsterOriginRotation = monster2D.transform.localRotation;
		
		originMonsterDamageEffectScale = monsterMoveManager.damageEffectAnimator.transform.localScale;
		
		skillOpt = new List<string>(3);
		startMessage.SetActive(false);
		
		// Both end-of-combat buttons start disabled.
		combatEndConfirmButton.isEnabled = false;
		combatEndReStageButton.isEnabled = false;
		
		originComboLabelColor = comboLabel.color;

		padDisplayPanel.SetActive(true);
		// Auto combat starts off, and InitStageCombat turns it on when the stage parameters ask
		// for it.
		AutoCombatOff ();

		// Yields one frame at a time until the panel reports both the scene manager loaded and its
		// own init done.
		while( !(ingamePanel.sceneManagerLoaded && ingamePanel.panelInit) ) { 
			yield return null;
		}

		if ( !isTutorial )
		{
			if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
			{
				// Yielding on StartCoroutine waits until the named coroutine has finished before
				// SetAllUniqueEnemy and the roulette run.
				yield return StartCoroutine ("CallTowerStageBeginApi");
				SetAllUniqueEnemy ();

				reHuntingButtonObject.SetActive (true);
				combatEndReStageButton.gameObject.SetActive (false);
				endConfirmButtonLabel.text = Localization.Localize ("TOWER_END_COMBAT");
				towerEndReHuntDesc.SetActive (true);
				// The tower re-hunt button is shown but starts disabled.
				reHuntingButton.isEnabled = false;

				roulettePanel.InitAndShow (stageStartResult.enemies);
				
				while(!rouletteShowEnd)
					yield return null;
			}
			else
			{
				yield return StartCoroutine ("CallStageBeginApi");
				endConfirmButtonLabel.text = Localization.Localize ("INGAME_END_CONFIRM");
				towerEndReHuntDesc.SetActive (false);
			}

			// Three entries are added to each list because InitStageCombat writes combatSkills[i]
			// by index, and a List index must already exist to be assigned.
			enemyRageCheck = new List<bool>();
			enemyRageCheck.Add (false);
			enemyRageCheck.Add (false);
			enemyRageCheck.Add (false);
			
			combatSkills.Add( null );
			combatSkills.Add( null );
			combatSkills.Add( null );
			
			combatResult = new CombatResult();
			combatResult.Init(integrity);
			
			player = SessionUtil.FindPlayer();
			oldPlayer = player;
			
			// The inventory is loaded here when absent, because GetDeck below needs it.
			if (ingamePanel.SceneManager.Inventory == null)
			{
				yield return StartCoroutine (ingamePanel.SceneManager.LoadInventory ());
			}
			
			playerDecks		= ingamePanel.SceneManager.Inventory.GetDeck (ingamePanel.stageParam.deckType);
			
			if ( stageStartResult != null )
			{
				// Deck monsters are matched by slot number, with slot i+1 going to
				// playerMonster[i] (slot 1 goes to index 0), and a card with no monster in its
				// slot is left unchanged.
				for ( int i = 0; i < playerMonster.Count; i++ )
				{
					Zenrilin.Model.Monster monster = playerDecks.Find(m => m.GetSlotNumber (ingamePanel.stageParam.deckType) == i+1);
					
					if ( monster != null )
					{
						playerMonster[i].Monster = monster;
						playerMonster[i].gameObject.SetActive(true);
					}
				}
				
				combatResult.themeNum = ingamePanel.stageParam.ThemeNum;
				combatResult.stageNum = ingamePanel.stageParam.StageNum;
				combatResult.hard     = ingamePanel.stageParam.hard;
				// baitUsed is false only when BaitNum has the value 0, so a null BaitNum counts as
				// used and BaitNum 3 gives true.
				combatResult.baitUsed = ingamePanel.stageParam.BaitNum != null && ingamePanel.stageParam.BaitNum.GetValueOrDefault() == 0 ? false : true;
				combatResult.giveUp   = false;
				
				InitStageCombat ();
			}
			
			else
			{
				// With no start result the stage is reported as given up, and the scene history is
				// reset before going back.
				Debug.Log ("NULL stageStartResult");
				
				combatResult.themeNum = ingamePanel.stageParam.stage.themeNum;
				combatResult.stageNum = ingamePanel.stageParam.stage.stageNum;
				combatResult.hard     = ingamePanel.stageParam.hard;
				combatResult.baitUsed = ingamePanel.stageParam.BaitNum != null && ingamePanel.stageParam.BaitNum.GetValueOrDefault() == 0 ? false : true;
				combatResult.giveUp   = true;
				
				ingamePanel.SceneManager.ResetPanelHistory();
				ingamePanel.SceneManager.GoBack(combatResult);
			}
			
			if ( ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.NORMAL )
			{
				// Only themes below 6 get background atlases, and each theme uses "_2" for
				// bgSprite and "_1" for bgSpriteOdd (theme 3 gives "IngameBgTheme3_2" and
				// "IngameBgTheme3_1").
				if ( ingamePanel.stageParam.ThemeNum < 6 )
				{
					string bgSpriteName = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum.ToString() + "_2";
					string bgSpriteNameOdd = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum.ToString() + "_1";
				
					UIAtlas bgSpriteAtlas = Resources.Load<GameObject>("IngameBackground/" + bgSpriteName).GetComponent<UIAtlas>();
					UIAtlas bgSpriteAtlasOdd = Resources.Load<GameObject>("IngameBackground/" + bgSpriteNameOdd).GetComponent<UIAtlas>();
					foreach (UISprite sprite in bgSprite)
					{
						sprite.atlas = bgSpriteAtlas;
						sprite.spriteName = bgSpriteName;
						if (ingamePanel.stageParam.hard == true)
						{
							// On hard stages, themes 1 to 3 get the lighter red tint (0.737 green
							// and blue) and higher themes the stronger one (0.514).
							sprite.color = (ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f,0.7372549f,0.7372549f,1f) : new Color(1f,0.5137255f,0.5137255f,1f);
						}
					}
					foreach (UISprite sprite in bgSpriteOdd)
					{
						sprite.atlas = bgSpriteAtlasOdd;
						sprite.spriteName = bgSpriteNameOdd;
						if (ingamePanel.stageParam.hard == true)
						{
							sprite.color = (ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f,0.7372549f,0.7372549f,1f) : new Color(1f,0.5137255f,0.5137255f,1f);
						}
					}
					// Called after the tint loops, so it runs on the final sprite colours.
					bgColorEffect.SetOriginColor();
				}
					
				// BaitNum is nullable, so for a null value the lifted comparison is false and the
				// bait is hidden.
				if ( ingamePanel.stageParam.BaitNum > 0 ) {
                    string baitSpriteName;
                    // Numbers below 10 are zero-padded: 7 gives "bait_icon_07" and 12 gives
                    // "bait_icon_12".
                    if (ingamePanel.stageParam.BaitNum < 10)
                    {
                         baitSpriteName = "bait_icon_0" + ingamePanel.stageParam.BaitNum.ToString();
                    }
                    else
                    {
                        baitSpriteName = "bait_icon_" + ingamePanel.stageParam.BaitNum.ToString();
                    }
                    baitObject.GetComponent<UISprite>().spriteName = baitSpriteName;
                }
				else 
				{
					baitPanel.SetActive(false);
                    baitObject.SetActive(false);
				}
				
				// These bait origins are stored only for normal dungeons, and tower stages never
				// set them.
				originBaitTransform = baitObject.transform;
				originBaitPumpingPosition = baitPumping.transform.localPosition;
			}
			
			else
			{
				baitPanel.SetActive(false);
				baitObject.SetActive(false);
			}
			
			// stageResult is built only when the start result exists, using its stagePlayNum.
			if ( stageStartResult != null )
			{
				stageResult = new StageResult ( ingamePanel.stageParam.ThemeNum, ingamePanel.stageParam.StageNum, stageStartResult.stagePlayNum );
			}
			
			loadEnd = true;
			comboBonusSlider.sliderValue = 0;
			
			monsterRage = new MonsterRage ();
			
			// monsterRage always exists after this point, but it is only initialised with the
			// player's tier when the stage started.
			if ( stageStartResult != null )
			{
				monsterRage.Init ( this, player.tier );
			}
				
		}
		
		else
		{
			// In the tutorial the pads can be touched at once, the pad display and pause button
			// are hidden, and the backgrounds are fixed to theme 5.
			padTouchPossible = true;
			
			padDisplayPanel.SetActive(false);
			
			tutorialObject = (GameObject)NGUITools.AddChild(gameObject, (GameObject)Resources.Load("Ingame/Prefab/IngameTutorial", typeof(GameObject)));
			tutorialObject.transform.localPosition = new Vector3(0, 0, -200);
			tutorialObject.GetComponent<CombatTutorial>().ingameManager = this;
			
			tutorialStep = 1;
			
			pauseButton.SetActive(false);
			
			tutorialSkillEffectPrefab = (GameObject)Resources.Load<GameObject>("Ingame/Skill/BloodBomb");
			
			string bgSpriteName = "IngameBgTheme5_2";
			string bgSpriteNameOdd = "IngameBgTheme5_1";
			
			UIAtlas bgSpriteAtlas = Resources.Load<GameObject>("IngameBackground/" + bgSpriteName).GetComponent<UIAtlas>();
			UIAtlas bgSpriteAtlasOdd = Resources.Load<GameObject>("IngameBackground/" + bgSpriteNameOdd).GetComponent<UIAtlas>();
			foreach (UISprite sprite in bgSprite)
			{
				sprite.atlas = bgSpriteAtlas;
				sprite.spriteName = bgSpriteName;
				// The hard-stage tint still follows stageParam here, even though the tutorial
				// always uses theme 5 sprites.
				if (ingamePanel.stageParam.hard == true)
				{
					sprite.color = (ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f,0.7372549f,0.7372549f,1f) : new Color(1f,0.5137255f,0.5137255f,1f);
				}
			}
			foreach (UISprite sprite in bgSpriteOdd)
			{
				sprite.atlas = bgSpriteAtlasOdd;
				sprite.spriteName = bgSpriteNameOdd;
				if (ingamePanel.stageParam.hard == true)
				{
					sprite.color = (ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f,0.7372549f,0.7372549f,1f) : new Color(1f,0.5137255f,0.5137255f,1f);
				}
			}
			bgColorEffect.SetOriginColor();
			
			defenceCutSound			= (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");
			
			if ( ingamePanel.stageParam.configBGM )
			{
				gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_theme_5");
				gameObject.GetComponent<AudioSource>().loop = true;
				gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
				gameObject.GetComponent<AudioSource>().Play();
			}
			
			comboBonusSlider.sliderValue = 0;
			
			baitObject.SetActive(false);
			
			player = SessionUtil.FindPlayer();
			
			InitTutorialSkill();
			
			loadEnd = true;
			monsterMoveManager.CatchMonsterActive(0);
			monsterMoveManager.CatchMonsterActive(0);
			tutorialObject.GetComponent<CombatTutorial>().Init();
		}
		
		// Runs when the smart-advice popup closes, after reloading the player, and stops if no
		// player is found.
		ingamePanel.SceneManager.onCloseSmartAdviceGameObject = (obj) => {

			player = SessionUtil.FindPlayer();

			if(player == null)
				return;

			// A string parameter other than "continue" or "review" does nothing, and only a null
			// or non-string parameter reaches the else branch.
			if (obj.parameterObject != null && obj.parameterObject is string) {
				if((string)obj.parameterObject == "continue"){

					// The "continue" choice leaves reviewSASComback and smartAdvicePop unchanged.
					FirstFreeRetry();
				} else if((string)obj.parameterObject == "review"){

					reviewSASComback = true;
					smartAdvicePop = false;

					ingamePanel.SceneManager.OpenMarketLink();
				}
			} else {

				// When the capture panel is closed the fail-side retry confirm runs, and when it
				// is open the re-hunt confirm runs; both are skipped while the deck-select or
				// stage-ready panel is showing.
				if (captureMonsterPanel.activeSelf == false)
				{
					if(!failExpPanel.activeSelf && !stageReadyDeckSelectPanel.gameObject.activeSelf && !ingamePanel.SceneManager.GetPanel("StageReadyPanel").gameObject.activeSelf)
						NepPopupOk();
				}

				else
				{
					if(reHuntingButtonObject.activeSelf && !stageReadyDeckSelectPanel.gameObject.activeSelf && !ingamePanel.SceneManager.GetPanel("StageReadyPanel").gameObject.activeSelf)
						ReHuntNepPopupOk();
				}

				reviewSASComback = false;
				smartAdvicePop = false;
			}
		};

		// This runs on both the stage path and the tutorial path.
		InitPadRadius();
		
		monsterMoveManager.followingGem.SetActive ( false );
		
		// NGUI's UIButtonMessage sends its function name to its target, so a tap on the gem calls
		// OnClickGem on this object; the gem is then hidden until used.
		captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
		captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.gameObject.GetComponent<UIButtonMessage>().functionName = "OnClickGem";
		captureMonsterGem.SetActive ( false );
	}

	/// <summary>
	/// The fight of a started stage: the player's and the first enemy's stats, the deck's skills,
	/// the elixirs and auto-combat chosen, the skill buttons, the music and the fail panel's first
	/// card. Start runs it for the first stage; the stage step (ProcessInitStage) runs it again when
	/// a re-hunt has begun the stage anew (needStageInit).
	/// </summary>
	void InitStageCombat()
	{
		// The player's stats, the enemy's stats and the combat stat are all built from the current
		// one-based turn's enemy.
		playerCombatStat = new PlayerCombatStat (integrity, playerDecks, player, 0f, 0f);
		enemyCombatStat  = new EnemyCombatStat (integrity, stageStartResult.enemies[turn-1], PlayType.INGAME_COMBAT);
		combatStat       = new CombatStat (stageStartResult.enemies[turn-1], this);
		combatStat.GetCombat().SetPadIndex();
		// The running combat missions, whose counts the fight reports (CallMissionCountApi).
		if (stageStartResult.combatDailyMissions != null)
			stageStartResult.combatDailyMissions.ForEach(combatResult.AddDailyMission);

		// Every skill index gets an object, and an empty slot or a monster without a skill gets a
		// NoneSkill, so the skill buttons never receive a null.
		for ( int i = 0; i < playerMonster.Count; i++ )
		{
			Zenrilin.Model.Monster monster = playerDecks.Find(m => m.GetSlotNumber (ingamePanel.stageParam.deckType) == i+1);

			if ( monster != null )
			{
				if ( monster.combatSkill != null )
				{
					// The slot number minus one equals i here, because Find matched slot i+1.
					AddSkillByNum (monster.combatSkill, monster.GetSlotNumber (ingamePanel.stageParam.deckType) - 1);
				}

				else
				{	
					combatSkills[i] = new NoneSkill ();
					combatSkills[i].Init(this, new CombatSkill (), i);
				}
			}

			else
			{
				combatSkills[i] = new NoneSkill ();
				combatSkills[i].Init(this, new CombatSkill (), i);
			}
		}
			
		// Each chosen elixir is appended, and itemList.Count - 1 is the index of the item just
		// added, with IDs 1001 to 1004 for power, HP, shield and time.
		if ( ingamePanel.stageParam.elixirPower )
		{
			itemList.Add ( new AttackPowerItem () );
	
			CombatSkill elixir = new CombatSkill ();
			SetItemStat (elixir, itemList.Count - 1 , 1001, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirPower");
			itemList[itemList.Count-1].Init (this, elixir, 999);
		}

		if ( ingamePanel.stageParam.elixirHp )
		{
			itemList.Add ( new HPBoostItem () );
	
			CombatSkill elixir = new CombatSkill ();
			SetItemStat (elixir, itemList.Count - 1 , 1002, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirHp");
			itemList[itemList.Count-1].Init (this, elixir, 999);
		}

		if ( ingamePanel.stageParam.elixirShield )
		{
			itemList.Add ( new ShieldItem () );
	
			CombatSkill elixir = new CombatSkill ();
			SetItemStat (elixir, itemList.Count - 1 , 1003, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirShield");
			itemList[itemList.Count-1].Init (this, elixir, 999);
		}

		if ( ingamePanel.stageParam.elixirTime )
		{
			itemList.Add ( new TimeBoostItem () );
	
			CombatSkill elixir = new CombatSkill ();
			// The time elixir is the only one with a non-zero stat argument, 0.20f as its
			// buff stat, which the time boost reads.
			SetItemStat (elixir, itemList.Count - 1 , 1004, "ITEM", "ALL", 0, 0, 0, 0, 0, 0.20f, 0, 0, "ElixirTime");
			itemList[itemList.Count-1].Init (this, elixir, 999);
		}

		// Any positive autoCombat value is passed through to AutoCombatOn, and zero or less turns
		// auto combat off.
		if ( ingamePanel.stageParam.autoCombat > 0 )
		{
			AutoCombatOn ( ingamePanel.stageParam.autoCombat );
		}
			
		else
		{
			AutoCombatOff ();
		}
			
		// skillButtons must have no more entries than combatSkills, which Start gives three.
		for ( int i = 0; i < skillButtons.Count; i++ )
		{
			skillButtons[i].GetComponent<SkillButtonScript>().Init (combatSkills[i]);
		}
				
		defenceCutSound			= (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");
		
		// Tower stages play the raid track and the others play their theme's track, each only when
		// configBGM is set.
		if ( ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER )
		{
			if ( ingamePanel.stageParam.configBGM )
			{
				gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_theme_" + ingamePanel.stageParam.ThemeNum.ToString());
				gameObject.GetComponent<AudioSource>().loop = true;
				gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
		
		else
		{
			if ( ingamePanel.stageParam.configBGM )
			{
				gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ingame_bgm");
				gameObject.GetComponent<AudioSource>().loop = true;
				gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
		
		SetButtonsEnable ( false );
		
		// Both HP bars and labels start at zero.
		playerHpBar.sliderValue = 0;
		enemyHpBar.sliderValue  = 0;
			
		// The fail panel shows the current enemy's card with its name and championship band.
		failMonsterCard[turn-1].Enemy = stageStartResult.enemies[turn-1];
		failMonsterCard[turn-1].gameObject.SetActive ( true );
		failMonsterCard[turn-1].StatLabel.text = stageStartResult.enemies[turn-1].monsterName;
		failMonsterCard[turn-1].StatLabel.enabled = true;
		failMonsterCard[turn-1].UpdateChampionshipBand(ingamePanel.stageParam.stage, false);
			
		bool isAddX = false;
			
		// Only a unique enemy with a gem in the start result shows the fail gem and shifts the
		// grid to x = -76, and the grid otherwise sits at x = 0.
		if ( stageStartResult.enemies[turn-1].unique && stageStartResult.gem != null )
		{
			isAddX = true;
			failGem.SetActive ( true );
		}
			
		failPanelMonsterGrid.transform.localPosition = new Vector3 ( isAddX == false ? 0 : -76, failPanelMonsterGrid.transform.localPosition.y , failPanelMonsterGrid.transform.localPosition.z );
		// repositionNow asks the NGUI grid to lay out its children again after the move.
		failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
		
		FailMonsterFocusOn ( turn-1 );
		
		playerHpLabel.text = "0,000";
		enemyHpLabel.text  = "0,000";
		
		vipBenefitCounterToExp.gameObject.SetActive(false);
		vipBenefitCounterToFailExp.gameObject.SetActive(false);
		
		needStageInit = false;
	}
}
