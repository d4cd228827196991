/*
 * Runs one raid boss fight as a Unity component on top of CombatPlayManager. Start loads assets
 * and calls the raid start API. It then builds player and enemy stats, skill slots and HP bars,
 * and finally sets loadEnd. Update drives a per-frame state machine on stageStatus (loading fade,
 * HP bar fill, timed offence and defence phases, phase changes, resume countdown, fail wait) and
 * then CommonUpdate, which counts down combat and bonus time and ends the fight on time over. The
 * damage methods, PlayerDead and MonsterDead set wasCallCoroutineStageResult to stop further
 * damage and start ProcessStageResult, which posts the total damage with a SHA-1 checksum, fetches
 * the join reward and hands off to ProcessFailWait to fill the result panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;

using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Ingame;
using Zenrilin.Util;

public class RaidCombatManager : CombatPlayManager
{
	/// <summary>
	/// Per-boss lists of indexes into cameraWayPoints and targetPoints, built by InitWayPoint and
	/// read by NewCameraFocus as wayPoints[monsterNum - 1].
	/// </summary>
	private List<List<int>> wayPoints;

	public List<UISprite> bgSprite;
	public List<UISprite> bgSpriteOdd;
	public GameObject BgObject;

	public GameObject defenceCutScenePanel;

	public GameObject resumeButton;

	public GameObject failPanel;

	public UIImageButton backToReadyButton;

	private EssenceDungeonStartResult essenceDungeonStartResult;
	private EssenceDungeonCombatResult essenceDungeonCombatResult;

	private RaidStartResult raidStartResult;
	private RaidCombatResult raidCombatResult;

	public RaidResultPanel raidResultPanel;

	/// <summary>
	/// Deck changes left in this fight. Start sets it to 1 and ChangeDeck decrements it. StageBegin
	/// re-enables the deck button only while it is above zero.
	/// </summary>
	private int deckChangeCount;

	/// <summary>
	/// Prepended to the checksum input in CallRaidCombatResultApi, so changing it changes every
	/// checksum sent with a combat result.
	/// </summary>
	public static readonly string CHECKSUM_PREFIX_RAID = "RAID_CHECKSUM_SALT_PLACEHOLDER";

	public UILabel totalDamageLabel;

	public SpringPosition cameraSpringPosition;


	public List<Transform> cameraWayPoints;
	public List<Transform> targetPoints;

	public List<TweenColor> monsterColorTween;
	public List<RaidFriendFlightMove> friendFlights;
	/// <summary>
	/// Index of the next friendFlights entry to show. CommonUpdate only increases it, so each
	/// flight is shown at most once per fight.
	/// </summary>
	private int flightIndex;


	public List<GameObject> monsterObject;

	public RaidEnterRewardGacha enterRewardGacha;
	/// <summary>
	/// Seconds left before RaidEnd may leave the scene. ProcessFailWait sets it to 3 and Update
	/// counts it down.
	/// </summary>
	private float joinRewardShowWaitTime;
	/// <summary>
	/// Gacha results from the RaidJoinGift call, passed to enterRewardGacha once the fail wait
	/// ends.
	/// </summary>
	private List<GatcharResult> joinReward;

	private void Awake()
	{
		// Shows the loading panel and hides the top and bottom HUD before Start's coroutine runs.
		// ProcessLoading reverses this once loadEnd is set and the fade sprite has faded out.
		loadingPanel.SetActive(true);
		topPanel.SetActive(false);
		bottomPanel.SetActive(false);
	}

	protected override void LoadBundle()
	{
		monsterAPIncrease = Resources.Load("Ingame/Skill/AttackPowerIncrease") as GameObject;

		// The two wind objects are mirrored by a negative x scale on the right one and placed
		// symmetrically at x = -540 and x = 540.
		windLeft = NGUITools.AddChild(center, Resources.Load("Ingame/WindLeft") as GameObject);
		windLeft.transform.localScale = new Vector3(100, 100, 1);
		windLeft.transform.localPosition = new Vector3(-540, 0, 331);
		windRight = NGUITools.AddChild(center, Resources.Load("Ingame/WindRight") as GameObject);
		windRight.transform.localScale = new Vector3(-100, 100, 1);
		windRight.transform.localPosition = new Vector3(540, 0, 331);
	}

	private void InitWayPoint()
	{
		// Each list holds camera and target point indexes for one boss, in monsterNum order (the
		// first list is for monsterNum 1). NewCameraFocus picks an entry uniformly, so a repeated
		// index is more likely. For example, 1 appears 4 times among the 25 entries of delidam,
		// giving a 4/25 chance.
		List<int> esuko = new List<int>();
		esuko.Add(3);
		esuko.Add(6);
		esuko.Add(10);
		esuko.Add(13);
		esuko.Add(14);
		esuko.Add(15);

		List<int> delidam = new List<int>();
		delidam.Add(1);
		delidam.Add(1);
		delidam.Add(1);
		delidam.Add(1);
		delidam.Add(2);
		delidam.Add(2);
		delidam.Add(2);
		delidam.Add(2);
		delidam.Add(3);
		delidam.Add(3);
		delidam.Add(4);
		delidam.Add(4);
		delidam.Add(4);
		delidam.Add(4);
		delidam.Add(6);
		delidam.Add(6);
		delidam.Add(6);
		delidam.Add(6);
		delidam.Add(8);
		delidam.Add(15);
		delidam.Add(15);
		delidam.Add(15);
		delidam.Add(15);
		delidam.Add(16);
		delidam.Add(16);

		List<int> ratgale = new List<int>();
		ratgale.Add(1);
		ratgale.Add(1);
		ratgale.Add(1);
		ratgale.Add(1);
		ratgale.Add(3);
		ratgale.Add(3);
		ratgale.Add(3);
		ratgale.Add(3);
		ratgale.Add(6);
		ratgale.Add(6);
		ratgale.Add(6);
		ratgale.Add(6);
		ratgale.Add(7);
		ratgale.Add(7);
		ratgale.Add(7);
		ratgale.Add(7);
		ratgale.Add(8);
		ratgale.Add(8);
		ratgale.Add(8);
		ratgale.Add(8);
		ratgale.Add(9);
		ratgale.Add(10);
		ratgale.Add(10);
		ratgale.Add(11);
		ratgale.Add(11);
		ratgale.Add(11);
		ratgale.Add(11);

		List<int> duheul = new List<int>();
		duheul.Add(0);
		duheul.Add(0);
		duheul.Add(0);
		duheul.Add(0);
		duheul.Add(1);
		duheul.Add(1);
		duheul.Add(2);
		duheul.Add(3);
		duheul.Add(4);
		duheul.Add(5);
		duheul.Add(10);
		duheul.Add(10);
		duheul.Add(10);
		duheul.Add(10);
		duheul.Add(15);
		duheul.Add(15);
		duheul.Add(17);
		duheul.Add(17);
		duheul.Add(17);
		duheul.Add(17);

		// The list order must match monsterNum - 1, and every stored index must be valid for both
		// cameraWayPoints and targetPoints.
		wayPoints = new List<List<int>>();
		wayPoints.Add(esuko);
		wayPoints.Add(delidam);
		wayPoints.Add(ratgale);
		wayPoints.Add(duheul);
	}

	IEnumerator Start()
	{
		// The status stays LOADING throughout this coroutine, so Update's ProcessLoading only
		// waits on loadEnd, which is set on the final line.
		stageStatus = StageStatus.LOADING;

		LoadBundle();

		LoadSound();

		padEffectManager.Init(this);

		InitWayPoint();

		// One deck change is allowed per fight.
		deckChangeCount = 1;

		totalDamageLabel.text = "0";

		integrity = new CombatIntegrity();
		integrity.Init();
		
		originComboLabelColor = comboLabel.color;
		deckSelectButton.Reset();

		padDisplayPanel.SetActive(true);

		// Waits for the start API, which fills raidStartResult. Everything below reads
		// raidStartResult, so it must finish first.
		yield return StartCoroutine("CallRaidStartApi");

		// Without a running status the enemy stats and HP ratios cannot be built. A popup whose OK
		// runs RaidEnd is shown, and the coroutine then yields forever, so loadEnd is never set
		// and the loading screen stays up.
		if (raidStartResult.raidRunningStatus == null)
		{
			ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "RunningStatus is NULL", RaidEnd);

			while (true)
			{
				yield return null;
			}
		}

		// monsterNum is 1-based, so boss 1 turns on monsterObject[0]. The same offset indexes
		// monsterColorTween and wayPoints.
		monsterObject[raidStartResult.raidEnemy.monsterNum - 1].SetActive(true);

		// Three null slots are created first so that the indexed assignments in the attack line
		// loop below have slots to fill.
		combatSkills = new List<ISkill>();
		for (int i = 0; i < 3; ++i)
		{
			combatSkills.Add(null);
		}

		combatResult = new CombatResult();

		//COMBAT RESULT.
		combatResult.Init(integrity);

		//PLAYER.
		player = SessionUtil.FindPlayer();
		// Keeps the player as found at fight start alongside the current player reference.
		oldPlayer = player;

		if(ingamePanel.SceneManager.Inventory == null)
		{
			yield return StartCoroutine(ingamePanel.SceneManager.LoadInventory());
		}
		//DECK.
		playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);
		currentDeckType = ingamePanel.stageParam.deckType;

		//PLAYER COMBAT STAT.
		playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, (float)ingamePanel.stageParam.raidInfo.friendBonus.addHp, (float)ingamePanel.stageParam.raidInfo.friendBonus.addAttackPower);

		//PLAYER UI.
		for (int i = 0; i < playerMonster.Count; ++i)
		{
			// Slot numbers are 1-based, so card i shows the deck monster whose slot is i + 1.
			// Cards for empty slots are left inactive.
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == (i + 1));
			if (monster != null)
			{
				playerMonster[i].Monster = monster;
				playerMonster[i].gameObject.SetActive(true);
			}
		}

		//ENEMY COMBAT STAT.
		enemyCombatStat = new EnemyCombatStat(integrity, raidStartResult.raidEnemy, PlayType.RAID, raidStartResult.raidRunningStatus);

		//ENEMY COMBAT
		combatStat = new CombatStat(raidStartResult.raidEnemy, this);

		// Sets up the pad indexes of the enemy's combat object before any tic runs in
		// ProcessPhase.
		combatStat.GetCombat().SetPadIndex();

		//ATTACK LINE
		for (int i = 0; i < playerMonster.Count; ++i)
		{
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == (i + 1));
			if (monster != null)
			{
				if (monster.combatSkill != null)
				{
					// A monster with a skill is added at its 0-based slot index. A monster without
					// a skill, or an empty slot, gets a NoneSkill, so every slot holds a non-null
					// ISkill for the button init and the per-frame skill loops.
					AddSkillByNum(monster.combatSkill, monster.GetSlotNumber(ingamePanel.stageParam.deckType) - 1);
				}
				else
				{
					combatSkills[i] = new NoneSkill();
					combatSkills[i].Init(this, new CombatSkill(), i);
				}
			}
			else
			{
				combatSkills[i] = new NoneSkill();
				combatSkills[i].Init(this, new CombatSkill(), i);
			}
		}

		//SKILL BUTTON INIT.
		for (int i = 0; i < skillButtons.Count; ++i)
		{
			skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
		}

		//SOUND.(BGM.)
		if (configBGM)
		{
			this.gameObject.GetComponent<AudioSource>().clip = Resources.Load("Sound/Raid/raid_ingame_bgm") as AudioClip;
			this.gameObject.GetComponent<AudioSource>().loop = true;
			this.gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
			this.gameObject.GetComponent<AudioSource>().Play();
		}

		//SOUND.(SE.)
		defenceCutSound = Resources.Load("Sound/CombatSE/se_defence_cut") as AudioClip;
		// Played when a bonus second ticks in CommonUpdate.
		timeBonusSound = Resources.Load("Sound/Common/se_icon") as AudioClip;

		// Skill buttons stay disabled until StageBegin finishes its intro.
		SetButtonsEnable(false);

		// The bars and labels start empty. ProcessInitStage and ProcessInitEnemy then animate them
		// up to their real values.
		playerHpBar.sliderValue = 0;
		enemyHpBar.sliderValue = 0;
		playerHpLabel.text = "0,000";
		enemyHpLabel.text = "0,000";

		this.stageStatus = StageStatus.LOADING;

		InitPadRadius();

		// Places the camera and the monster target at the boss's opening point before play starts.
		NewCameraFocus(true);

		loadEnd = true;
	}

	void Update()
	{
		// One handler runs per frame for the current status. PAUSE, and any status without a case
		// such as NONE (used while coroutines like StageBegin or ProcessStageResult run), does
		// nothing here.
		switch (stageStatus)
		{
			case StageStatus.LOADING:				ProcessLoading();					break;
			case StageStatus.INIT_STAGE:			ProcessInitStage();					break;
			case StageStatus.THROW_BAIT:			ProcessThrowBait();					break;
			case StageStatus.INIT_ENEMY:			ProcessInitEnemy();					break;
			case StageStatus.PHASE:					ProcessPhase();						break;
			case StageStatus.PHASE_END_WAIT:		ProcessPhaseEndWait();				break;
			case StageStatus.PHASE_CHANGE:			ProcessPhaseChange();				break;
			case StageStatus.SHOW_SKILL_EFFECT:		ProcessShowSkillEffect();			break;
			case StageStatus.DEFEAT_MONSTER:		ProcessDefeatMonster();				break;
			case StageStatus.NEXT_ENEMY:			ProcessNextEnemy();					break;
			case StageStatus.NEXT_ENEMY_WAIT:		ProcessNextEnemyWait();				break;
			case StageStatus.FINISH:				ProcessFinish();					break;
			case StageStatus.PAUSE:														break;
			case StageStatus.RETRY_WAIT:			ProcessRetryWait();					break;
			case StageStatus.TUTORIAL:				ProcessTutorial();					break;
			case StageStatus.FAIL:					ProcessFail();						break;
			case StageStatus.FAIL_WAIT:				ProcessFailWait();					break;
			case StageStatus.RESUME_WAIT_COUNTDOWN:	ProcessResumeCountDown();			break;
		}

		// Runs every frame whatever the status. CommonUpdate itself only advances timers while
		// IsCombatPhase holds.
		CommonUpdate();

		TouchCheck();

		// The reward-display delay keeps counting down in every status, including PAUSE.
		if (joinRewardShowWaitTime > 0)
		{
			joinRewardShowWaitTime -= Time.deltaTime;
		}

	}

	private IEnumerator TestLoadEndTrue()
	{
		// Waits two seconds, then does the same camera focus and loadEnd hand-off as the end of
		// Start.
		yield return new WaitForSeconds(2);

		this.NewCameraFocus(true);

		loadEnd = true;
	}

	private IEnumerator CallRaidStartApi()
	{
		// With no earlier raid history, 0 is sent as the last history number.
		int last = 0;

		if (ingamePanel.stageParam.raidInfo.playerRaidHistory != null)
		{
			last = ingamePanel.stageParam.raidInfo.playerRaidHistory.raidHistoryNum;
		}

		yield return StartCoroutine(ApiRequestFactory.RaidStart(last, ingamePanel.stageParam.raidInfo.raidRunningStatus.statusNum,
			(int)ingamePanel.stageParam.vipFreeChance).Send<RaidStartResult>(r =>
		{
			raidStartResult = r;
		}, (code, msg) =>
		{
			return ErrorHandler(code , msg);
		} ));

		// Runs after the start call completes, whether or not raidStartResult was set.
		yield return StartCoroutine(ClientVIPInformation.UpdateFree(true));
	}

	private IEnumerator CallRaidCombatResultApi()
	{
		raidCombatResult = new RaidCombatResult();
		// The total damage, truncated to int, is sent as id and again as the score. width is its
		// number of decimal digits, so a total of 12345 gives width 5.
		raidCombatResult.id = (int)combatResult.GetTotalDamage();
		string widthString = string.Format(raidCombatResult.id.ToString());
		// last and num come from the history returned by the start call, not from the stage
		// parameters.
		raidCombatResult.last = raidStartResult.playerRaidHistory.raidHistoryNum;
		raidCombatResult.num = raidStartResult.playerRaidHistory.raidStatusNum;
		raidCombatResult.width = widthString.Length;

		raidCombatResult.combatResult = new CombatResultForApi();
		
		raidCombatResult.combatResult.themeNum = 0;
		raidCombatResult.combatResult.stageNum = 0;
		raidCombatResult.combatResult.stagePlayNum = ingamePanel.stageParam.raidInfo.playerRaidHistory != null ? 
			ingamePanel.stageParam.raidInfo.playerRaidHistory.raidHistoryNum : 0;
		
		raidCombatResult.combatResult.score = raidCombatResult.id;

		raidCombatResult.combatResult.clearTime = combatResult.GetRealCombatTime();
		raidCombatResult.combatResult.appearPadCount = (Int16)combatResult.GetAllPadCount();
		raidCombatResult.combatResult.successPadCount = (Int16)combatResult.GetClearPadCount();
		
		// When integrity reports a changed value, 10000 is added to the reported max combo. A max
		// combo of 42 is then sent as 10042.
		if (!integrity.isChangedValue)
		{
			raidCombatResult.combatResult.maxCombo = (Int16)combatResult.GetMaxComboCount();
		}
		else
		{
			raidCombatResult.combatResult.maxCombo = (Int16)(combatResult.GetMaxComboCount() + 10000);
		}
		
		raidCombatResult.combatResult.failCount = (Int16)combatResult.GetFailCount();
		raidCombatResult.combatResult.attackPadCount = (Int16)combatResult.GetOffencePadClearCount();
		raidCombatResult.combatResult.defencePadCount = (Int16)combatResult.GetDefencePadClearCount();
		raidCombatResult.combatResult.multiTouchPadCount = (Int16)combatResult.GetMultiTouchPadClearCount();
		raidCombatResult.combatResult.slicePadCount = (Int16)combatResult.GetSlicePadClearCount();
		raidCombatResult.combatResult.averagePadClearTime = combatResult.GetPadClearTimeAverage();

		// The checksum input joins the prefix, last, num, id and width with no separators. It is
		// hashed with SHA-1 as UTF-8 and sent as 40 lowercase hex characters once the dashes from
		// BitConverter are removed.
		string checkSum = RaidCombatManager.CHECKSUM_PREFIX_RAID;
		checkSum += raidCombatResult.last.ToString();
		checkSum += raidCombatResult.num.ToString();
		checkSum += raidCombatResult.id.ToString();
		checkSum += raidCombatResult.width.ToString();

		SHA1 sha = new SHA1CryptoServiceProvider();
		byte[] data = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(checkSum));
		string csEncoding = System.BitConverter.ToString(data).Replace("-", string.Empty).ToLower();

		raidCombatResult.checkSum = csEncoding;

		raidCombatResult.combatResult.cs = string.Empty;

		yield return StartCoroutine(ApiRequestFactory.RaidCombatResult(raidCombatResult).Send<object>(r =>
		{
			Debug.Log("ResultSend : " + (int)r);
		}, (code, msg) =>
		{
			return ErrorHandler(code, msg);
		} ));

		// Runs after the result post has completed. The returned gacha list is kept for
		// ProcessFailWait to hand to enterRewardGacha.
		yield return StartCoroutine(ApiRequestFactory.RaidJoinGift(ingamePanel.stageParam.raidInfo.raidRunningStatus.statusNum).Send<List<GatcharResult>>(obj =>
		{
			joinReward = obj;
		}, (code, msg) =>
		{
			return ErrorHandler(code, msg);
		}));
	}

	/// <summary>
	/// Returns true for codes 6001 to 6013 after showing a popup whose OK runs RaidEnd. Codes 6001
	/// to 6008 show fixed keys and 6009 to 6013 show the server message. Any other code returns
	/// false and is left to the request's Send.
	/// </summary>
	private bool ErrorHandler(int code, String msg)
	{
		Debug.Log("error : " + code + msg);

		switch (code)
		{
			case 6001:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "TIMEOUT_EXPIRED", RaidEnd);
				return true;

			case 6002:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_DAMAGE", RaidEnd);
				return true;

			case 6003:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_DAMAGE", RaidEnd);
				return true;

			case 6004:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_EXPIRE", RaidEnd);
				return true;

			case 6005:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_PARAMETER", RaidEnd);
				return true;

			case 6006:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_CHECKSUM", RaidEnd);
				return true;

			case 6007:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_OVERTIME_ACCOUNTS", RaidEnd);
				return true;

			case 6008:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_HISTORY_NUM", RaidEnd);
				return true;

			case 6009:
			case 6010:
			case 6011:
			case 6012:
			case 6013:
				ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, RaidEnd);
				return true;

			default:
				return false;
		}
	}

	private void CommonUpdate()
	{
		if (IsCombatPhase())
		{
			padTouchPossible = true;

			// mul scales how fast combat time and recorded real combat time pass. It stays 1
			// unless a TimeBoost or TimeBreak option finds its matching skill.
			float mul = 1.0f;

			for (int i = 0; i < skillOpt.Count; ++i)
			{
				if (skillOpt[i] == "TimeBoost")
				{
					for (int j = 0; j < this.combatSkills.Count; ++j)
					{
						if (combatSkills[j].GetIconSpriteName() == "skill_icon_20")
						{
							// With buffEffectStat 0.3, mul becomes 2 - 0.3 = 1.7, so each frame
							// removes 1.7 times deltaTime from the timer.
							mul = 2 - (float)combatSkills[j].combatSkill.buffEffectStat;
							break;
						}
					}

					break;
				}

				if (skillOpt[i] == "TimeBreak")
				{
					for (int j = 0; j < this.combatSkills.Count; ++j)
					{
						// The && binds tighter than ||, so a skill with icon 21 must be active,
						// while a skill with icon 45 matches without the IsActive check.
						if (combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_21" ||
							combatSkills[j].GetIconSpriteName() == "skill_icon_45")
						{
							// For icon 45, dotDamageMultiply is used in place of buffEffectStat in
							// the same 2 - x formula.
							if (combatSkills[j].GetIconSpriteName() == "skill_icon_45" && this is RaidCombatManager)
							{
								mul = (2 - (float)combatSkills[j].combatSkill.dotDamageMultiply);
							}
							else
							{
								mul = (2 - (float)combatSkills[j].combatSkill.buffEffectStat);
							}
							break;
						}
					}

					break;
				}
			}


			// Real combat time is scaled by mul here as well, and it keeps running even while
			// timeStop holds.
			this.combatResult.AddRealCombatTime(Time.deltaTime * mul);
			
			if (!timeStop)
			{
				// The bonus time is drawn down only after combatTime reaches 0 or below.
				if (this.combatTime > 0)
				{
					this.combatTime -= Time.deltaTime * mul;
				}
				else
				{
					bonusTime -= Time.deltaTime * mul;
				}
			}

			// Label, sound and flight updates run only when the whole second shown changes, not
			// every frame. CeilToInt makes 4.2 seconds show as 5.
			if (Mathf.CeilToInt(this.combatTime) != this.combatTimeInt)
			{
				this.combatTimeInt = Mathf.CeilToInt(this.combatTime);
				
				combatTimeLabel.text = this.combatTimeInt.ToString();

				// When the main timer first reads 0 with bonus time left, the label switches to
				// the bonus seconds and the bonus display is turned on.
				if (this.combatTimeInt == 0 && this.bonusTimeInt > 0)
				{
					this.combatTimeLabel.text = this.bonusTimeInt.ToString();
					
					TimeBonusSetting(true, true);
				}

				// The warning sound plays on each second change below 8 seconds.
				if (combatTimeInt < 8)
				{
					if (ingamePanel.stageParam.configSFX)
					{
						timeWarnSound.Play();
					}

					if (combatTimeInt <= 7)
					{
						this.timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5);
					}
				}

				// A friend flight is shown whenever the shown second becomes a multiple of 3 (for
				// example 30, 27, 24), as long as the index is within friendFlights and both
				// friend lists.
				if (combatTimeInt % 3 == 0 && flightIndex < friendFlights.Count && raidStartResult.friendsLevel.Count > flightIndex && raidStartResult.friendsNames.Count > flightIndex)
				{
					friendFlights[flightIndex].SetName(raidStartResult.friendsLevel[flightIndex], raidStartResult.friendsNames[flightIndex]);
					friendFlights[flightIndex].gameObject.SetActive(true);

					flightIndex++;
				}
				
				
			}

			// Runs only once the main timer reads 0. The bonus slider maps whole seconds over a
			// range of 5, so 3 seconds left gives 0.6.
			if (this.combatTimeInt == 0 && Mathf.CeilToInt(this.bonusTime) != this.bonusTimeInt)
			{
				this.bonusTimeInt = Mathf.CeilToInt(this.bonusTime);
				timeBonusSlider.sliderValue = bonusTimeInt / 5.0f;
				
				combatTimeLabel.text = this.bonusTimeInt.ToString();
				
				combatTimeLabel.gameObject.GetComponent<TweenScale>().Reset();
				combatTimeLabel.gameObject.GetComponent<TweenScale>().Play(true);
				
				if (ingamePanel.stageParam.configSFX)
				{
					AudioSource.PlayClipAtPoint(timeBonusSound, transform.position);
				}

				if (combatTimeInt <= 7)
				{
					this.timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5);
				}
			}

			//execute if play time == 0
			if (this.combatTimeInt == 0 && this.bonusTimeInt == 0)
			{
				// Reached when both timers read 0. Combat is ended, skills are reset and input is
				// shut off before any result is shown.
				this.combatStat.EndCombat();
				ResetSkill(false);

				SetButtonsEnable(false);

				padTouchPossible = false;

				this.deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;

				for (int i = 0; i < skillOpt.Count; ++i)
				{
					// If a Revive option is present, it is released and its icon reset, and the
					// method returns before the time-over result flow starts.
					if (skillOpt[i] == "Revive")
					{
						ReleaseSkillOption("Revive");
						
						playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");
						
						return;
					}
				}

				this.timeWarningSprite.GetComponent<WarningScript>().StopWarning();

				// NONE keeps Update's state machine idle while ProcessStageResult runs. The flag
				// set below makes the damage methods ignore late hits.
				this.stageStatus = StageStatus.NONE;

				if (this.configSFX)
				{
					AudioSource.PlayClipAtPoint(Resources.Load("Sound/Raid/se_raidDefeat", typeof(AudioClip)) as AudioClip, this.transform.position);
				}
				
				fadePanel3D.SetActive(true);

				ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("TIME OVER", true);

				wasCallCoroutineStageResult = true;

				StartCoroutine("ProcessStageResult");
			}
			
			// Buff icons, the passive timer and skill cooldowns use unscaled deltaTime, not mul.
			playerBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			playerDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			enemyBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			enemyDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			
			this.ProcessPassiveActiveTimer();

			for (int i = 0; i < skillButtons.Count; ++i)
			{
				skillButtons[i].GetComponent<SkillButtonScript>().DecreaseCoolTime(Time.deltaTime);
			}
		}
		else
		{
			// Outside the combat phase every skill button is disabled each frame.
			for (int i = 0; i < skillButtons.Count; ++i)
			{
				skillButtons[i].GetComponent<SkillButtonScript>().DisableButton();
			}
		}
	}

	protected override void ProcessLoading()
	{
		if (loadEnd)
		{
			// Waits until the fade sprite's alpha falls to 0.1 or below. The alpha drops at two
			// units per second once loadEnd is set.
			if (loadingFadeSprite.alpha <= 0.1f)
			{
				loadingPanel.SetActive(false);

				topPanel.SetActive(true);
				bottomPanel.SetActive(true);

				foreach (MonsterCard card in playerMonster)
				{
					// Each card's parent tweens are reset and re-enabled to play the card entry
					// animation when the HUD appears.
					card.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().Reset();
					card.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().Reset();

					card.gameObject.transform.parent.localScale = new Vector3(1, 1, 1);

					card.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().enabled = true;
					card.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().enabled = true;
				}

				stageStatus = StageStatus.INIT_STAGE;
			}

			loadingFadeSprite.alpha -= Time.deltaTime * 2;
		}
	}

	protected override void ProcessInitStage()
	{
		if (!this.isPause && !HpBarSlidingWait)
		{
			if (playerHpBar.sliderValue != 1)
			{
				// Fills the player bar at one full bar per second. Mathf.Min caps it at exactly 1,
				// so the equality test below becomes true.
				playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1);
			}

			if (playerHpBar.sliderValue == 1.0f)
			{
				ShowPlayerHpLabel();
				stageStatus = StageStatus.INIT_ENEMY;
				fadePanel3D.SetActive(true);
			}
		}
	}

	protected override void ProcessThrowBait()
	{
	}

	protected override void ProcessInitEnemy()
	{
		if (!this.isPause)
		{
			// The target fill is the remaining boss HP over max HP. With monsterHp 1000, damage
			// 400 and healHp 100, the target is 700 / 1000 = 0.7.
			if (enemyHpBar.sliderValue != (float)(raidStartResult.raidRunningStatus.monsterHp - raidStartResult.raidRunningStatus.damage + raidStartResult.raidRunningStatus.healHp) / (float)raidStartResult.raidRunningStatus.monsterHp)
			{
				enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1);
			}

			// The bar overshoots the target by at most one frame's step, so >= is used here rather
			// than equality. Once reached, the status is set to NONE so StageBegin can run without
			// this handler firing again.
			if (enemyHpBar.sliderValue >= (float)(raidStartResult.raidRunningStatus.monsterHp - raidStartResult.raidRunningStatus.damage + raidStartResult.raidRunningStatus.healHp) / (float)raidStartResult.raidRunningStatus.monsterHp)
			{
				ShowEnemyHpLabel();
				this.stageStatus = StageStatus.NONE;

				SetButtonsEnable(false);

				StartCoroutine("StageBegin", 0f);
			}
		}
	}

	protected override void ProcessPhase()
	{
		//check phase time, mor then zero = BEGIN.
		//          equal or less then zero = PHASE_END.
		if (this.phaseTime > 0)
		{
			// Reset every frame. It is nonzero only on a frame where a tic fires with an active
			// FastPad skill.
			float ticBonusValue = 0.0f;

			if (this.ticInterval > 0)
			{
				// Between tics, only the interval counts down.
				this.ticInterval -= Time.deltaTime;
			}
			else
			{
				//TIC.
				if (!timeStop)
				{
					this.combatStat.GetCombat().Tic();
					// The next interval is the pattern's tic interval minus this frame's
					// deltaTime, so the tic frame counts toward it.
					this.ticInterval = this.combatStat.GetCombat().GetTicInterval();
					this.ticInterval -= Time.deltaTime;

					if (combatStat.GetCombat().GetType().Name.ToString() == "CombatPattern")
					{
						for (int i = 0; i < skillOpt.Count; ++i)
						{
							if (skillOpt[i] == "FastPad")
							{
								//fast pad about 5%
								for (int j = 0; j < combatSkills.Count; ++j)
								{
									// Each active icon-29 skill adds buffEffectStat × 5% + 5% of
									// phase time on the tic frame. buffEffectStat 2 adds 0.15
									// seconds.
									if (combatSkills[j].GetIconSpriteName() == "skill_icon_29" && combatSkills[j].IsActive())
									{
										ticBonusValue += (((float)combatSkills[j].combatSkill.buffEffectStat * 5) * 0.01f) + (5 * 0.01f);
									}
								}

								break;
							}
						}
					}
				}
			}

			//phase time dicrease.
			if (!timeStop)
			{
				// timeStop freezes the phase timer as well as tics.
				phaseTime -= Time.deltaTime + ticBonusValue;
			}

			//Amoeba apperance rate.
			if (this.amoebaPopCount < this.combatStat.GetCombat().GetMaxSpecialPad3PopCount())
			{
				// Rises from 0.2 at phase start toward 1 as phase time runs out. With 6 of 10
				// seconds left it is 1 - 0.6 + 0.2 = 0.6. It is capped at 1 and only updated while
				// fewer than the maximum amoebas have popped.
				amoebaAppearRate = ((1 - (phaseTime / this.combatStat.GetPhaseTime())) + 0.2f) < 1 ? ((1 - (phaseTime / this.combatStat.GetPhaseTime())) + 0.2f) : 1;
			}

			//Moving Pad apperance rate.
			if (this.movingPadPopCount < this.combatStat.GetCombat().GetMaxSpecialPad5PopCount())
			{
				// Same ramp as the amoeba rate, applied to moving pads while under their pop
				// limit.
				this.movingPadAppearRate = ((1 - (phaseTime / this.combatStat.GetPhaseTime())) + 0.2f) < 1 ? ((1 - (phaseTime / this.combatStat.GetPhaseTime())) + 0.2f) : 1;
			}
		}
		else
		{
			// Once phase time is used up, the phase ends only after ProcessPhaseEndWait sees that
			// no pad is still active.
			this.stageStatus = StageStatus.PHASE_END_WAIT;
		}
	}

	protected override void ProcessPhaseEndWait()
	{
		// Waits for every active pad to finish before changing phase.
		if (!combatStat.GetCombat().IsExistActivatePad())
		{
			phaseInterval = 0;
			combatStat.PhaseChange();
			
			if (beforePhase != combatStat.GetCurrentPhase())
			{
				// A one-second pause is inserted only when the phase actually changed. Otherwise
				// ProcessPhaseChange moves on after a single frame.
				phaseInterval = 1;
				
				phaseChangeSoundEffect.CheckSoundEffect();
				phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());
			}

			if (beforePhase == Phase.OFFENCE && combatStat.GetCurrentPhase() == Phase.DEFENCE)
			{
				// Entering defence from offence turns off any active Berserker in the three skill
				// slots and shows the defence cut scene.
				for (int i = 0; i < 3; ++i)
				{
					if (combatSkills[i].IsActive() && combatSkills[i] is Berserker)
					{
						combatSkills[i].DeActivate();
					}
				}

				defenceCutScenePanel.SetActive(true);

				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(defenceCutSound, this.gameObject.transform.position);
				}
			}

			stageStatus = StageStatus.PHASE_CHANGE;
		}
	}

	protected override void ProcessPhaseChange()
	{
		// phaseInterval is checked with >= 0, so an interval of 0 still takes one frame before the
		// new phase starts. Touches are blocked during the wait.
		if (phaseInterval >= 0)
		{
			phaseInterval -= Time.deltaTime;

			padTouchPossible = false;
		}
		else
		{
			defenceCutScenePanel.SetActive(false);

			switch(combatStat.GetCurrentPhase())
			{
				case Phase.DEFENCE:
					fadePanel3D.SetActive(true);
					break;
				case Phase.OFFENCE:
					fadePanel3D.SetActive(false);
					break;
				default:
					break;
			}

			// Each new phase moves the camera and target to a random point for this boss.
			NewCameraFocus(false);

			phaseTime = combatStat.GetPhaseTime();
			// A zero interval makes ProcessPhase fire a tic on its first frame.
			ticInterval = 0;

			stageStatus = StageStatus.PHASE;
		}
	}

	protected override void ProcessDefeatMonster()
	{
	}

	protected override void ProcessNextEnemy()
	{
		// Logs the message, then returns to PHASE once no pad is active, setting a one-second
		// interval if the phase differs from beforePhase.
		Debug.Log("Dont call me!");

		if (!combatStat.GetCombat().IsExistActivatePad())
		{
			this.phaseInterval = 0;

			if (beforePhase != combatStat.GetCurrentPhase())
			{
				phaseInterval = 1;
			}

			stageStatus = StageStatus.PHASE;
		}
	}

	protected override void ProcessNextEnemyWait()
	{
	}

	protected override void ProcessFinish()
	{
	}

	protected override void ProcessRetryWait()
	{
	}

	protected override void ProcessTutorial()
	{
	}

	protected override void ProcessFail()
	{
	}

	protected override void ProcessFailWait()
	{
		// After failWaitTime runs out, the result panel receives this fight's damage and the
		// earlier raid damage (0 with no history), plus the join reward.
		if (failWaitTime > 0)
		{
			failWaitTime -= Time.deltaTime;
		}
		else
		{
			if (ingamePanel.stageParam.raidInfo.playerRaidHistory == null)
			{
				raidResultPanel.SetDamage(combatResult.GetTotalDamage(), 0);
				enterRewardGacha.SetReward(joinReward);
			}
			else
			{
				raidResultPanel.SetDamage(combatResult.GetTotalDamage(), ingamePanel.stageParam.raidInfo.playerRaidHistory.raidDamage);
				enterRewardGacha.SetReward(joinReward);
			}
			// Gives the reward display three seconds before RaidEnd is allowed to leave the scene.
			joinRewardShowWaitTime = 3;

			// FAIL has no per-frame work, so the state machine idles here.
			stageStatus = StageStatus.FAIL;
		}
	}

	protected override void ProcessResumeCountDown()
	{
		if (resumeWaitTime > 0)
		{
			// Resume shows "3". The label then steps to "2", "1" and "GO!" as the remaining time
			// drops below 2.1, 1.4 and 0.7 seconds. Each step decrements resumeWaitCount, so each
			// label shows once.
			switch (resumeWaitCount)
			{
				case 3:
					if (resumeWaitTime < 2.1f)
					{
						resumeWaitCount--;

						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "2";

						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);

						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
						}
					}
					break;
				case 2:
					if (resumeWaitTime < 1.4f)
					{
						resumeWaitCount--;

						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "1";

						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);

						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
						}
					}
					break;
				case 1:
					if (resumeWaitTime < 0.7f)
					{
						resumeWaitCount--;

						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "GO!";

						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);

						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
						}
					}
					break;
				default:
					break;
			}

			resumeWaitTime -= Time.deltaTime;
		}
		else
		{
			resumeWaitCountDown.SetActive(false);

			isPause = false;
			padTouchPossible = true;

			// Pad status was set to none in SetPause only when the saved status was not
			// SHOW_SKILL_EFFECT. It is restored under the same condition.
			if (beforeStatus != StageStatus.SHOW_SKILL_EFFECT)
			{
				combatStat.GetCombat().ChangePadStatusToBefore();
			}

			// Returns to the status saved by SetPause.
			stageStatus = beforeStatus;
			SetButtonsEnable(true);

			foreach (GameObject g in skillButtons)
			{
				g.GetComponent<SkillButtonScript>().pause = false;
			}

			monsterMoveManager.pause = false;

			bool isStop = false;

			for (int i = 0; i < skillOpt.Count; ++i)
			{
				if (skillOpt[i] == "TimeStop")
				{
					isStop = true;
					break;
				}
			}

			// With a TimeStop option active, monster missiles stay paused. Break animators, player
			// missiles and pads resume regardless.
			if (!isStop)
			{
				foreach (GameObject g in monsterMoveManager.monsterMissileList)
				{
					g.GetComponent<MonsterMissile>().Resume();
					g.GetComponent<ParticleSystem>().Play();
				}
			}
			foreach (GameObject g in monsterMoveManager.missileBreakAnimators)
			{
				if (g.activeSelf)
				{
					g.GetComponent<MissileBreakAnimator>().Resume();
				}
			}

			foreach (GameObject g in monsterMoveManager.playerMissileList)
			{
				if (g.activeSelf)
				{
					g.GetComponent<PlayerMissile>().Resume();
					g.GetComponent<ParticleSystem>().Play();
				}
			}

			foreach (Pad p in padsList)
			{
				p.Resume();
			}


			if (configSFX)
			{
				for (int i = 0; i < combatSkills.Count; ++i)
				{
					// Only looping skill sounds of active skills are restarted, matching the ones
					// SetPause stopped.
					if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null && combatSkills[i].skillSoundSource.loop == true)
					{
						combatSkills[i].skillSoundSource.Play();
					}
				}
			}
		}
	}

	private IEnumerator StageBegin(float delayTime)
	{
		phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());

		padTouchPossible = false;

		// startTime is used below as the length of the start message in seconds.
		startTime = 1;

		deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;

		yield return new WaitForSeconds(delayTime);

		// Each wait in this coroutine is followed by a loop that holds it while the game is
		// paused, so the intro never advances during a pause.
		while (this.isPause)
		{
			yield return null;
		}
		SetButtonsEnable(false);

		// Loads the full combat time and resets the second display and warning. Bonus display is
		// turned off for the new stage.
		this.combatTime = this.combatStat.GetCombatTime();
		this.combatTimeInt = Mathf.CeilToInt(this.combatTime);
		this.combatTimeLabel.text = this.combatTimeInt.ToString();
		this.timeWarningSprite.GetComponent<WarningScript>().StopWarning();

		TimeBonusSetting(false, false);

		this.startMessage.SetActive(true);

		if (configSFX)
		{
			this.monsterAppearSound.Play();
		}
		

		if (this.combatStat.GetCurrentPhase() == Phase.DEFENCE)
		{
			fadePanel3D.SetActive(true);
		}
		else
		{
			fadePanel3D.SetActive(false);
		}

		if (this.configSFX)
		{
			AudioSource.PlayClipAtPoint(this.startFightSound, this.gameObject.transform.position);
		}

		yield return new WaitForSeconds(this.startTime);

		while (this.isPause)
		{
			yield return null;
		}

		this.startMessage.SetActive(false);

		fadePanelForSkill.SetActive(false);

		// Phase time is loaded before any defence cut scene, but ProcessPhase only starts using it
		// once the status becomes PHASE below.
		this.phaseTime = this.combatStat.GetPhaseTime();

		if (this.combatStat.GetCurrentPhase() == Phase.DEFENCE)
		{
			this.defenceCutScenePanel.SetActive(true);

			if (this.configSFX)
			{
				AudioSource.PlayClipAtPoint(this.defenceCutSound, this.gameObject.transform.position);
			}

			yield return new WaitForSeconds(1.0f);

			while (this.isPause)
			{
				yield return null;
			}

			this.defenceCutScenePanel.SetActive(false);
		}

		ticInterval = 0;

		padTouchPossible = true;
		stageStatus = StageStatus.PHASE;

		// The deck button returns only if a deck change is still available.
		if (deckChangeCount > 0)
		{
			this.deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = true;
		}

		// Clearing this flag lets the damage methods act again, including after a revive in
		// PlayerDead set it.
		wasCallCoroutineStageResult = false;
		SetButtonsEnable(true);
	}

	protected override IEnumerator ProcessStageResult()
	{
		SetButtonsEnable(false);
		this.padTouchPossible = false;

		// The result is posted in both branches. Only a loss switches the BGM to the non-looping
		// defeat track, and only when SFX is on.
		if (!winning)
		{
			yield return StartCoroutine("CallRaidCombatResultApi");

			this.gameObject.GetComponent<AudioSource>().Stop();
			if (configSFX)
			{
				this.gameObject.GetComponent<AudioSource>().clip = Resources.Load("Sound/CombatBGM/bgm_defeat") as AudioClip;
				this.gameObject.GetComponent<AudioSource>().loop = false;
				this.gameObject.GetComponent<AudioSource>().Play();
			}
		}
		else
		{
			yield return StartCoroutine("CallRaidCombatResultApi");

			this.gameObject.GetComponent<AudioSource>().Stop();
		}

		// The fail wait uses the base class's FAIL_WAIT_TIME before ProcessFailWait shows the
		// result panel.
		failWaitTime = FAIL_WAIT_TIME;
		this.stageStatus = StageStatus.FAIL_WAIT;
	}

	public override void SetItemOption(string opt)
	{
	}

	public override void ReleaseItemOption(string opt)
	{
	}

	public override void SetMaxComboToResult()
	{
		this.combatResult.SetMaxComboCount(comboCount);
	}

	public override void DamageToPlayer(bool isCritical, float damagePercent)
	{
		// Ignored once a stage result has begun, so hits landing after death, boss kill or time
		// over change nothing.
		if (!wasCallCoroutineStageResult)
		{
			this.playerHpBarHighLight.Warning();

			int damageAmount;
			// Base damage is the enemy attack power ±10%, rounded, then scaled by damagePercent.
			// Attack 100 with damagePercent 0.5 gives 45 to 55.
			damageAmount = Mathf.RoundToInt(UnityEngine.Random.Range(this.enemyCombatStat.GetAttackPower() * 0.9f,
			                                                                     this.enemyCombatStat.GetAttackPower() * 1.1f));

			damageAmount = Mathf.RoundToInt(damageAmount * damagePercent);

			for (int i = 0; i < this.skillOpt.Count; ++i)
			{
				if (this.skillOpt[i] == "Invincibility")
				{
					for (int j = 0; j < 3; ++j)
					{
						// As in CommonUpdate, icon 15 needs IsActive, while icon 46 matches on its
						// name alone because && binds first. A match sets damage to 0.
						if (combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_15"
							|| combatSkills[j].GetIconSpriteName() == "skill_icon_46")
						{
							playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());

							damageAmount = 0;

							this.playerHpBarHighLight.WarningInvincibility();
							break;
						}
					}

					break;
				}
			}

			if (isCritical)
			{   
				// A critical adds damage × critical factor. 100 with factor 0.5 deals 150.
				this.playerCombatStat.ModifyHp(this.integrity, Mathf.RoundToInt(damageAmount + (damageAmount * enemyCombatStat.GetCriticalFactor())) * -1);
			}
			else
			{
				this.playerCombatStat.ModifyHp(this.integrity, damageAmount * -1);
			}

			this.ShowPlayerHpLabel();

			// Death is checked through integrity after the HP change. Only an HP of exactly 0
			// triggers PlayerDead.
			if (this.playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				this.PlayerDead();
			}
		}
	}

	public override void DamageToPlayer(int damage)
	{
		if (!wasCallCoroutineStageResult)
		{
			playerHpBarHighLight.Warning();

			// The given damage is applied as is, with no random spread and no critical factor,
			// except for the invincibility check.
			int damageAmount = damage;

			for (int i = 0; i < skillOpt.Count; ++i)
			{
				if (skillOpt[i] == "Invincibility")
				{
					for (int j = 0; j < 3; ++j)
					{
						if (combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_15" || 
							combatSkills[j].GetIconSpriteName() == "skill_icon_46")
						{
							playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
							
							damageAmount = 0;
							
							playerHpBarHighLight.WarningInvincibility();
							break;
						}
					}
					
					break;
				}
			}

			this.playerCombatStat.ModifyHp(this.integrity, damageAmount * -1);
			
			this.ShowPlayerHpLabel();
			
			if (this.playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				this.PlayerDead();
			}
		}
	}

	public override void DamageToEnemy(bool isCritical)
	{
		if (!wasCallCoroutineStageResult)
		{
			enemyHpBarHighLight.Warning();

			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");				
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

			if (configSFX)
			{
				AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);
			}

			// During offence, each matching option lights its buff icon on every hit. Defence hits
			// skip this.
			if ((int)this.combatStat.GetCurrentPhase() == (int)Phase.OFFENCE)
			{
				for (int i = 0; i < skillOpt.Count; ++i)
				{
					if (skillOpt[i] == "skill_icon_19")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_19");
					}

					if (skillOpt[i] == "skill_icon_39")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_39");
					}

					if (skillOpt[i] == "skill_icon_03")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_03");
					}

					if (skillOpt[i] == "skill_icon_36")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_36");
					}
				}
			}

			int damageAmount;
			bool isInvincibility = false;

			for (int i = 0; i < monsterSkillOpt.Count; ++i)
			{
				if (monsterSkillOpt[i] == "Invincibility")
				{
					isInvincibility = true;

					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}

			// Enemy invincibility makes the hit deal 0. Otherwise the damage is the player attack
			// power ±10%, rounded.
			if (!isInvincibility)
			{
				damageAmount = Mathf.RoundToInt(UnityEngine.Random.Range(this.playerCombatStat.GetAttackPower() * 0.9f,
				                                                                    this.playerCombatStat.GetAttackPower() * 1.1f));
			}
			else
			{
				damageAmount = 0;
			}

			if (isCritical)
			{
				int damageAmounts = Mathf.RoundToInt(damageAmount + (damageAmount * playerCombatStat.GetCriticalFactor()));

				// The damage recorded for the result is capped at the boss's current HP. With 50
				// HP left and a 80 hit, 50 is recorded while the full 80 is still applied.
				if (this.enemyCombatStat.GetCurrentHp(integrity) < damageAmounts)
				{
					this.combatResult.AddDamage(enemyCombatStat.GetCurrentHp(integrity));
				}
				else
				{
					this.combatResult.AddDamage(damageAmounts);
				}

				this.enemyCombatStat.ModifyHp(this.integrity, (int)-damageAmounts);

				this.ShowEnemyHpLabel();

				this.CreateMonsterDamageLabel(damageAmounts, isCritical, true);
			}
			else
			{
				if (this.enemyCombatStat.GetCurrentHp(integrity) < damageAmount)
				{
					this.combatResult.AddDamage(enemyCombatStat.GetCurrentHp(integrity));
				}
				else
				{
					this.combatResult.AddDamage(damageAmount);
				}

				this.enemyCombatStat.ModifyHp(this.integrity, (int)-damageAmount);

				this.ShowEnemyHpLabel();

				this.CreateMonsterDamageLabel(damageAmount, isCritical, true);
			}

			// Flashes the active boss model. monsterNum is 1-based, hence the - 1.
			this.monsterColorTween[raidStartResult.raidEnemy.monsterNum - 1].Reset();
			this.monsterColorTween[raidStartResult.raidEnemy.monsterNum - 1].Play(true);

			this.totalDamageLabel.text = combatResult.GetTotalDamage().ToString();
			
			// Checked after every hit and ends the fight once boss HP reaches 0 or below.
			this.MonsterDead();
		}
	}

	public override void DamageToEnemy(int damage)
	{
		if (!wasCallCoroutineStageResult)
		{
			enemyHpBarHighLight.Warning();

			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");				
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

			if (configSFX)
			{
				AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);
			}

			bool isInvincibility = false;
			
			for (int i = 0; i < monsterSkillOpt.Count; ++i)
			{
				if (monsterSkillOpt[i] == "Invincibility")
				{
					isInvincibility = true;
					
					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}


			// An invincible hit shows a 0 label and records 0. Otherwise the recorded damage is
			// capped at current HP, as in the other overload.
			if (!isInvincibility)
			{
				if (this.enemyCombatStat.GetCurrentHp(integrity) < damage)
				{
					this.combatResult.AddDamage(enemyCombatStat.GetCurrentHp(integrity));
				}
				else
				{
					this.combatResult.AddDamage(damage);
				}

				this.enemyCombatStat.ModifyHp(this.integrity, (int)-damage);

				this.CreateMonsterDamageLabel(damage, false, true);
			}
			else
			{
				this.CreateMonsterDamageLabel(0, false, true);

				this.combatResult.AddDamage(0);
			}

			this.monsterColorTween[raidStartResult.raidEnemy.monsterNum - 1].Reset();
			this.monsterColorTween[raidStartResult.raidEnemy.monsterNum - 1].Play(true);

			this.ShowEnemyHpLabel();

			this.totalDamageLabel.text = combatResult.GetTotalDamage().ToString();

			this.MonsterDead();
		}
	}

	public override void DamageToEnemyNoEffect(int damage)
	{
		if (!wasCallCoroutineStageResult)
		{
			// Same HP and result bookkeeping as DamageToEnemy(int) but without the hit animation,
			// sound, damage label or color flash. An invincible hit records nothing here.
			bool isInvincibility = false;
			
			for (int i = 0; i < monsterSkillOpt.Count; ++i)
			{
				if (monsterSkillOpt[i] == "Invincibility")
				{
					isInvincibility = true;
					
					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}
			
			
			if (!isInvincibility)
			{
				if (this.enemyCombatStat.GetCurrentHp(integrity) < damage)
				{
					this.combatResult.AddDamage(enemyCombatStat.GetCurrentHp(integrity));
				}
				else
				{
					this.combatResult.AddDamage(damage);
				}
				
				this.enemyCombatStat.ModifyHp(this.integrity, (int)-damage);
			}
			
			this.ShowEnemyHpLabel();
			
			this.totalDamageLabel.text = combatResult.GetTotalDamage().ToString();
			
			this.MonsterDead();
		}
	}

	protected override void PlayerDead()
	{
		if (!wasCallCoroutineStageResult)
		{
			this.deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;

			// Set before the revive check. A successful revive restarts StageBegin, which clears
			// it again at its end.
			wasCallCoroutineStageResult = true;

			this.combatStat.EndCombat();


			this.stageStatus = StageStatus.NONE;

			ResetSkill(false);

			SetButtonsEnable(false);

			this.padTouchPossible = false;

			// Revive works only once per fight. It needs a Revive option and the icon-32 skill in
			// one of the three slots.
			if (!this.reviveUsed)
			{
				for (int i = 0; i < skillOpt.Count; ++i)
				{
					if (skillOpt[i] == "Revive")
					{
						for (int j = 0; j < 3; ++j)
						{
							if (combatSkills[j].GetIconSpriteName() == "skill_icon_32")
							{
								this.reviveUsed = true;
								this.ButtonUsedMark("skill_icon_32");
								combatSkills[j].PlayPreEffect();

								ReleaseSkillOption("Revive");

								// HP is restored to max HP × buffEffectStat, so 5000 max with 0.5
								// gives 2500. The bar is set to full, the pads are re-initialised
								// and the phase changes before a one-second-delayed StageBegin.
								GetPlayerCombatStat().SetCurrentHp(this.integrity, (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat));
								playerHpBar.sliderValue = 1.0f;

								ShowPlayerHpLabel();

								playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat));

								foreach (Pad p in padsList)
								{
									p.Init();
								}

								this.combatStat.PhaseChange();

								StartCoroutine("StageBegin", 1f);

								this.playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");

								return;
							}
						}
					}
				}
			}

			if (this.configSFX)
			{
				AudioSource.PlayClipAtPoint(Resources.Load("Sound/Raid/se_raidDefeat", typeof(AudioClip)) as AudioClip, this.transform.position);
			}

			fadePanel3D.SetActive(true);

			ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("GAME OVER", true);

			// Without a revive, the defeat sound and banner play and the result flow starts.
			StartCoroutine("ProcessStageResult");
		}
	}

	protected override void MonsterDead()
	{
		// The fight ends only once boss HP is zero or below. winning is set so ProcessStageResult
		// skips the defeat music.
		if (enemyCombatStat.GetCurrentHp(integrity) <= 0)
		{
			this.combatStat.EndCombat();

			ResetSkill(false);

			wasCallCoroutineStageResult = true;
			this.padTouchPossible = false;
			winning = true;
			this.deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;

			wasCallCoroutineStageResult = true;
			// Clearing beforeStatus as well means a later resume cannot restore a combat status.
			this.beforeStatus = StageStatus.NONE;
			this.stageStatus = StageStatus.NONE;
			
			fadePanel3D.SetActive(true);
			
			ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("BOSS KILL!!", false);

			if (this.configSFX)
			{
				AudioSource.PlayClipAtPoint(Resources.Load("Sound/CombatSE/se_victory_celebration") as AudioClip, this.gameObject.transform.position);
			}

			StartCoroutine("ProcessStageResult");
		}
	}

	public override void TutorialDamageToPlayer(int val)
	{
	}

	public override void TutorialDamageToEnemy(int val)
	{
	}

	public override void Pause()
	{
		// Pausing is refused while already paused, during a skill effect, or in the fail states.
		if (!this.isPause && this.stageStatus != StageStatus.SHOW_SKILL_EFFECT && this.stageStatus != StageStatus.FAIL && this.stageStatus != StageStatus.FAIL_WAIT)
		{
			//set pause game status.
			this.SetPause();
			
			//show pause panel.
			this.fadePanel.SetActive(true);
			this.pausePanel.SetActive(true);
		}
	}

	private void SetPause()
	{
		this.isPause = true;
		this.pauseButton.SetActive(false);
		SetButtonsEnable(false);
		
		padTouchPossible = false;
		
		this.resumeWaitCountDown.SetActive(false);
		
		// The saved status is not overwritten when pausing again during the resume countdown, so
		// resuming returns to the status from before the first pause.
		if (this.stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN)
		{
			if (this.stageStatus == StageStatus.SHOW_SKILL_EFFECT)
			{
				// During a skill effect, the status saved before it is kept in secondBeforeStatus,
				// and pad status is left alone.
				this.secondBeforeStatus = this.beforeStatus;
			}
			else
			{
				this.combatStat.GetCombat().ChangePadStatusToNone();
			}

			this.beforeStatus = this.stageStatus;
		}
		
		this.stageStatus = StageStatus.PAUSE;

		foreach (GameObject g in skillButtons)
		{
			g.GetComponent<SkillButtonScript>().pause = true;
		}

		monsterMoveManager.pause = true;

		foreach (GameObject g in monsterMoveManager.monsterMissileList)
		{
			g.GetComponent<MonsterMissile>().Pause();
			g.GetComponent<ParticleSystem>().Pause();
		}
		foreach (GameObject g in monsterMoveManager.missileBreakAnimators)
		{
			if (g.activeSelf)
			{
				g.GetComponent<MissileBreakAnimator>().Pause();
			}
		}

		foreach (GameObject g in monsterMoveManager.playerMissileList)
		{
			if (g.activeSelf)
			{
				g.GetComponent<PlayerMissile>().Pause();
				g.GetComponent<ParticleSystem>().Pause();
			}
		}
		
		foreach (Pad p in padsList)
		{
			p.Pause();
		}
		
		if (configSFX)
		{
			for (int i = 0; i < combatSkills.Count; ++i)
			{
				if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null && combatSkills[i].skillSoundSource.loop == true)
				{
					combatSkills[i].skillSoundSource.Stop();
				}
			}
		}
	}

	public override void Resume()
	{
		// Starts the 3-2-1 countdown run by ProcessResumeCountDown. The game stays paused (isPause
		// true) until the countdown ends.
		resumeWaitCount = 3;
		resumeWaitTime = RESUME_WAIT_TIME;
		resumeWaitCountDown.SetActive(true);
		if (configSFX)
		{
			AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
		}
		resumeWaitCountDown.GetComponentInChildren<UILabel>().text = resumeWaitCount.ToString();

		pauseButton.SetActive(true);

		fadePanel.SetActive(false);
		pausePanel.SetActive(false);
		
		stageStatus = StageStatus.RESUME_WAIT_COUNTDOWN;
	}

	public override void PauseExit()
	{
		// Leaves the fight scene without posting a result.
		this.ingamePanel.SceneManager.GoBack();
	}

	public void ChangeDeckButtonClick()
	{
		//only work combat state.
		if (!this.isPause && this.stageStatus != StageStatus.SHOW_SKILL_EFFECT)
		{
			//pause game.
			this.SetPause();
			
			//show panel.
			this.fadePanel.SetActive(true);
			// The game is paused first. ChangeDeck later calls Resume to start the countdown.
			this.changeDeckPanel.SetActive(true);
			this.changeDeckPanel.GetComponent<Ingame_DeckChangePanel>().SetDeck(this.player.usableCombatDeckCount, currentDeckType);
		}
	}

	public override void ChangeDeck(DeckType type)
	{
		// Uses up one deck change and updates the button's counter.
		deckChangeCount--;
		this.deckSelectButton.DecreaseDeckChangeCount(deckChangeCount);
		
		Dictionary<long , float> temp = new Dictionary<long, float>();
		
		for (int i = 0; i < this.playerMonster.Count; ++i)
		{
			if (this.playerMonster[i].Monster != null)
			{
				// Cooldowns are saved by playerMonsterNum, so a monster that is also in the new
				// deck keeps its remaining cooldown whatever its new slot.
				temp.Add(this.playerMonster[i].Monster.playerMonsterNum, this.skillButtons[i].GetComponent<SkillButtonScript>().GetCurrentCoolTime());
			}
			
			
			this.playerMonster[i].Monster = null;
		}
		
		ResetSkill(true);
		ResetPauseSkillicon();
		
		//remove mocing missile.
		this.MissileManager.GetComponent<MissileManager>().RemoveMissiles();
		
		//button time reset.
		for (int i = 0; i < 3; ++i)
		{
			// Only the first three buttons are reset here. Saved cooldowns are restored further
			// down.
			this.skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
		}
		
		playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(type);
		playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, (float)ingamePanel.stageParam.raidInfo.friendBonus.addHp, (float)ingamePanel.stageParam.raidInfo.friendBonus.addAttackPower);
		// HP carries over as a fraction of the bar. A bar at 0.4 with a new max of 6000 gives 2400
		// HP.
		playerCombatStat.SetCurrentHp(integrity, (int)(playerHpBar.sliderValue * playerCombatStat.GetMaxHp()));
		
		//PLAYER UI.
		for (int i = 0; i < playerMonster.Count; ++i)
		{
			// As in Start, slot numbers are 1-based. The parent tweens replay the card entry
			// animation for each filled slot.
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(type) == (i + 1));
			if (monster != null)
			{
				playerMonster[i].Monster = monster;
				playerMonster[i].gameObject.SetActive(true);
				
				playerMonster[i].transform.parent.gameObject.GetComponent<TweenPosition>().Reset();
				playerMonster[i].transform.parent.gameObject.GetComponent<TweenScale>().Reset();
				
				playerMonster[i].transform.parent.gameObject.GetComponent<TweenPosition>().Play(true);
				playerMonster[i].transform.parent.gameObject.GetComponent<TweenScale>().Play(true);
			}
		}

		//combat skill init.
		for (int i = 0; i < playerMonster.Count; ++i)
		{
			// Rebuilds the skill slots for the new deck with the same NoneSkill fallback as Start.
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(type) == (i + 1));
			if (monster != null)
			{
				if (monster.combatSkill != null)
				{
					AddSkillByNum(monster.combatSkill, monster.GetSlotNumber(type) - 1);
				}
				else
				{
					combatSkills[i] = new NoneSkill();
					combatSkills[i].Init(this, new CombatSkill(), i);
				}
			}
			else
			{
				combatSkills[i] = new NoneSkill();
				combatSkills[i].Init(this, new CombatSkill(), i);
			}
		}
		
		//set skill button init.
		for (int i = 0; i < skillButtons.Count; ++i)
		{
			skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
		}
		
		// set skill button to dic.
		for (int i = 0; i < playerMonster.Count; ++i)
		{
			// Restarts each saved cooldown on the button of the slot now holding that monster.
			if (playerMonster[i].Monster != null && temp.ContainsKey(playerMonster[i].Monster.playerMonsterNum))
			{
				skillButtons[i].GetComponent<SkillButtonScript>().StartCool(temp[playerMonster[i].Monster.playerMonsterNum]);
			}
		}
		
		ShowPlayerHpLabel();
		
		// Ends the deck-change pause through the normal resume countdown.
		this.Resume();
	}

	public void CheatAddSkillPoint()
	{
		// Adds 100 skill points through AddSkillCount.
		AddSkillCount(100);
	}

	void OnApplicationPause(bool pause)
	{
		// Unity calls this with pause false when the app returns to the foreground. The fight is
		// then paused unless loading, deck change or the pause panel is already showing.
		if (!this.loadingPanel.activeSelf && 
		    !this.changeDeckPanel.activeSelf && 
		    !pause && 
		    !pausePanel.activeSelf)
		{
			this.Pause();
		}
	}

	public void DefenceCutSceneEnd()
	{
		defenceCutScenePanel.SetActive(false);
	}

	private void NewCameraFocus(bool isFirst)
	{
		if (!isFirst)
		{
			// A random entry of the boss's waypoint list gives one index used for both the camera
			// goal and the monster target. The camera springs there with a random strength between
			// 1 and 3.
			int index = wayPoints[raidStartResult.raidEnemy.monsterNum - 1][UnityEngine.Random.Range(0, wayPoints[raidStartResult.raidEnemy.monsterNum - 1].Count)];

			SpringPosition.Begin(camera3D.gameObject, cameraWayPoints[index].position, UnityEngine.Random.Range(1.0f, 3.0f));
			// The shake origin is moved too, so later shakes center on the new point.
			camera3D.GetComponent<CameraShake>().SetOriginPosition(cameraWayPoints[index].position);
			
			monsterMoveManager.gameObject.transform.position = targetPoints[index].position;
		}
		else
		{
			int index = 0;

			// The first focus is fixed per boss: boss 1 picks from its list, bosses 2, 3 and 4 use
			// points 2, 1 and 0. Any other monsterNum falls back to point 0.
			switch (raidStartResult.raidEnemy.monsterNum - 1)
			{
				case 0:
					index = wayPoints[raidStartResult.raidEnemy.monsterNum - 1][UnityEngine.Random.Range(0, wayPoints[raidStartResult.raidEnemy.monsterNum - 1].Count)];
					break;
				case 1:
					index = 2;
					break;
				case 2:
					index = 1;
					break;
				case 3:
					index = 0;
					break;
			}

			SpringPosition.Begin(camera3D.gameObject, cameraWayPoints[index].position, UnityEngine.Random.Range(1.0f, 3.0f));
			camera3D.GetComponent<CameraShake>().SetOriginPosition(cameraWayPoints[index].position);

			monsterMoveManager.gameObject.transform.position = targetPoints[index].position;
		}

	}

	void RaidEnd()
	{
		// While the join reward is still on display, popup callbacks that call this do not leave
		// the scene.
		if (joinRewardShowWaitTime > 0)
		{
			return;
		}

		ingamePanel.SceneManager.GoBack();
	}
}
