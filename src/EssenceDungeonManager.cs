/*
 * Runs one essence dungeon session on top of CombatPlayManager. Start fetches a group of ten
 * enemies from the server and builds the player stats, enemy stats and skill slots. Update then
 * drives a per-frame state machine keyed on stageStatus, which runs from loading through combat
 * phases and defeat transitions to the result screen. Damage calls change HP and, through
 * MonsterDead and LevelCheck, advance playLevel as cumulative enemy HP thresholds are passed; at
 * the end of each group NextEnemyCall requests the next one. ProcessStageResult reports the run
 * with a SHA-1 checksum. Pause, the resume countdown and deck changes share state through
 * SetPause, Resume and beforeStatus.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Ingame;
using System.Security.Cryptography;


/**
 * 마석던전 전용 매니저
 */ 
public class EssenceDungeonManager : CombatPlayManager
{
    /// <summary>
    /// Shown only while showDebugLog is set; CommonUpdate toggles it every frame and
    /// ShowMonsterStatLog fills its text.
    /// </summary>
    public UILabel testDebugStatLabel;
    public bool showDebugLog;
    /// <summary>
    /// Two background sprite sets: bgSprite gets the theme's "_2" atlas and bgSpriteOdd its "_1"
    /// atlas, both in Start and on each theme change in ProcessDefeatMonster.
    /// </summary>
    public List<UISprite> bgSprite;
    public List<UISprite> bgSpriteOdd;
    /// <summary>
    /// Scrolled downward every unpaused frame by CommonUpdate and jumped back up to loop.
    /// </summary>
    public GameObject BgObject;
    public GameObject defenceCutScenePanel;
    public GameObject resumeButton;
    public GameObject failPanel;
    public UIImageButton backToReadyButton;

	/// <summary>
	/// Prepended to playNum, level and score before hashing in CallEssenceDungeonCombatResultApi,
	/// so any change to it changes every checksum sent with a combat result.
	/// </summary>
	public static readonly string CHECKSUM_PREFIX = "CHECKSUM_PREFIX_PLACEHOLDER";
	
	/// <summary>
	/// Filled by the CallEssenceDungeonPlayApi callback. Its enemies list holds the current group
	/// of ten and is indexed by playLevel % 10, and its playNum is echoed back in the combat
	/// result.
	/// </summary>
	private Zenrilin.Model.EssenceDungeonStartResult essenceDungeonStartResult;
    /// <summary>
    /// Rebuilt from scratch on each call to CallEssenceDungeonCombatResultApi.
    /// </summary>
    private Zenrilin.Model.EssenceDungeonCombatResult essenceDungeonCombatResult;

    public ED_ResultPanel resultPanel;
    /// <summary>
    /// Instantiated under center each time essence is gained, at a level-up or the final clear, but
    /// only in ESSENCE mode.
    /// </summary>
    public 	GameObject	essenceEffect;
    public  CommonLabelCountEffect bowlLabelCountEffect;
    public 	GameObject	essenceBowl;

    public  ED_LevelChangeLabel levelChangeLabel;
	/// <summary>
	/// Countdowns for ProcessDefeatMonster, reset from the constants in MonsterDead. The first
	/// gives NEXT_ENEMY_WAITTIME seconds of background speed-up, and the second gives
	/// BG_CHANGE_TIME seconds of fade and theme swap.
	/// </summary>
	private float nextEnemyWaitTime	= 0;
    const float NEXT_ENEMY_WAITTIME = 1;
	private float bgChangeTime = 0;
	const float BG_CHANGE_TIME = 2.5f;
    /// <summary>
    /// Keeps the theme banner from showing more than once per group transition; MonsterDead clears
    /// it before each transition.
    /// </summary>
    private bool defeatMonsterBannerPoped = false;
	

    /// <summary>
    /// Random spawn positions and rotations for monsterLauncher in MonsterLaunch. The list must be
    /// non-empty, since Random.Range(0, 0) returns 0 and indexing an empty list throws.
    /// </summary>
    public List<Transform> launchPoint;
    public GameObject commonEssence;

    /// <summary>
    /// Captured once LoadBundle has spawned monster2D, and restored in ProcessDefeatMonster before
    /// the next monster appears.
    /// </summary>
    private Quaternion monsterOriginRotation;

    /// <summary>
    /// Runs before the Start coroutine, so the loading panel covers the scene while Start loads
    /// resources and waits for the server.
    /// </summary>
    private void Awake()
    {
        loadingPanel.SetActive(true);
        topPanel.SetActive(false);
        bottomPanel.SetActive(false);
    }

    /// <summary>
    /// Instantiates the wind effects and the dungeon monster sprite from Resources. The two wind
    /// objects mirror each other by negating the X scale and X position. monster2D starts at one
    /// tenth scale, with its TweenScale and tail particle disabled.
    /// </summary>
    protected override void LoadBundle()
    {
        monsterAPIncrease = Resources.Load<GameObject>("Ingame/Skill/AttackPowerIncrease");
        nextMonsterPrefab = Resources.Load<GameObject>("Ingame/Monster/NextMonster");
        babyMonsterPrefab = Resources.Load<GameObject>("Ingame/Monster/BabyMonster");

        windLeft = NGUITools.AddChild(center, Resources.Load<GameObject>("Ingame/WindLeft"));
        windLeft.transform.localScale = new Vector3(100, 100, 1);
        windLeft.transform.localPosition = new Vector3(-540, 0, 331);

        windRight = NGUITools.AddChild(center, Resources.Load<GameObject>("Ingame/WindRight"));
        windRight.transform.localScale = new Vector3(-100, 100, 1);
        windRight.transform.localPosition = new Vector3(540, 0, 331);

        monster2D = NGUITools.AddChild(monsterMoveManager.gameObject, Resources.Load<GameObject>("Ingame/Monster/ED_Monster"));

        monster2D.GetComponent<TweenScale>().enabled = false;

        monsterTailParticle = monster2D.GetComponentInChildren<ParticleSystem>();
        monsterTailParticle.gameObject.SetActive(false);

        monster2D.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        // The rotation is saved after scaling so ProcessDefeatMonster can undo any rotation
        // applied while the monster was defeated.
        monsterOriginRotation = monster2D.transform.localRotation;

    }

    /// <summary>
    /// Setup coroutine whose order matters. stageParam must exist before the play API call, the API
    /// result must arrive before enemies are indexed, and the inventory must be loaded before decks
    /// are read. stageStatus stays LOADING throughout, and only loadEnd = true at the end lets
    /// ProcessLoading move on.
    /// </summary>
    private IEnumerator Start()
    {
        stageStatus = StageStatus.LOADING;
        LoadBundle();
        LoadSound();
        padEffectManager.Init(this);
        // Shared CombatIntegrity passed to every stat object and to every HP read or write in this
        // class; the same instance must be used for all of them.
        integrity = new CombatIntegrity();
        integrity.Init();

        // The first group starts on the fixed theme 1 names; later themes are built from playLevel
        // / 10 + 1 in ProcessDefeatMonster.
        string bgSpriteName = "IngameBgTheme1_2";
        string bgSpriteNameOdd = "IngameBgTheme1_1";
       
        UIAtlas bgSpriteAtlas = Resources.Load<GameObject>("IngameBackground/" + bgSpriteName).GetComponent<UIAtlas>();
        UIAtlas bgSpriteAtlasOdd = Resources.Load<GameObject>("IngameBackground/" + bgSpriteNameOdd).GetComponent<UIAtlas>();

        foreach (UISprite sprite in bgSprite)
        {
            sprite.atlas = bgSpriteAtlas;
            sprite.spriteName = bgSpriteName;
        }
        foreach (UISprite sprite in bgSpriteOdd)
        {
            sprite.atlas = bgSpriteAtlasOdd;
            sprite.spriteName = bgSpriteNameOdd;
        }



        originComboLabelColor = comboLabel.color;
        deckSelectButton.Reset();

        padDisplayPanel.SetActive(true);
        // Waits one frame at a time until the ingame panel supplies stageParam, which the API call
        // and deck lookups below need.
        while(ingamePanel.stageParam == null)
        {
            yield return null;
        }
        // Level 1 is requested here, and later groups are requested from NextEnemyCall with
        // playLevel + 1. The yield holds Start until the Send coroutine finishes.
        yield return StartCoroutine("CallEssenceDungeonPlayApi", 1);

        // Three placeholder slots, one per skill button. The loop below gives a NoneSkill to each
        // slot whose monster is missing or has no combat skill, and the others go through
        // AddSkillByNum.
        combatSkills = new List<ISkill>();
        combatSkills.Add(null);
        combatSkills.Add(null);
        combatSkills.Add(null);
        combatResult = new CombatResult();
        combatResult.Init(integrity, essenceDungeonStartResult.enemies[0]);
        player = SessionUtil.FindPlayer();
		oldPlayer = player;
        if(ingamePanel.SceneManager.Inventory == null)
            yield return StartCoroutine(ingamePanel.SceneManager.LoadInventory());
        playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);

        currentDeckType = ingamePanel.stageParam.deckType;
  
		playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, 0, 0);

        // Slot numbers are 1-based, so the monster whose slot for this deck type is i + 1 goes to
        // card i. Cards with no matching monster keep their current active state.
        for(int i =0; i < playerMonster.Count; i ++)
        {
            Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == (i + 1));
            if(monster != null)
            {
                playerMonster[i].Monster = monster;
                playerMonster[i].gameObject.SetActive(true);
            }  
        }
        
        // The enemy stat receives the whole enemies list, while combatStat is built for one enemy.
        // playLevel is used directly as the index here, whereas later code uses playLevel % 10.
        enemyCombatStat = new EnemyCombatStat(integrity, essenceDungeonStartResult.enemies, PlayType.ESSENCE_DUNGEON);
        combatStat = new CombatStat(essenceDungeonStartResult.enemies[playLevel], this);
  
        combatStat.GetCombat().SetPadIndex();

        // The skill slot index comes from the monster's slot number minus one, which equals i for
        // the monster found in this pass.
        for(int i =0; i < playerMonster.Count; i ++)
        {
            Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == (i + 1));
            if(monster != null)
            {
                if(monster.combatSkill != null)
                {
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

        for(int i =0; i < skillButtons.Count; i ++)
        {
            skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
        }
        
        // Theme 1 music loops at half volume, only when BGM is enabled in the config.
        if (configBGM)
        {
            gameObject.GetComponent<AudioSource>().clip    = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_theme_1");
            gameObject.GetComponent<AudioSource>().loop    = true;
            gameObject.GetComponent<AudioSource>().audio.volume            = 0.5f;
            gameObject.GetComponent<AudioSource>().Play();
        }

        defenceCutSound = (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");

        SetButtonsEnable(false);



        // Both HP bars start empty; ProcessInitStage and ProcessInitEnemy then fill each one to 1
        // over one second before combat begins.
        playerHpBar.sliderValue = 0;
        enemyHpBar.sliderValue = 0;
        playerHpLabel.text = "0,000";
        enemyHpLabel.text = "0,000";

        // Practice runs hide the essence bowl and switch the pause and fail texts to the practice
        // key. The same dungeonType check sets the practice flag in both API calls.
        if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE_PRACTICE)
        {
            essenceBowl.SetActive(false);
            pauseMidLabelObj.GetComponent<UILocalize>().key = "ED_PRACTICE_PAUSE";
            failMidLabelObj.GetComponent<UILocalize>().key = "ED_PRACTICE_PAUSE";
        }

        


        stageStatus = StageStatus.LOADING;
        
        InitPadRadius();
        // Releases ProcessLoading, which has been checking this flag each frame.
        loadEnd = true;
    }

    /// <summary>
    /// Dispatches one handler per frame by stageStatus. PAUSE does nothing, and neither does NONE,
    /// which has no case and is the status used while a coroutine such as StageBegin or
    /// ProcessStageResult owns the flow. CommonUpdate and TouchCheck run every frame whatever the
    /// status.
    /// </summary>
    private void Update()
    {
        switch (stageStatus)
        {
            case StageStatus.LOADING                :   ProcessLoading(); break;
            case StageStatus.INIT_STAGE             :   ProcessInitStage(); break;
            case StageStatus.THROW_BAIT             :   ProcessThrowBait(); break;
            case StageStatus.INIT_ENEMY             :   ProcessInitEnemy(); break;
            case StageStatus.PHASE                  :   ProcessPhase(); break;
            case StageStatus.PHASE_END_WAIT         :   ProcessPhaseEndWait(); break;
            case StageStatus.PHASE_CHANGE           :   ProcessPhaseChange(); break;
            case StageStatus.SHOW_SKILL_EFFECT      :   ProcessShowSkillEffect(); break;
            case StageStatus.DEFEAT_MONSTER         :   ProcessDefeatMonster(); break;
            case StageStatus.NEXT_ENEMY             :   ProcessNextEnemy(); break;
            case StageStatus.NEXT_ENEMY_WAIT        :   ProcessNextEnemyWait(); break;
            case StageStatus.FINISH                 :   ProcessFinish(); break;
            case StageStatus.PAUSE                  : break;
            case StageStatus.RETRY_WAIT             :   ProcessRetryWait(); break;
            case StageStatus.TUTORIAL               :   ProcessTutorial(); break;
            case StageStatus.FAIL                   :   ProcessFail(); break;
            case StageStatus.FAIL_WAIT              :   ProcessFailWait(); break;
            case StageStatus.RESUME_WAIT_COUNTDOWN  :   ProcessResumeCountDown(); break;
        }

        CommonUpdate();
        TouchCheck();
    }


    /// <summary>
    /// Sets loadEnd after a fixed two-second delay.
    /// </summary>
    IEnumerator TestLoadEndTrue()
	{
		yield return new WaitForSeconds(2);
		loadEnd = true;
	}

    /// <summary>
    /// Returns the Send coroutine directly, so the caller must start it and yield on it. The
    /// callback overwrites essenceDungeonStartResult with the new group, and the level is narrowed
    /// to short.
    /// </summary>
    IEnumerator CallEssenceDungeonPlayApi(int level)
    {
        bool practice = ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE_PRACTICE;
        return ApiRequestFactory.EssenceDungeonPlay((short)level, practice).Send<EssenceDungeonStartResult>(r =>
        {
            essenceDungeonStartResult = r;
        });
    }

    /// <summary>
    /// Assembles the run statistics and sends them; ProcessStageResult starts it. Level is sent
    /// 1-based as playLevel + 1, and playTime is truncated to milliseconds: a combatTime of
    /// 12.34567 becomes (int)12345.67 = 12345, then 12.345.
    /// </summary>
    IEnumerator CallEssenceDungeonCombatResultApi()
    {
        essenceDungeonCombatResult = new EssenceDungeonCombatResult();
        essenceDungeonCombatResult.level = (short)(playLevel + 1);
        essenceDungeonCombatResult.playNum = essenceDungeonStartResult.playNum;
        essenceDungeonCombatResult.playTime = (int)(combatTime * 1000) / 1000.0f;
        essenceDungeonCombatResult.appearPadCount = combatResult.GetAllPadCount();
        essenceDungeonCombatResult.successPadCount = combatResult.GetClearPadCount();

        // When the integrity object reports a changed value, 10000 is added to the reported max
        // combo; the other fields are sent unchanged.
        if (!integrity.isChangedValue) essenceDungeonCombatResult.maxCombo = (short)combatResult.GetMaxComboCountEDResult();
        else                            essenceDungeonCombatResult.maxCombo = (short)(combatResult.GetMaxComboCountEDResult() + 10000);

        essenceDungeonCombatResult.failCount = combatResult.GetFailCount();
        essenceDungeonCombatResult.attackPadCount = combatResult.GetOffencePadClearCount();
        essenceDungeonCombatResult.defencePadCount = combatResult.GetDefencePadClearCount();
        essenceDungeonCombatResult.multiTouchPadCount = combatResult.GetMultiTouchPadClearCount();
        essenceDungeonCombatResult.slicePadCount = combatResult.GetSlicePadClearCount();
        essenceDungeonCombatResult.averagePadClearTime = combatResult.GetPadClearTimeAverage();
        // Score is the sum of the per-group score sums keyed 0, 10, 20 and so on, up to the
        // current group, skipping any that are not positive. For playLevel 23 the loop reads keys
        // 0, 10 and 20.
        int saveScore = 0;
        for (int i = 0; i <= playLevel / 10; i++ )
        {
            if (combatResult.GetScoreSum(i * 10) > 0)
            {
                saveScore += combatResult.GetScoreSum(i * 10);
            }
        }
        essenceDungeonCombatResult.score = saveScore;
        // 체크썸 아래와 같이 구합니다.
        string checksumProtocol = CHECKSUM_PREFIX;
        // Values are appended as plain decimal strings with no separator, so playNum 7, level 24
        // and score 1500 append "7241500" after the prefix.
        checksumProtocol += essenceDungeonCombatResult.playNum.ToString();
        checksumProtocol += essenceDungeonCombatResult.level.ToString();
        checksumProtocol += essenceDungeonCombatResult.score.ToString();

        // The SHA-1 digest of the UTF-8 bytes is written as 40 lowercase hex characters.
        // BitConverter gives pairs joined by dashes, and the dashes are removed before lowering.
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        byte[] sha1Hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(checksumProtocol));
        string cs = System.BitConverter.ToString(sha1Hash).Replace("-", string.Empty).ToLower();

        essenceDungeonCombatResult.cs = cs; // 계산된 checksum 을 셋해줍니다.
        bool practice = ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE_PRACTICE;

        // The callback acts only on a true response. It then shows the first inserted gem from the
        // scene manager's latest modification and routes its click to OnClickGem, or hides the gem
        // object when nothing was inserted. On a false response captureMonsterGem is left as it
        // was.
        return ApiRequestFactory.EssenceDungeonComplete(
            essenceDungeonCombatResult, practice).Send<bool>(r =>
        {
            if (r == true)
            {
                if (ingamePanel.SceneManager.GetRecentModify().insertGems != null)
                {
                    resultGem.SetGem(ingamePanel.SceneManager.GetRecentModify().insertGems[0], true);
                    resultGem.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
                    resultGem.gameObject.GetComponent<UIButtonMessage>().functionName = "OnClickGem";
                    captureMonsterGem.SetActive(true);
                }
                else
                {
                    captureMonsterGem.SetActive(false);
                }
            }
        });
    }


    /// <summary>
    /// Per-frame work shared by every status. During combat phases it advances combat time and
    /// cooldowns; otherwise it disables the skill buttons. It also scrolls the background unless
    /// paused or counting down, and refreshes the debug label.
    /// </summary>
    private void CommonUpdate()
    {
        if (IsCombatPhase())
        {
            padTouchPossible = true;

            // Combat time runs at a multiplier of 2 - buffEffectStat of the matching time skill,
            // so a stat of 0.5 gives 1.5x and a stat of 1.0 gives normal speed. Only the first
            // TimeBoost or TimeBreak entry found in skillOpt is used.
            float timeBoostMultiplier = 1.0f;
            for(int i = 0; i < skillOpt.Count; i ++)
            {
                // TimeBoost takes the first skill with icon skill_icon_20 whether or not it is
                // active. TimeBreak below needs an active skill_icon_21, or a skill_icon_45 in any
                // state.
                if(skillOpt[i] == "TimeBoost")
                {
                    for (int j = 0; j < combatSkills.Count; j++)
                    {
                        if (combatSkills[j].GetIconSpriteName() == "skill_icon_20")
                        {
                            timeBoostMultiplier = 2.0f - (float)combatSkills[j].combatSkill.buffEffectStat;
                            break;
                        }
                    }
                    break;
                }
                else if(skillOpt[i] == "TimeBreak")
                {
                    for (int j = 0; j < combatSkills.Count; j++)
                    {
                        if ((combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_21") || 
                            combatSkills[j].GetIconSpriteName() == "skill_icon_45")
                        {
                            timeBoostMultiplier = 2.0f - (float)combatSkills[j].combatSkill.buffEffectStat;
                            break;
                        }
                    }
                    break;
                }
            }

            // Real combat time in the result gets the same multiplied delta as combatTime.
            combatResult.AddRealCombatTime(Time.deltaTime * timeBoostMultiplier);
           
            // The label is refreshed from combatTime before this frame's increment, and only when
            // the whole second changes; 125 seconds shows "02:05".
            if (Mathf.FloorToInt(combatTime) != combatTimeInt)
            {
                combatTimeInt = Mathf.FloorToInt(combatTime);
                combatTimeLabel.text = (combatTimeInt / 60).ToString("D2") + ":" + (combatTimeInt % 60).ToString("D2");
            }
            combatTime += Time.deltaTime * timeBoostMultiplier;
            deckSelectButton.AddTime(Time.deltaTime * timeBoostMultiplier);

            // Buff icon timers and skill cooldowns use the plain frame time, not the multiplier
            // applied to combat time above.
            playerBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
            playerDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
            enemyBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
            enemyDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);

            ProcessPassiveActiveTimer();

            for (int i = 0; i < skillButtons.Count; i++)
            {
                skillButtons[i].GetComponent<SkillButtonScript>().DecreaseCoolTime(Time.deltaTime);
            }
        }
        else
        {
            for (int i = 0; i < skillButtons.Count; i++)
            {
                skillButtons[i].GetComponent<SkillButtonScript>().DisableButton();
            }
        }

        if (!pausePanel.activeSelf && !resumeWaitCountDown.activeSelf)
        {
            // The background moves down by bgSpeed units per second. Once the accumulated distance
            // passes 10.25, it is translated back up by that amount and the counter restarts,
            // which loops the scroll.
            bgMoveAmount += bgSpeed * Time.deltaTime;
            BgObject.transform.Translate(new Vector3(0, -bgSpeed * Time.deltaTime, 0));
            if (bgMoveAmount > 10.25f)
            {
                BgObject.transform.Translate(new Vector3(0, bgMoveAmount, 0));
                bgMoveAmount = 0;
            }
        }

        if(showDebugLog)
        {
            testDebugStatLabel.gameObject.SetActive(true);
            ShowMonsterStatLog();
        }
        else
        {
            testDebugStatLabel.gameObject.SetActive(false);
        }


    }


    /// <summary>
    /// Once loadEnd is set, fades the loading cover at 2 alpha per second. When alpha reaches 0.1
    /// or less, it reveals the HUD, replays each card's intro tweens from the start, pops the first
    /// monster and moves to INIT_STAGE.
    /// </summary>
    protected override void ProcessLoading()
    {
        if (loadEnd)
        {
            if (loadingFadeSprite.alpha <= 0.1f)
            {
                loadingPanel.SetActive(false);
                topPanel.SetActive(true);
                bottomPanel.SetActive(true);

                foreach (MonsterCard monster in playerMonster)
                {
                    monster.gameObject.transform.parent.GetComponent<TweenPosition>().Reset();
                    monster.gameObject.transform.parent.GetComponent<TweenScale>().Reset();
                    monster.gameObject.transform.parent.localScale = new Vector3(1, 1, 1);
                    monster.gameObject.transform.parent.GetComponent<TweenPosition>().enabled = true;
                    monster.gameObject.transform.parent.GetComponent<TweenScale>().enabled = true; 
                }
                monsterMoveManager.FirstMonsterPop();              

                stageStatus = StageStatus.INIT_STAGE;
            }
            loadingFadeSprite.alpha -= Time.deltaTime * 2;
        }
    }

    /// <summary>
    /// Waits for the first monster to pop, then fills the player HP bar at one unit per second.
    /// Mathf.Min clamps it to exactly 1 so the equality test can fire. It then starts the
    /// ten-monster launch and moves to INIT_ENEMY.
    /// </summary>
    protected override void ProcessInitStage()
    {
        if (monsterMoveManager.popMonster && !isPause && !HpBarSlidingWait)
        {
            if (playerHpBar.sliderValue != 1)
            {
                playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1);
            }
            if (playerHpBar.sliderValue == 1)
            {
                ShowPlayerHpLabel();
                StartCoroutine("MonsterLaunch");
                stageStatus = StageStatus.INIT_ENEMY;
                fadePanel3D.SetActive(true);
            }
        }
    }

    protected override void ProcessThrowBait()
    {

    }

    /// <summary>
    /// Holds until monsterPopupCount reaches 10, the number of pops MonsterLaunch makes, then fills
    /// the enemy HP bar the same way. The status becomes NONE so Update stops calling this while
    /// StageBegin runs.
    /// </summary>
    protected override void ProcessInitEnemy()
    {
        if (isPause)
            return;
        if (monsterPopupCount < 10)
            return;
        if (monsterMoveManager.popMonster)
        {
			if(enemyHpBar.sliderValue != 1)
			{
				enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1);
			}
			if(enemyHpBar.sliderValue == 1)
			{
                ShowEnemyHpLabel();
                stageStatus = StageStatus.NONE;
                SetButtonsEnable(false);
                StartCoroutine("StageBegin", 0.0f);
            }
        }
    }

    /// <summary>
    /// Counts down the current phase. ticInterval gates combat ticks: each time it runs out and
    /// timeStop is off, Tic is called and the interval is reloaded from the combat, less this
    /// frame's time. At zero phase time the status moves to PHASE_END_WAIT.
    /// </summary>
    protected override void ProcessPhase()
    {
        if (phaseTime > 0)
        {
            float decreaseMultiplier = 0.0f;
            if (ticInterval > 0)
            {
                ticInterval = ticInterval - Time.deltaTime;
            }
            else if (!timeStop)
            {
                combatStat.GetCombat().Tic();
                ticInterval = combatStat.GetCombat().GetTicInterval();

                ticInterval = ticInterval - Time.deltaTime;

                


                // FastPad applies only to the CombatPattern combat type, and only on frames that
                // tic. Each active skill_icon_29 adds (stat * 5 + 5) hundredths of a second, so a
                // stat of 1 removes an extra 0.1 s from phaseTime on that frame.
                if (combatStat.GetCombat().GetType().Name.ToString() == "CombatPattern")
                {
                    for (int i = 0; i < skillOpt.Count; i++)
                    {
                        if (skillOpt[i] == "FastPad")
                        {
                            for (int j = 0; j < combatSkills.Count; j++)
                            {
                                if (combatSkills[j].GetIconSpriteName() == "skill_icon_29" && combatSkills[j].IsActive())
                                {
                                    decreaseMultiplier += ((float)combatSkills[j].combatSkill.buffEffectStat * 5f + 5f) * 0.01f;
                                }
                            }
                            break;
                        }
                    }
                }
            }

			// With timeStop set, neither phaseTime nor ticks advance, which freezes the phase.
			if( !timeStop )
			{
				phaseTime -= Time.deltaTime + decreaseMultiplier;
			}


            // The special pad appear rate is the elapsed fraction of the phase plus 0.2, capped at
            // 1; with 6 s left of a 10 s phase it is 1 - 0.6 + 0.2 = 0.6. The rates stop updating
            // once the combat's pop limit is reached.
            if (amoebaPopCount < combatStat.GetCombat().GetMaxSpecialPad3PopCount())
            {
                amoebaAppearRate = ((1 - (phaseTime / combatStat.GetPhaseTime())) + 0.2f) < 1.0f ? ((1 - (phaseTime / combatStat.GetPhaseTime())) + 0.2f) : 1.0f;
            }


            if (movingPadPopCount < combatStat.GetCombat().GetMaxSpecialPad5PopCount())
            {
                movingPadAppearRate = ((1 - (phaseTime / combatStat.GetPhaseTime())) + 0.2f) < 1.0f ? ((1 - (phaseTime / combatStat.GetPhaseTime())) + 0.2f) : 1.0f;
            }

        }
        else
        {
            stageStatus = StageStatus.PHASE_END_WAIT;
        }
    }

    /// <summary>
    /// Waits until no pad is still active, then switches phase. phaseInterval is 1 second only when
    /// the phase differs from beforePhase; otherwise it is 0, and PHASE_CHANGE finishes on the
    /// frame after one decrement.
    /// </summary>
    protected override void ProcessPhaseEndWait()
    {
        if (combatStat.GetCombat().IsExistActivatePad() == false)
        {
            phaseInterval = 0;

            combatStat.PhaseChange();

            if (beforePhase != combatStat.GetCurrentPhase())
            {
                phaseInterval = 1;

                phaseChangeSoundEffect.CheckSoundEffect();
                phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());
            }
            
            // Entering DEFENCE from OFFENCE ends any active Berserker skill among the three slots
            // and shows the defence cut-scene, which ProcessPhaseChange hides.
            if (combatStat.GetCurrentPhase() == Phase.DEFENCE && beforePhase == Phase.OFFENCE)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (combatSkills[i].IsActive() && combatSkills[i] is Berserker)
                    {
                        combatSkills[i].DeActivate();
                    }
                }

                defenceCutScenePanel.SetActive(true);
				if (configSFX)
					AudioSource.PlayClipAtPoint(defenceCutSound, gameObject.transform.position);
            }

            stageStatus = StageStatus.PHASE_CHANGE;
        }
    }


    /// <summary>
    /// Keeps touches off while phaseInterval runs out, then applies the phase visuals and restarts
    /// the phase timer with an immediate tic. On the last level of each group of ten (playLevel %
    /// 10 == 9), the monster animation follows the phase: attackMove in DEFENCE and move in
    /// OFFENCE.
    /// </summary>
    protected override void ProcessPhaseChange()
    {
        if (phaseInterval >= 0)
        {
            phaseInterval -= Time.deltaTime;
            padTouchPossible = false;
        }
        else
        {
			defenceCutScenePanel.SetActive(false);
            switch (combatStat.GetCurrentPhase())
            {
                case Phase.DEFENCE: 
					fadePanel3D.SetActive(true); 
					if(playLevel % 10 == 9)
						monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
					break;
				case Phase.OFFENCE:
					 fadePanel3D.SetActive(false);
					if(playLevel % 10 == 9)
						monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
					break;
                default: break;
            }
            phaseTime = combatStat.GetPhaseTime();
            ticInterval = 0;
            stageStatus = StageStatus.PHASE;
        }
    }


    /// <summary>
    /// Runs the transition after a group's last enemy falls. It first waits for the monster effect
    /// and for NextEnemyCall to set isNextEnemyInit. It then speeds up the background for
    /// NEXT_ENEMY_WAITTIME, fades and speeds up for BG_CHANGE_TIME before loading the new theme,
    /// and on the next frame restores the monster and moves to NEXT_ENEMY_WAIT.
    /// </summary>
    protected override void ProcessDefeatMonster()
    {
        if (monsterMoveManager.lastMonsterEffectPlayed && isNextEnemyInit)
        {
            if (nextEnemyWaitTime < 0)
            {
                if (bgChangeTime < 0)
                {
                    monsterMoveManager.ReStart();
                    monster2D.transform.localRotation = monsterOriginRotation; 
                    monster2D.SetActive(true);
                    monsterMoveManager.monsterShadow.SetActive(true);
                    monsterMoveManager.monsterTail.SetActive(true);
                    isMonsterPop = false;
                    
                    monsterMoveManager.FirstMonsterPop();

                    stageStatus = StageStatus.NEXT_ENEMY_WAIT;
                }
                else
                {
                    if (!defeatMonsterBannerPoped)
                    {
                        // The theme number is playLevel / 10 + 1. NextEnemyCall has already
                        // advanced playLevel into the new group by now, so playLevel 10 gives
                        // theme 2.
                        ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("INGAME_THEME_NAME_" + (playLevel / 10 + 1)), false);
                        if (configSFX)
                            AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Card/se_new_card"), transform.position);
                        defeatMonsterBannerPoped = true;
                    }
                    // Alpha rises at 1 / BG_CHANGE_TIME per second, adding 1.0 over the full 2.5
                    // seconds.
                    fadePanel3D.GetComponentInChildren<UISprite>().alpha += Time.deltaTime / BG_CHANGE_TIME;
                    bgChangeTime -= Time.deltaTime;

                    bgSpeed += Time.deltaTime * 2;

                    if (bgChangeTime < 0)
                    {
                        // bgSpeed goes back to 2 when the theme swaps, ending the speed-up.
                        bgSpeed = 2f;
                        string bgSpriteName = "IngameBgTheme" + (playLevel / 10 + 1) + "_2";
                        string bgSpriteNameOdd = "IngameBgTheme" + (playLevel / 10 + 1) + "_1";

                        UIAtlas bgSpriteAtlas = Resources.Load<GameObject>("IngameBackground/" + bgSpriteName).GetComponent<UIAtlas>();
                        UIAtlas bgSpriteAtlasOdd = Resources.Load<GameObject>("IngameBackground/" + bgSpriteNameOdd).GetComponent<UIAtlas>();

                        foreach (UISprite sprite in bgSprite)
                        {
                            sprite.atlas = bgSpriteAtlas;
                            sprite.spriteName = bgSpriteName;
                        }
                        foreach (UISprite sprite in bgSpriteOdd)
                        {
                            sprite.atlas = bgSpriteAtlasOdd;
                            sprite.spriteName = bgSpriteNameOdd;
                        }

                        if (configBGM)
                        {
                            gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_theme_" + (playLevel / 10 + 1));
                            gameObject.GetComponent<AudioSource>().loop = true;
                            gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
                            gameObject.GetComponent<AudioSource>().Play();
                        }
                    }
                }
            }
            else
            {
                bgSpeed += Time.deltaTime * 2;
                nextEnemyWaitTime -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Logs a message on each call. Once no pad is active, it sets phaseInterval as
    /// ProcessPhaseEndWait does and returns straight to PHASE without calling PhaseChange.
    /// </summary>
    protected override void ProcessNextEnemy()
    {
        Debug.Log("Dont call me!");
        if (combatStat.GetCombat().IsExistActivatePad() == false)
        {
            phaseInterval = 0;
            if (beforePhase != combatStat.GetCurrentPhase())
            {
                phaseInterval = 1;

            }
            stageStatus = StageStatus.PHASE;
        }
    }

    /// <summary>
    /// Lowers the 3D fade panel at one alpha unit per second down to the fixed value 0.6039216.
    /// Once a monster has popped and that value is reached, it snaps alpha to exactly that value,
    /// clears isNextEnemyInit so the next transition waits again, launches ten monsters and returns
    /// to INIT_ENEMY.
    /// </summary>
    protected override void ProcessNextEnemyWait()
    {
        if (isMonsterPop && fadePanel3D.GetComponentInChildren<UISprite>().alpha <= 0.6039216f)
        {
            isMonsterPop = false;
            isNextEnemyInit = false;

			fadePanel3D.GetComponentInChildren<UISprite>().alpha = 0.6039216f;

            StartCoroutine("MonsterLaunch");
            
			stageStatus = StageStatus.INIT_ENEMY;
        }
        else if (fadePanel3D.GetComponentInChildren<UISprite>().alpha > 0.6039216f)
        {
            fadePanel3D.GetComponentInChildren<UISprite>().alpha -= Time.deltaTime;
        }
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

    /// <summary>
    /// When failWaitTime runs out, switches to FAIL and shows the result panel for playLevel with a
    /// Back header. The essence counter in the header is visible only in ESSENCE mode, not in
    /// practice.
    /// </summary>
    protected override void ProcessFailWait()
    {
        if (failWaitTime > 0)
        {
            failWaitTime -= Time.deltaTime;
        }
        else
        {
            stageStatus = StageStatus.FAIL;
            resultPanel.gameObject.SetActive(true);
            resultPanel.ShowResult(playLevel);

            ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions { BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK, EssenceVisible = ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE };
            ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
        }
    }

    /// <summary>
    /// Runs the resume overlay. The label steps to 2, 1 and GO! when less than 2.1, 1.4 and 0.7
    /// seconds remain, replaying its tweens each time, so each step lasts 0.7 s. When the time is
    /// used up, play returns to beforeStatus.
    /// </summary>
    protected override void ProcessResumeCountDown()
	{
		if( resumeWaitTime > 0 )
		{
			switch( resumeWaitCount )
			{
				case 3:
					if( resumeWaitTime < 2.1f )
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "2";
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
						
						if (configSFX)
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
					}
					break;
				case 2:
					if( resumeWaitTime < 1.4f )
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "1";
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
						
						if (configSFX)
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
					}
					break;
				case 1:
					if( resumeWaitTime < 0.7f )
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "GO!";
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);

						if (configSFX)
                            AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
					}
					break;
			}

			resumeWaitTime -= Time.deltaTime;
		}
		else
		{
			resumeWaitCountDown.SetActive(false);
			isPause = false;
			padTouchPossible = true;
			// Pads are restored to their saved state only when SetPause saved it, and SetPause
			// skips that during SHOW_SKILL_EFFECT.
			if( beforeStatus != StageStatus.SHOW_SKILL_EFFECT )
				combatStat.GetCombat().ChangePadStatusToBefore();
			stageStatus = beforeStatus;
			
			// The padTouchPossible value set above is turned back off when the restored status is
			// not a combat phase.
			if( !IsCombatPhase() )
				padTouchPossible = false;
			
			SetButtonsEnable( true );
			
			camera3D.GetComponent<CameraShake>().Resume();
			foreach( GameObject skillButton in skillButtons )
			{
				skillButton.GetComponent<SkillButtonScript>().pause = false;
			}
			monsterMoveManager.pause = false;
			
			// While a TimeStop option is present, monster missiles stay paused; breaking
			// animators, player missiles and pads resume either way.
			bool frozenSkill = false;
			for( int i=0; i < skillOpt.Count; ++i )
			{
				if( skillOpt[i] == "TimeStop" )
				{
					frozenSkill = true;
					break;
				}
			}
			
			if( !frozenSkill )
				foreach( GameObject g in monsterMoveManager.monsterMissileList )
				{
					g.GetComponent<MonsterMissile>().Resume();
					g.GetComponent<ParticleSystem>().Play();
				}
			foreach( GameObject g in monsterMoveManager.missileBreakAnimators )
			{
				if( g.activeSelf )
					g.GetComponent<MissileBreakAnimator>().Resume();
			}
			foreach( GameObject g in monsterMoveManager.playerMissileList )
			{
				if( g.activeSelf )
				{
					g.GetComponent<PlayerMissile>().Resume();
					g.GetComponent<ParticleSystem>().Play();
				}
			}
			foreach (Pad pad in padsList)
			{
				pad.Resume();
			}
			// Looping skill sounds that SetPause stopped are restarted for skills that are still
			// active.
			if( configSFX )
			{
				for( int j = 0; j < combatSkills.Count; ++j )
				{
					if( combatSkills[j].IsActive() )
					{
						if( combatSkills[j].skillSoundSource != null )
						{
							if( combatSkills[j].skillSoundSource.loop )
							{
								combatSkills[j].skillSoundSource.Play();
							}
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Starts combat for a level. It shows the round start message and waits delayTime plus
    /// startTime (1 s), and when starting in DEFENCE it plays the cut-scene for another second. It
    /// then enables pads and buttons and sets PHASE. Each wait is followed by a loop that holds
    /// while paused.
    /// </summary>
    IEnumerator StageBegin(float delayTime)
    {
        phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());


        padTouchPossible = false;
        startTime = 1.0f;
        deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;
        
        yield return new WaitForSeconds(delayTime);
        while (isPause)
        {
            yield return null;
        }

		SetButtonsEnable( false );

		roundSprite.GetComponent<UISprite>().spriteName = "icon_round1";
       
		// The round number is shown 1-based.
		roundNumImageLabel.text = (playLevel+1).ToString();
		startMessage.SetActive(true);

        
        if (configSFX)
        {
            monsterAppearSound.Play();
        }

        if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
        {
			fadePanel3D.SetActive(true);
			if(playLevel % 10 == 9)
				monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
        }
		else
		{
			fadePanel3D.SetActive(false);
			if(playLevel % 10 == 9)
				monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
		}
        
        if (configSFX)
        {
			AudioSource.PlayClipAtPoint(startFightSound, gameObject.transform.position);
        }

        yield return new WaitForSeconds(startTime);
        while (isPause)
        {
            yield return null;
        }

		startMessage.SetActive(false);
		fadePanelForSkill.SetActive(false);


        phaseTime = combatStat.GetPhaseTime();
        
        if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
		{
			defenceCutScenePanel.SetActive(true);
			if(configSFX)
				AudioSource.PlayClipAtPoint(defenceCutSound, gameObject.transform.position);

			yield return new WaitForSeconds(1.0f);
			while (isPause)
			{
				yield return null;
			}
			defenceCutScenePanel.SetActive(false);
		}

        // ticInterval 0 makes ProcessPhase tic on its first frame.
        ticInterval = 0;
        // UI 가 보이기 전 까지는 알약이 눌리지 않도록 합니다. 
        padTouchPossible = true;
        stageStatus = StageStatus.PHASE;
        
        
        deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = true;

		// Clearing this flag re-enables the damage methods and PlayerDead, which matters after a
		// revive restarts the stage through this coroutine.
		wasCallCoroutineStageResult = false;

        SetButtonsEnable(true);
    }

    /// <summary>
    /// Sends the combat result and waits for it before anything else. On a loss the monster plays
    /// PLAYER_FAIL and, when configSFX is set, the defeat track replaces the BGM. On a win the BGM
    /// just stops. In both cases FAIL_WAIT then delays the result panel by FAIL_WAIT_TIME.
    /// </summary>
    protected override IEnumerator ProcessStageResult()
    {
        SetButtonsEnable(false);
        padTouchPossible = false;
        
        if (!winning)
        {
            yield return StartCoroutine("CallEssenceDungeonCombatResultApi");
            monsterMoveManager.ChangeState("PLAYER_FAIL");

            gameObject.GetComponent<AudioSource>().Stop();
			if(configSFX)
			{
	            gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_defeat");
	            gameObject.GetComponent<AudioSource>().loop = false;
	            gameObject.GetComponent<AudioSource>().Play();
			}
        }
        else
        {
            yield return StartCoroutine("CallEssenceDungeonCombatResultApi");

            gameObject.GetComponent<AudioSource>().Stop();
        }
		//정산 delay
		failWaitTime = FAIL_WAIT_TIME;
		stageStatus = StageStatus.FAIL_WAIT;
    }

    /// <summary>
    /// Item options have no effect in this dungeon; both hooks are empty.
    /// </summary>
    public override void SetItemOption(string opt)
    {

    }

    public override void ReleaseItemOption(string opt)
    {

    }

    /// <summary>
    /// Stores comboCount as the max combo for the current playLevel in combatResult.
    /// </summary>
    public override void SetMaxComboToResult()
    {
        combatResult.SetMaxComboCount(playLevel, comboCount);
    }


    /// <summary>
    /// Pops ten monsters from random launch points, 0.05 to 0.1 seconds apart, holding while paused
    /// before each pop.
    /// </summary>
    IEnumerator MonsterLaunch()
    {
		int n = 0;
		while(n < 10)
		{
	        int rand = Random.Range(0, launchPoint.Count);
	        monsterLauncher.transform.position = launchPoint[rand].position;
	        monsterLauncher.transform.rotation = launchPoint[rand].rotation;
	        
	        yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));

	        while (isPause)
	        {
	            yield return null;
	        }
	        
	        monsterLauncher.NewMonsterPop(0);
			n++;
		}
    }

    /// <summary>
    /// Applies one enemy hit unless the result flow has begun. Base damage is a uniform roll within
    /// ±10% of enemy attack power, rounded, then scaled by damagePercent and rounded again: attack
    /// 100, roll 104 and percent 0.5 give 52. A critical adds damage * criticalFactor, so a factor
    /// of 0.5 turns 52 into 78.
    /// </summary>
    public override void DamageToPlayer(bool isCritical, float damagePercent)
    {
        if (!wasCallCoroutineStageResult)
        {
            playerHpBarHighLight.Warning();
            int damage = Mathf.RoundToInt(Random.Range(enemyCombatStat.GetAttackPower() * 0.9f, enemyCombatStat.GetAttackPower() * 1.1f));
            damage = Mathf.RoundToInt(damage * damagePercent);
            // An Invincibility option zeroes the damage when any of the three slots holds an
            // active skill_icon_15 or a skill_icon_46 in any state. The outer loop stops at the
            // first Invincibility entry whether or not a slot matched.
            for (int i = 0; i < skillOpt.Count; i++)
            {
                if (skillOpt[i] == "Invincibility")
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if ((combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_15") ||
                            combatSkills[j].GetIconSpriteName() == "skill_icon_46")
                        {
                            playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
                            damage = 0;
                            playerHpBarHighLight.WarningInvincibility();
                            break;
                        }
                    }
                    break;
                }
            }

            if (isCritical)
                playerCombatStat.ModifyHp(integrity, Mathf.RoundToInt(damage +  damage * enemyCombatStat.GetCriticalFactor()) * -1);
            else
                playerCombatStat.ModifyHp(integrity, damage * -1);
            ShowPlayerHpLabel();
            // PlayerDead runs only when the stored HP reads exactly 0.
            if (playerCombatStat.GetCurrentHp(integrity) == 0)
            {
                PlayerDead();
            }
        }
    }

    /// <summary>
    /// Fixed-amount variant with the same Invincibility check and death test, but no random roll
    /// and no critical.
    /// </summary>
    public override void DamageToPlayer(int damage)
    {
        if (!wasCallCoroutineStageResult)
        {
            playerHpBarHighLight.Warning();

            for (int i = 0; i < skillOpt.Count; i++)
            {
                if (skillOpt[i] == "Invincibility")
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if ((combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_15") ||
                            combatSkills[j].GetIconSpriteName() == "skill_icon_46")
                        {
                            playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
                            damage = 0;
                            playerHpBarHighLight.WarningInvincibility();
                            break;
                        }
                    }
                    break;
                }
            }

            playerCombatStat.ModifyHp(integrity, damage * -1);
            ShowPlayerHpLabel();
            if (playerCombatStat.GetCurrentHp(integrity) == 0)
            {
                PlayerDead();
            }
        }
    }

    /// <summary>
    /// Applies one player hit to the enemy with hit effects and sound. During OFFENCE, each
    /// skillOpt entry naming one of four icons flashes that buff icon. Enemy Invincibility makes
    /// the damage 0; otherwise it is a ±10% roll on player attack power, and a critical adds damage
    /// * criticalFactor. The shown number equals the HP removed, and MonsterDead then chooses
    /// between a level check and the defeat flow.
    /// </summary>
    public override void DamageToEnemy(bool isCritical)
    {
        if (!wasCallCoroutineStageResult)
        {
            enemyHpBarHighLight.Warning();

            monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
            monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

            monsterMoveManager.Shaking();

            if (configSFX)
                AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);


            if (combatStat.GetCurrentPhase() == Phase.OFFENCE)
            {
                for (int i = 0; i < skillOpt.Count; i++)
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

            bool invincibility = false;
            for (int i = 0; i < monsterSkillOpt.Count; i++)
            {
                if (monsterSkillOpt[i] == "Invincibility")
                {
                    invincibility = true;
                    enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
                    break;
                }
            }

            int damage;
            if (!invincibility)
                damage = Mathf.RoundToInt(Random.Range(playerCombatStat.GetAttackPower() * 0.9f, playerCombatStat.GetAttackPower() * 1.1f));
            else
                damage = 0;

			int showDamage = 0;
			
            if (isCritical)
			{
                enemyCombatStat.ModifyHp(integrity, Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor()) * -1);
				showDamage = Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor());
			}
			else
			{
                enemyCombatStat.ModifyHp(integrity, damage * -1);
				showDamage = damage;
			}
            ShowEnemyHpLabel();
            
			CreateMonsterDamageLabel(showDamage, isCritical, false);

            MonsterDead();
        }
    }

    /// <summary>
    /// Fixed-amount hit with the same effects. Under enemy Invincibility the HP is untouched and a
    /// 0 label is shown.
    /// </summary>
    public override void DamageToEnemy(int damage)
    {
        if (!wasCallCoroutineStageResult)
        {
			enemyHpBarHighLight.Warning();

            monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
            monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);

            monsterMoveManager.Shaking();

            if (configSFX)
                AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);

            bool invincibility = false;
            for (int i = 0; i < monsterSkillOpt.Count; i++)
            {
                if (monsterSkillOpt[i] == "Invincibility")
                {
                    invincibility = true;
                    enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
                    break;
                }
            }

            if (!invincibility)
            {
                enemyCombatStat.ModifyHp(integrity, damage * -1);
                CreateMonsterDamageLabel(damage, false, false);
            }
            else
            {
                CreateMonsterDamageLabel(0, false, false);
            }
            ShowEnemyHpLabel();

            MonsterDead();
        }
    }

    /// <summary>
    /// Silent variant with no animation, sound or damage label: only the HP change, label refresh
    /// and MonsterDead check.
    /// </summary>
    public override void DamageToEnemyNoEffect(int damage)
    {
        if (!wasCallCoroutineStageResult)
        {
            bool invincibility = false;
            for (int i = 0; i < monsterSkillOpt.Count; i++)
            {
                if (monsterSkillOpt[i] == "Invincibility")
                {
                    invincibility = true;
                    enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
                    break;
                }
            }

            if (!invincibility)
            {
                enemyCombatStat.ModifyHp(integrity, damage * -1);
            }
            ShowEnemyHpLabel();
            MonsterDead();
        }
    }

    /// <summary>
    /// Guarded by wasCallCoroutineStageResult, so it acts once until StageBegin clears the flag. It
    /// ends combat and locks input, then either revives or shows GAME OVER and starts
    /// ProcessStageResult.
    /// </summary>
    protected override void PlayerDead()
    {
        if (!wasCallCoroutineStageResult)
        {
			deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;
			wasCallCoroutineStageResult = true;
            combatStat.EndCombat();
            stageStatus = StageStatus.NONE;
            ResetSkill(false);
            SetButtonsEnable(false);
            padTouchPossible = false;

			// A revive needs reviveUsed unset, a Revive option and a slot with skill_icon_32. It
			// sets HP to maxHp * buffEffectStat (5000 * 0.3 = 1500), reinitialises every pad,
			// switches phase, and restarts through StageBegin with a 1 s delay.
			if(!reviveUsed)
			{
                for (int i = 0; i < skillOpt.Count; i++)
                {
                    if (skillOpt[i] == "Revive")
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            if (combatSkills[j].GetIconSpriteName() == "skill_icon_32")
                            {
                                reviveUsed = true;
                                ButtonUsedMark("skill_icon_32");
                                combatSkills[j].PlayPreEffect();
                                ReleaseSkillOption("Revive");


                                GetPlayerCombatStat().SetCurrentHp(integrity, (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat));
                                playerHpBar.sliderValue = 1;
                                ShowPlayerHpLabel();
															playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + ((int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat)).ToString());
                                foreach (Pad pad in padsList)
                                {
                                    pad.Init();
                                }

                                combatStat.PhaseChange();
                                StartCoroutine("StageBegin", 1.0f);

                                playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");


                                return;
                            }
                        }
                    }
                }
            }

            
			if(configSFX)
				AudioSource.PlayClipAtPoint(HitSound[3], transform.position);

			fadePanel3D.SetActive(true);

			ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("GAME OVER", true);

			StartCoroutine("ProcessStageResult");
        }
    }

    /// <summary>
    /// Called after every enemy hit. While the enemy stat still has HP, it only checks for
    /// level-ups. At zero HP it ends combat and locks input. On playLevel 49 the run is won;
    /// otherwise the group transition starts, and DEFEAT_MONSTER waits on NextEnemyCall.
    /// </summary>
    protected override void MonsterDead()
    {
        if (enemyCombatStat.GetCurrentHp(integrity) > 0)
        {
            LevelCheck();
        }
        else
        {
			combatStat.EndCombat();
			ResetSkill(false);
			wasCallCoroutineStageResult = true;
            padTouchPossible = false;
            monsterPopupCount = 0;
            monsterMoveManager.monsterState = MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD;

            // playLevel 49 is reported as level 50. Reaching zero HP there grants the last essence
            // in ESSENCE mode, sets winning and shows ALL CLEAR.
            if (playLevel == 49)
            {
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE )
				{
					GameObject _eff = NGUITools.AddChild(center, essenceEffect);
					_eff.GetComponent<ED_GainEssenceEffect>().SetTarget(true);

					bowlLabelCountEffect.StartLabelCounting(false, (float)essenceDungeonStartResult.enemies[playLevel % 10].gainEssence, 0, 1.0f, 1.0f);
				}

                winning = true;
				deckSelectButton.GetComponentInChildren<UIImageButton>().isEnabled = false;
				wasCallCoroutineStageResult = true;
                beforeStatus = StageStatus.NONE;
                stageStatus = StageStatus.NONE;
                fadePanel3D.SetActive(true);
								
								ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("ALL CLEAR", false);

                if (configSFX)
                    AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/se_victory_celebration"), gameObject.transform.position);

                StartCoroutine("ProcessStageResult");
            }
            else
            {
                LevelCheck();

                // These countdowns and the banner flag drive ProcessDefeatMonster. beforeStatus is
                // set as well, so a pause during the transition resumes into it.
                nextEnemyWaitTime = NEXT_ENEMY_WAITTIME;
				bgChangeTime = BG_CHANGE_TIME;
                fadePanel3D.SetActive(true);
                beforeStatus = StageStatus.DEFEAT_MONSTER;
                stageStatus = StageStatus.DEFEAT_MONSTER;
                defeatMonsterBannerPoped = false;


                StartCoroutine(NextEnemyCall());
			}
        }
    }


	/// <summary>
	/// Becomes true in MonsterDead after the playLevel 49 clear.
	/// </summary>
	public bool IsWinning()
	{
		return winning;
	}

    public override void TutorialDamageToPlayer(int val)
    {

    }

    public override void TutorialDamageToEnemy(int val)
    {

    }

    /// <summary>
    /// Compares the HP the enemy stat has lost (max minus current) with the summed hp of enemies 0
    /// through playLevel % 10. Passing that sum levels up, and the method recurses while the loss
    /// also passes the next enemy's hp. With hp 100 and 200 at playLevel 0, a loss of 150 passes
    /// 100 and levels to 1, then stops because 150 is not above 300, and enemy 1 is loaded.
    /// </summary>
    private void LevelCheck()
    {
        int currentEnemyTotalHp = 0;
        for (int i = 0; i < (playLevel % 10) + 1; i++)
        {
            currentEnemyTotalHp += essenceDungeonStartResult.enemies[i].hp;
        }

        if (enemyCombatStat.GetMaxHp() - enemyCombatStat.GetCurrentHp(integrity) > currentEnemyTotalHp)
        {
			combatResult.AddMaxCombatTime(combatStat.GetCombatTime());
            PlayLevelUp();

            // After a level-up that lands on the first level of a later group, no enemy is added
            // here; NextEnemyCall adds enemies[0] in that case.
            if (playLevel / 10 >= 1 && playLevel % 10 == 0)
            {
            }
            else
            {
                combatResult.AddEnemy(essenceDungeonStartResult.enemies[playLevel % 10]);
            }

            if (enemyCombatStat.GetMaxHp() - enemyCombatStat.GetCurrentHp(integrity) > currentEnemyTotalHp + essenceDungeonStartResult.enemies[playLevel % 10].hp)
            {
                LevelCheck();
            }
            else
            {
                // When no further level is passed, the new enemy is loaded into the existing enemy
                // stat and a fresh combatStat. beforePhase keeps the old phase so
                // ProcessPhaseEndWait can tell whether it changed. While a skill effect is
                // showing, only beforeStatus is redirected, so PHASE_END_WAIT follows once that
                // status is restored.
                beforePhase = combatStat.GetCurrentPhase();
                enemyCombatStat.SetEnemy(integrity, essenceDungeonStartResult.enemies[playLevel % 10], PlayType.ESSENCE_DUNGEON);
                combatStat = new CombatStat(essenceDungeonStartResult.enemies[playLevel % 10], this);


                if (stageStatus == StageStatus.SHOW_SKILL_EFFECT)
                {
                    beforeStatus = StageStatus.PHASE_END_WAIT;
                }
                else
                {
                    stageStatus = StageStatus.PHASE_END_WAIT;
                }
            }
        }
    }

    /// <summary>
    /// Grants the essence of the enemy at the current index, in ESSENCE mode only, before
    /// incrementing playLevel. It then updates the level banner and round label and shrinks the
    /// monster.
    /// </summary>
    private void PlayLevelUp()
    {
		if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE )
		{
			GameObject _eff = NGUITools.AddChild(center, essenceEffect);
			_eff.GetComponent<ED_GainEssenceEffect>().SetTarget(true);

			bowlLabelCountEffect.StartLabelCounting(false, (float)essenceDungeonStartResult.enemies[playLevel % 10].gainEssence, 0, 1.0f, 1.0f);
		}

        playLevel++;
		levelChangeLabel.Play( playLevel );
		roundNumImageLabel.text = (this.playLevel + 1).ToString();

		monsterMoveManager.DecreaseScale();
    }



    /// <summary>
    /// Acts only when playLevel % 10 == 9, the last level of a group. It levels into the next
    /// group, resets the combo and waits for that group from the API at level playLevel + 1. It
    /// then rebuilds the enemy and combat stats, starts a new result section, heals, and sets
    /// isNextEnemyInit, which ProcessDefeatMonster waits for.
    /// </summary>
    IEnumerator NextEnemyCall()
    {
        if(playLevel % 10 == 9)
        {
            PlayLevelUp();
            InitComboCount();
            yield return StartCoroutine("CallEssenceDungeonPlayApi", playLevel + 1);
            
            beforePhase = combatStat.GetCurrentPhase();
            enemyCombatStat = new EnemyCombatStat(integrity, essenceDungeonStartResult.enemies, PlayType.ESSENCE_DUNGEON);
            combatStat = new CombatStat(essenceDungeonStartResult.enemies[playLevel % 10], this);
            combatResult.ED_SetResultNext();
            combatResult.AddEnemy(essenceDungeonStartResult.enemies[0]);

            enemyHpBar.sliderValue = 0;
            enemyHpLabel.text = "0,000";

			// 회복
			int addHp = (int)(playerCombatStat.GetMaxHp() * 0.2f);
			// The heal is 20% of max HP, truncated and capped at the missing amount; max 1000 and
			// current 900 give 200, capped to 100.
			if (playerCombatStat.GetCurrentHp(integrity) + addHp > playerCombatStat.GetMaxHp())
			{
				addHp = playerCombatStat.GetMaxHp() - playerCombatStat.GetCurrentHp(integrity);
			}

			playerCombatStat.ModifyHp(integrity, addHp);
			playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + addHp);
			
			if (configSFX)
				AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_30_short"), transform.position);
			
			playerHealParticle.Play();
			playerHpBarHighLight.Warning(1);

			ShowPlayerHpLabel();
            

                        // Releases ProcessDefeatMonster, which holds until this is set.
                        isNextEnemyInit = true;
        }
    }

    // Button Click Event
    public override void Pause()
    {
        // Pause is refused while already paused, during a skill effect, and in FAIL or FAIL_WAIT;
        // otherwise it opens the pause panel over a fade.
        if (!isPause && stageStatus != StageStatus.SHOW_SKILL_EFFECT && stageStatus != StageStatus.FAIL && stageStatus != StageStatus.FAIL_WAIT)
        {
            SetPause();

            fadePanel.SetActive(true);
            pausePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Freezes every moving part and records where to resume. The status goes to beforeStatus
    /// unless the resume countdown is running, so pausing during the countdown keeps the original
    /// target. During SHOW_SKILL_EFFECT the earlier beforeStatus moves to secondBeforeStatus and
    /// pads are left alone; otherwise pads are set to none until the countdown restores them.
    /// </summary>
    private void SetPause()
    {
        isPause = true;
        pauseButton.SetActive(false);
        SetButtonsEnable(false);
        padTouchPossible = false;
        

        resumeWaitCountDown.SetActive(false);

        if (stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN)
        {
            if (stageStatus == StageStatus.SHOW_SKILL_EFFECT)
            {
                secondBeforeStatus = beforeStatus;
            }
            else
            {
                combatStat.GetCombat().ChangePadStatusToNone();
            }
            beforeStatus = stageStatus;
        }

        stageStatus = StageStatus.PAUSE;

        camera3D.GetComponent<CameraShake>().Pause();
        foreach (GameObject skillButton in skillButtons)
        {
            skillButton.GetComponent<SkillButtonScript>().pause = true;
        }
        monsterMoveManager.pause = true;
        foreach (GameObject g in monsterMoveManager.monsterMissileList)
        {
            g.GetComponent<MonsterMissile>().Pause();
            g.GetComponent<ParticleSystem>().Pause();
        }
        foreach (GameObject g in monsterMoveManager.missileBreakAnimators)
        {
            if(g.activeSelf)
                g.GetComponent<MissileBreakAnimator>().Pause();
        }
        foreach (GameObject g in monsterMoveManager.playerMissileList)
        {
            if (g.activeSelf)
            {
                g.GetComponent<PlayerMissile>().Pause();
                g.GetComponent<ParticleSystem>().Pause();
            }
        }
        foreach (Pad pad in padsList)
        {
            pad.Pause();
        }
        // Looping skill sounds are stopped here and restarted at the end of the resume countdown.
        if (configSFX)
        {
            for (int i = 0; i < combatSkills.Count; i++)
            {
                if (combatSkills[i].IsActive())
                {
                    if (combatSkills[i].skillSoundSource != null)
                    {
                        if (combatSkills[i].skillSoundSource.loop)
                        {
                            combatSkills[i].skillSoundSource.Stop();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does not unpause directly. It starts the 3-2-1 countdown from RESUME_WAIT_TIME, and
    /// ProcessResumeCountDown clears isPause and restores beforeStatus when the countdown ends.
    /// </summary>
    public override void Resume()
	{
		resumeWaitCount = 3;
		resumeWaitTime = RESUME_WAIT_TIME;
		resumeWaitCountDown.SetActive(true);
		if (configSFX)
			AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
		resumeWaitCountDown.GetComponentInChildren<UILabel>().text = resumeWaitCount.ToString();

		pauseButton.SetActive(true);
		fadePanel.SetActive(false);
		pausePanel.SetActive(false);
		
		stageStatus = StageStatus.RESUME_WAIT_COUNTDOWN;
	}
	
	/// <summary>
	/// Leaves through the scene manager without sending a combat result.
	/// </summary>
	public override void PauseExit()
    {
        ingamePanel.SceneManager.GoBack(null);
    }

    /// <summary>
    /// Uses the same refusal rules as Pause, except that the FAIL states are not checked. It opens
    /// the deck panel with the player's usable deck count.
    /// </summary>
    public void ChangeDeckButtonClick()
    {
        if (!isPause && stageStatus != StageStatus.SHOW_SKILL_EFFECT)
        {
            SetPause();
            
            fadePanel.SetActive(true);
            changeDeckPanel.SetActive(true);
            changeDeckPanel.GetComponent<Ingame_DeckChangePanel>().SetDeck(player.usableCombatDeckCount, currentDeckType);
        }
    }

    /// <summary>
    /// Swaps the active deck mid-run. Remaining cooldowns are saved by playerMonsterNum, so a
    /// monster kept in the new deck resumes its cooldown even in another slot. HP keeps the bar's
    /// fraction: 0.4 of a new 8000 max becomes 3200. It ends with Resume, so the countdown runs
    /// before play continues.
    /// </summary>
    public override void ChangeDeck(DeckType type)
    {
        Dictionary<long, float> saveCoolTime = new Dictionary<long, float>();
        for (int i = 0; i < playerMonster.Count; i++)
        {
            if (playerMonster[i].Monster != null)
            {
                // Dictionary.Add throws if two slotted monsters share a playerMonsterNum.
                saveCoolTime.Add(playerMonster[i].Monster.playerMonsterNum, skillButtons[i].GetComponent<SkillButtonScript>().GetCurrentCoolTime());
            }
            playerMonster[i].Monster = null;
        }

        ResetSkill(true);
        ResetPauseSkillicon();
 

        for (int i = 0; i < 3; i++)
        {
            skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
        }

        // Missiles in flight are removed before the new deck's stats are built.
        MissileManager.GetComponent<MissileManager>().RemoveMissiles();

        playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(type);

        playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, 0, 0);
        // The bar's slider value is read as the HP ratio, since the old stat object is replaced
        // just above.
        playerCombatStat.SetCurrentHp(integrity, (int)(playerHpBar.sliderValue * playerCombatStat.GetMaxHp()));

        for (int i = 0; i < playerMonster.Count; i++)
        {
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

        for (int i = 0; i < playerMonster.Count; i++)
        {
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

        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
        }

        for (int i = 0; i < playerMonster.Count; i++)
        {
            if (playerMonster[i].Monster != null && saveCoolTime.ContainsKey(playerMonster[i].Monster.playerMonsterNum))
            {
                skillButtons[i].GetComponent<SkillButtonScript>().StartCool(saveCoolTime[playerMonster[i].Monster.playerMonsterNum]);
            }
        }
        ShowPlayerHpLabel();

        Resume();
    }


	/// <summary>
	/// Plays the add animation on the object tagged EssenceBowl and hooks BowlAnimationEnd. The
	/// inequality check avoids reassigning the same handler.
	/// </summary>
	public void BowlAnimationPlay()
	{
		GameObject bowl = GameObject.FindWithTag("EssenceBowl");
		bowl.GetComponent<tk2dSpriteAnimator>().Play("essenseBowl_Add");
		
		if (bowl.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != BowlAnimationEnd)
		{
            bowl.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = BowlAnimationEnd; 
		}

                if (configSFX)
                    essenceBowlSound.Play();
	}
	/// <summary>
	/// Returns the bowl to idle, unhooks itself and stops the bowl sound.
	/// </summary>
	private void BowlAnimationEnd(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		
		GameObject bowl = GameObject.FindWithTag("EssenceBowl");
		bowl.GetComponent<tk2dSpriteAnimator>().Play("essenseBowl_Idle");
		bowl.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null; 


                if (configSFX)
                    essenceBowlSound.Stop();
	}
	
	/// <summary>
	/// Deals fixed damage equal to the current enemy's hp through the normal damage path, including
	/// MonsterDead.
	/// </summary>
	public void Cheat()
	{
        DamageToEnemy(essenceDungeonStartResult.enemies[playLevel % 10].hp);
	}
	
	/// <summary>
	/// Adds 100 skill points.
	/// </summary>
	public void CheatAddSkillPoint()
	{
		AddSkillCount(100);
	}


    /// <summary>
    /// Builds the debug text from the stats and from combatResult.enemies[playLevel % 10], so that
    /// list needs an entry at that index.
    /// </summary>
    private void ShowMonsterStatLog()
	{
		if(combatResult.enemies.Count > 0)
		{

			string log = stageStatus.ToString() + "\n" +
				"AP:" + playerCombatStat.GetAttackPower().ToString() +
				"/HP:" + playerCombatStat.GetMaxHp().ToString() + "\n\n" +
				combatStat.GetCombat().GetType().Name.ToString() + "\n" +
				combatStat.GetCurrentPhase().ToString() + "\n" +
				combatResult.enemies[playLevel % 10].monsterGrade.ToString() + "_Lv." + combatResult.enemies[playLevel % 10].level.ToString() + "\n" +
				combatResult.enemies[playLevel % 10].monsterName + "\n" +
				"HP:" + combatResult.enemies[playLevel % 10].hp.ToString() + "\n" +
				"AP:" + combatResult.enemies[playLevel % 10].attackPower.ToString() + "\n" +
				"CRIT:" + combatResult.enemies[playLevel % 10].criticalAttackRate.ToString() + "/" + combatResult.enemies[playLevel % 10].criticalAttackFactor.ToString();
			
			testDebugStatLabel.text = log.ToString();
		}

	}
	
	/// <summary>
	/// Unity passes false when the app returns to the foreground. Only then, and only when no
	/// loading, deck, result or pause panel is open, the game is paused.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(loadingPanel.activeSelf == false && changeDeckPanel.activeSelf == false &&
			resultPanel.gameObject.activeSelf == false)
		{
			if(pause == false)
			{
				if(pausePanel.activeSelf == false && changeDeckPanel.activeSelf == false &&
					resultPanel.gameObject.activeSelf == false)
				{
					Pause();
				}
			}
		}
	}
	
	/// <summary>
	/// Hides the defence cut-scene panel.
	/// </summary>
	public void DefenceCutSceneEnd()
    {
        defenceCutScenePanel.SetActive(false);
    }


    /// <summary>
    /// Shown when the combat result brought an inserted gem, and hidden otherwise.
    /// </summary>
    public GameObject captureMonsterGem;
    public GemObject resultGem;

    /// <summary>
    /// Their UILocalize keys are switched to ED_PRACTICE_PAUSE in practice runs.
    /// </summary>
    public GameObject pauseMidLabelObj;
    public GameObject failMidLabelObj;


    /// <summary>
    /// Target of the UIButtonMessage wired in the combat result callback; it shows the awarded
    /// gem's details.
    /// </summary>
    private void OnClickGem()
    {
        ingamePanel.SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(resultGem.Gem);
    }

}
