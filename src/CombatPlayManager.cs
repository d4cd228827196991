/*
 * Base MonoBehaviour for the combat scenes that turns touch and mouse input into pad taps, slices
 * and misses, tracks combo, skill-point and time-bonus progress, and runs the shared
 * skill-activation and HP-display logic. Subclasses supply the per-stage Process* steps, the
 * damage and death handling and the pause hooks, while this class keeps the shared state they all
 * read: stageStatus, the pad list, the skill slots and the option lists. Input flows from
 * TouchCheck through the static touch table into TouchProcess, which hands off to pad methods,
 * TouchMasterActivate or MissTouched. A skill button press goes through SkillClicked, which saves
 * the current status and switches to SHOW_SKILL_EFFECT. ProcessShowSkillEffect then finishes the
 * activation over later frames and restores the saved status. Combo and skill-point changes are
 * applied only when integrity.IsIntegrityValue accepts the old and new values.
 */
using System.Collections.Generic;
using UnityEngine;





using Zenrilin.Model;
using Zenrilin.Ingame;
using System.Collections;
using System;
using LitJson;


using ICSharpCode.SharpZipLib.Zip;
using System.Security.AccessControl;

/// <summary>
/// Behaviour differs by concrete subclass through type tests on IngameManager and
/// RaidCombatManager, so a new subclass gets the non-IngameManager branches of nextEnemyEnter,
/// ResetSkill and CombatHelpPanelOff.
/// </summary>
public abstract class CombatPlayManager : MonoBehaviour {
	public abstract void Pause();
	public abstract void Resume();
	public abstract void PauseExit();
	public abstract void SetItemOption(string opt);
	public abstract void ReleaseItemOption(string opt);
	
	public abstract void ChangeDeck(DeckType type);
	
	public IngamePanel ingamePanel;
	public GameObject firstCombatHelperPanel;
	public GameObject normalHelpPanel;
	public SpecialPadTutorial specialPadHelpPanel;
	public GameObject helpButtons;
	/// <summary>
	/// Set by InitPadRadius and used as the unit for every touch tolerance below: 1.5 radii for
	/// taps, 2 radii for swipe starts and spawn spacing, square root of 2 radii for swipe lines, 3
	/// radii for TouchMaster and slice proximity.
	/// </summary>
	public float padRadius;
	[System.NonSerialized]
	public GameObject monsterAPIncrease;
	[System.NonSerialized]
	public GameObject nextMonsterPrefab;
	[System.NonSerialized]
	public GameObject babyMonsterPrefab;
	[System.NonSerialized]
	public float bgSpeed = 2f;
	protected GameObject windLeft;
	protected GameObject windRight;
	[System.NonSerialized]
	public float bgMoveAmount;

	[System.NonSerialized]
	public bool isTutorial;
	[System.NonSerialized]
	public bool timeStop;
	[System.NonSerialized]
	public bool smartAdvicePop;
	[System.NonSerialized]
	public bool smartAdvicePopEnd;
	[System.NonSerialized]
	public GameObject tutorialObject;
	[System.NonSerialized]
	public GameObject tutorialSkillEffectPrefab;

	public BgColorEffect bgColorEffect;
	
	protected bool loadEnd;
	protected bool wasCallCoroutineStageResult = false;
	protected bool winning;//해당 전투가 승리인지 확인하다.
	/// <summary>
	/// Starts true and is switched off once by PlayerHpSliding; nothing in this class sets it back
	/// to true.
	/// </summary>
	protected bool HpBarSlidingWait = true;

	#region STAGE_STATUS
	/// <summary>
	/// Current stage of the combat state machine; IsCombatPhase and IsCameraFollowPhase read it,
	/// and TouchCheck ignores pad input while it is LOADING.
	/// </summary>
	public StageStatus stageStatus;
	/// <summary>
	/// Status saved by SkillClicked before it switches to SHOW_SKILL_EFFECT; ProcessShowSkillEffect
	/// restores it once the skill fires.
	/// </summary>
	public StageStatus beforeStatus;
	/// <summary>
	/// Restored instead of beforeStatus when beforeStatus is itself SHOW_SKILL_EFFECT, so the stage
	/// never returns into the skill-effect state.
	/// </summary>
	public StageStatus secondBeforeStatus;
	[System.NonSerialized]
	public bool configBGM;
	[System.NonSerialized]
	public bool configSFX;
	[System.NonSerialized]
	public bool configVibrate;
	#endregion

	#region TIMER
	protected const float RESUME_WAIT_TIME = 2.8f;
	protected const float FAIL_WAIT_TIME = 3f;
	public GameObject timeWarningSprite;
	public UILabel combatTimeLabel;
	public UISlider timeBonusSlider;
	public GameObject timeBonusTitle;
	public GameObject timeBonusHighlight;
	protected bool timeBonusUsed = false;
	/// <summary>
	/// Grows alongside comboCount in AddComboCount and is compared against the 10/30/50/70/100
	/// time-bonus thresholds; ResetTimeBonusValue and TimeBonusSetting(false) zero it.
	/// </summary>
	protected int timeBonusCount = 0;
	protected float bonusTime;//timeBonusScroll이 가득차면 성장하되 시간이 지나면 점차 감소한다.
	/// <summary>
	/// Ceiling of bonusTime, from 0 to 5; it both drives the slider fill (value/5) and records
	/// which time-bonus tier has been reached, so each threshold in AddComboCount fires only once.
	/// </summary>
	protected int bonusTimeInt;
	protected float combatTime;//combat의 majorPhase 별 시간이며 감소하는 값이다.
	protected int combatTimeInt;
	/// <summary>
	/// These four colours are swapped onto combatTimeLabel by TimeBonusSetting, the bonus pair
	/// while the bonus is in use and the combat pair otherwise.
	/// </summary>
	protected readonly Color originCombatTimeColor = new Color(0.99607843f, 0.84313726f, 0);
	protected readonly Color originCombatTimeOutlineColor = new Color(0, 0, 0);
	protected readonly Color originBonusTimeColor = new Color(0.38431373f, 0.81960785f, 1);
	protected readonly Color originBonusTimeOutlineColor = new Color(0.28627452f, 0.32156864f, 1);
	protected float phaseTime = 0;//phase에 따라 감소하는 값이다.
	protected double ticInterval;//iceball등의 스킬 몇초간 지속등등을 감소하는 시간이다.
	protected double phaseInterval;
	protected float startTime = 1f;//DESTROY 상태로 가기 전에 Time.timeScale를 내리기 전에 잠시 시간을 두고 내려가서 느낌을 더 준다.
	protected float resumeWaitTime = RESUME_WAIT_TIME;
	protected int resumeWaitCount = 3;
	protected float failWaitTime = FAIL_WAIT_TIME;//Fail후 Delay 시간이다.
	protected float passiveActiveTimer = 0;// 힐 패시브를 위한 타이머이다.
	protected float autoCombatTime = 10f;
	#endregion

	/// <summary>
	/// Static touch table keyed by finger id, with the mouse using id 1. It is shared by every
	/// instance and keeps each touch's start position between the Began and Ended frames.
	/// </summary>
	private static Dictionary<int, IngameTouch> mTouches = new Dictionary<int, IngameTouch>();
	/// <summary>
	/// currentTouchID and currentTouch are set only while TouchCheck handles one touch and are
	/// reset to null afterwards. TouchProcess and TouchMasterActivate read currentTouch, so they
	/// depend on running inside that loop.
	/// </summary>
	public static int currentTouchID = -1;
	public static IngameTouch currentTouch = null;
	/// <summary>
	/// Slot (0 to 2) chosen in SkillClicked and read by ProcessShowSkillEffect to pick the skill to
	/// pre-animate and activate.
	/// </summary>
	protected int activateSkillIndex;
	[System.NonSerialized]
	public float preEffectTime = 1;
	[System.NonSerialized]
	public CombatStat combatStat;
	[System.NonSerialized]
	public CombatResult combatResult;
	/// <summary>
	/// Skill slots indexed 0 to 2; many loops here walk exactly three slots, so this list needs at
	/// least three entries.
	/// </summary>
	public List<ISkill> combatSkills = new List<ISkill>();
	public List<ISkill> monsterCombatSkills = new List<ISkill>();
	public List<ISkill> itemList = new List<ISkill>();

	#region Match3
	public Phase beforePhase;
	/// <summary>
	/// Board pads laid out six per row, matching GetPadPositionByIndex; InitPadRadius reads the
	/// first two entries.
	/// </summary>
	public List<Pad> padsList;
	public PadEffectManager padEffectManager;
	public bool padTouchPossible = false;
	[System.NonSerialized]
	public int amoebaPopCount = 0;
	[System.NonSerialized]
	public float amoebaAppearRate;
	[System.NonSerialized]
	public int movingPadPopCount = 0;
	[System.NonSerialized]
	public float movingPadAppearRate;
	#endregion


	#region Power
	#region Monster
	public GameObject MissileManager;
	#endregion
	#region Player
	public Camera camera3D;
	public Camera camera2D;
	public WarningScript warningSprite;
	public GameObject center;
	public GameObject topPanel;
	public GameObject bottomPanel;
	public GameObject padDisplayPanel;
	public GameObject loadingPanel;
	public UISlicedSprite loadingFadeSprite;
	public GameObject fadePanel;
	public GameObject fadePanel3D;
	public GameObject fadePanelForSkill;
	public Ingame_DeckSelectButton deckSelectButton;
	public GameObject changeDeckPanel;
	public DeckType currentDeckType = DeckType.MAIN;
	public List<Monster> playerDecks;
	public CustomUISlider playerHpBar;
	public WarningScript playerHpBarHighLight;
	public UILabel playerHpLabel;
	public GameObject playerHpEffect;
	protected Player player;
	protected Player oldPlayer;
	public PlayerCombatStat playerCombatStat;
	public GameObject playerBuffIconPanel;
	public GameObject playerDebuffIconPanel;
	public List<MonsterCard> playerMonster;
	public List<TweenPosition> playerCardTween;
	public ParticleSystem playerHealParticle;
	#endregion
	#endregion

	#region Raid
	#region Monster
	public CustomUISlider enemyHpBar;// 몬스터 Hp 바
	public WarningScript enemyHpBarHighLight;// 몬스터 Hp바를 강조하는 하이라이트
	public UILabel enemyHpLabel;//UI 체력 라벨
	public EnemyCombatStat enemyCombatStat;
	public GameObject enemyBuffIconPanel;
	public GameObject enemyDebuffIconPanel;
	public MonsterRage monsterRage;
	public GameObject monsterSkillNameSprite;
	public GameObject monsterSkillEffect;
	public GameObject monster2D;
	public MonsterMoveManager monsterMoveManager;
	public MonsterLauncher monsterLauncher;
	protected bool nextEnemyPoped;
	public int monsterPopupCount = 0;

	[System.NonSerialized]
	public bool isDeadMonster = false;
	[System.NonSerialized]
	public bool isMonsterPop = false;
	[System.NonSerialized]
	protected bool isNextEnemyInit = false;
	/// <summary>
	/// Only IngameManager stores the assigned value. For other subclasses any assignment, true or
	/// false, instead counts one more monster pop-up, grows the monster scale and plays the
	/// transform animation, while the getter keeps returning the unchanged field.
	/// </summary>
	public bool nextEnemyEnter
	{
		get
		{
			return this.nextEnemyPoped;
		}
		set
		{
			if(this is IngameManager)
			{
				nextEnemyPoped = value;
			}
			else
			{
				// The running count is passed to IncreaseScale; for example the third assignment
				// passes 3.
				monsterPopupCount = monsterPopupCount + 1;

				monsterMoveManager.IncreaseScale(monsterPopupCount);
				monster2D.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("essenseTransformStart", 0);

				// The completion callback is assigned, not added, so it replaces any other
				// handler; the comparison skips the assignment when this handler is already set.
				if (monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != EssenceDungeonMonsterHitEnd)
					monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = EssenceDungeonMonsterHitEnd;
				if(configSFX)
					AudioSource.PlayClipAtPoint(this.audioClipMonsterHit, transform.position);
			}
		}
	}

	/// <summary>
	/// Unhooks itself first so it runs only once per transform animation, then stops the animator
	/// and switches the monster back to its move loop.
	/// </summary>
	private void EssenceDungeonMonsterHitEnd(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		monster2D.GetComponent<tk2dSpriteAnimator>().Stop();
		monster2D.GetComponent<tk2dSpriteAnimator>().Play("essenseMove");
	}

	#endregion
	#region Pause
	public GameObject pausePanel;
	public GameObject pauseButton;
	public GameObject[] pauseSkillIcon;//  선택한 보유스킬 표시
	#endregion
	#region Speak
	protected bool isPause = false;
	public GameObject startMessage;//전투 시작 말풍선
	public GameObject roundSprite;		//중앙 대표보상 Sprite (5Stage마다)
	public UILabel roundTitleLabel;//raid일 경우에는 스팸 몇회 처치를 의미하며, essence일 경우에 현재 스팸 몇 단계 처치를 의미함 입니다.
	public UILabel roundLabel;//raid일 경우에는 ?회차 몬스터 처치를 의미하며, essence일 경우에는 (0/?)이 잔여 단계 입니다.
	public UILabel roundNumImageLabel;
	public UISprite rageSprite;//rage기술이 발동될때 띄워지는 rage 스프라이트
	public UISprite bossSprite;//BOSS MONSTER 스프라이트
	public GameObject resumeWaitCountDown;
	#endregion
	#region Bonus
	public int playLevel = 0;//플레이 하는 레벨 ( 현재 사용되어지지는 않으나 추후에 전투 레벨에 따라 보상을 변경하고자 만듬)
	protected int comboCount = 0;
	public UILabel comboLabel; //콤보 라벨
	protected Color originComboLabelColor;//원래 컬러
	public UISlider comboBonusSlider; //콤보보너스 슬라이더
	public ComboBonusHighlight comboBonusHighlight;
	public ComboBonusLabelScript comboBonusLabel;//콤보 보정 라벨
	public GameObject comboCenterHighlight;
	public UILabel comboHighlightLabel;
	#endregion
	#region Skill-list
	public List<string> skillOpt;// 스킬 적용상황
	public List<string> monsterSkillOpt;// 몬스터 스킬 적용 상황
	public UILabel skillPointLabel;//스킬카운트 라벨
	public GameObject skillPointHighlight;//스킬포인트 강조
	protected List<bool> enemyRageCheck;//몬스터 폭주 발동 확인
	protected bool isSkillEffectAnimationPlayed = false;//스킬을 착용하여 발동하여 사용될때 발동되는 애니메이션.
	protected int skillPoint = 0;//skill 포인트량
	public List<GameObject> skillButtons; // 3스킬 버튼
	public GameObject skillNameEffect; // 스킬이름을 띄우다 이펙트
	public UILabel skillNameEffectLabel;//스킬이름 띄우다 이펙트
	public bool reviveUsed = false; // 부활발동 됬는지를 체크하다.
	public List<string> itemOpt;
	#endregion
	#region Sounds
	public List<AudioClip> bgm; //bgm Repeat
	public AudioSource defeatCountDownSound;
	public AudioSource monsterAppearSound;
	public AudioSource uniqueMonsterAppearSound;
	public AudioClip audioClipMonsterHit;
	public AudioClip audioClipSkillButton;
	public List<AudioClip> ComboSound; // 콤보일때 나오는 사운드
	public List<AudioClip> HitSound; // 키릭터가 공격당했을때 나오는 사운드
	public AudioSource rageWarnSound; // 몬스터 폭주 사운드
	public AudioClip rageWarnSoundOneShot; // 몬스터 폭주 사운드 원샷
	public AudioClip resumeCountSound;//  게임 부활 사운드
	public AudioSource[] skillSound;//스킬 발동 4종류
	public AudioClip defenceCutSound;
	public AudioSource expCountSound;//경험치 올라가는 사운드
	public AudioSource countSoundForPaper;//떨어지는 단어 카운팅 사운드
	public AudioSource essenceBowlSound;//정수 그릇에 넣을때 사운드.
	public AudioSource timeWarnSound;
	public AudioClip timeBonusSound;
	protected List<AudioClip> tenUnitsComboSound;
	protected AudioClip startFightSound;
	protected AudioClip timeBonusActiveSound;
	#endregion

	public ParticleSystem monsterTailParticle;
	#endregion

	public GameObject failGem;
	public GameObject pauseGem;

	public CombatIntegrity integrity;

	public float collisionLength;
	protected bool autoCombat;         //패드 자동 방치
	public PhaseChangeSoundEffect phaseChangeSoundEffect;
	/// <summary>
	/// Counts what happens during one phase (fails, delay timeouts, special pads spawned and
	/// cleared) so that CheckSoundEffect can pick a praise clip when the phase changes. Init must
	/// run at the start of each phase to zero the counters.
	/// </summary>
	public class PhaseChangeSoundEffect {
		 public bool soundOn = false;
		 public Phase phase;
		 public int failCount;
		 public int delaytimeOutCount;
		 public int specialPadCount;
		 public int specialPadClear;
		 public CombatPlayManager gameManager;
	   public PhaseChangeSoundEffect()
		{
		}
		public void Init(bool on, Phase phase){
			soundOn = on;
			this.phase = phase;
			failCount = 0;
			delaytimeOutCount = 0;
			specialPadClear = 0;
			specialPadCount = 0; 
		}
		/// <summary>
		/// Builds a list of 1-based clip numbers and plays one of them from
		/// gameManager.tenUnitsComboSound at index number minus 1. Example: an ATTACK phase with no
		/// fails and 5 of 5 special pads cleared gives candidates {5, 7}; one is chosen at random,
		/// and choosing 7 plays the clip at index 6. LoadSound must have run first, because it
		/// fills that list and sets gameManager.
		/// </summary>
		public void CheckSoundEffect(){
			List<int> soundList = new List<int>();
			if(soundOn == true){
			   if(this.phase == Phase.ATTACK && failCount == 0 && delaytimeOutCount == 0)
				  soundList.Add(5);

				if(this.phase == Phase.DEFENCE && failCount == 0 && delaytimeOutCount == 0)
				  soundList.Add(4);

				// Exactly one mistake, counting fails and delay timeouts together, earns clip 3.
				if(failCount + delaytimeOutCount == 1)
				  soundList.Add(3);

				// Clearing every special pad earns clip 7 for 4 or 5 pads and clip 10 for 6 or
				// more; fewer than 4 special pads earns nothing here.
				if(specialPadCount == specialPadClear &&  specialPadCount >= 4 && specialPadCount < 6)
				  soundList.Add(7);
				if(specialPadCount == specialPadClear &&  specialPadCount >= 6)
				  soundList.Add(10);

				if(soundList.Count > 0){
				int selected = 0;
				if(soundList.Count > 1)
					selected = UnityEngine.Random.Range(0, soundList.Count);

				AudioSource.PlayClipAtPoint(gameManager.tenUnitsComboSound[soundList[selected] - 1], gameManager.transform.position);
				}
			}
			
		}
	}
	#region Function
	/// <summary>
	/// Per-stage steps that each subclass implements; which one runs depends on stageStatus in the
	/// subclass's own loop.
	/// </summary>
	protected abstract void ProcessLoading ();
	protected abstract void ProcessInitStage ();
	protected abstract void ProcessThrowBait ();
	protected abstract void ProcessInitEnemy ();
	protected abstract void ProcessPhase ();
	protected abstract void ProcessPhaseEndWait ();
	protected abstract void ProcessPhaseChange();
	protected abstract void ProcessDefeatMonster ();
	protected abstract void ProcessNextEnemy ();
	protected abstract void ProcessNextEnemyWait ();
	protected abstract void ProcessFinish ();
	protected abstract void ProcessRetryWait ();
	protected abstract void ProcessTutorial ();
	protected abstract void ProcessFail ();
	protected abstract void ProcessFailWait ();
	protected abstract void ProcessResumeCountDown ();

	protected abstract IEnumerator ProcessStageResult();
	protected abstract void LoadBundle ();
	public abstract void DamageToPlayer (bool isCritical, float damagePercent);
	public abstract void DamageToPlayer (int damage);
	public abstract void DamageToEnemy (bool isCritical);
	public abstract void DamageToEnemy (int damage);

  public abstract void DamageToEnemyNoEffect(int damage);

	protected abstract void PlayerDead ();
	protected abstract void MonsterDead ();
	public abstract void TutorialDamageToPlayer(int val);
	public abstract void TutorialDamageToEnemy(int val);
	public abstract void SetMaxComboToResult();
	
	/// <summary>
	/// Finishes a skill that SkillClicked started, over several calls that use Time.deltaTime, so
	/// it expects one call per frame. The first call starts the pre-effect and freezes missiles.
	/// Later calls count preEffectTime down, then unfreeze the missiles, restore the pads, activate
	/// the skill and return the stage to the saved status.
	/// </summary>
	protected void ProcessShowSkillEffect(){
		// While paused nothing advances, so the pre-effect countdown holds its value.
		if (!isPause) {
			if (!isSkillEffectAnimationPlayed) {//스킬을 착용하여 발동시 발동되는 애니메이션
				// Only skills that have a pre-effect freeze the missiles; the flag below is set
				// either way, so the next call goes on to the activation branch.
				if (combatSkills [activateSkillIndex].HavePreEffect ()) {//스킬애니메이션 ShowGuard같은 경우 preEffect가 있다
					combatSkills[activateSkillIndex].PlayPreEffect();//preEffect 애니메이션 실행
					padTouchPossible = false;

					//미사일,몬스터무기1,몬스터무기2 모두 멈춤
					foreach(GameObject m in monsterMoveManager.monsterMissileList){
						m.GetComponent<MonsterMissile>().Pause();
						m.GetComponent<ParticleSystem>().Pause();
					}

					foreach(GameObject m in monsterMoveManager.missileBreakAnimators){
						if(m.activeSelf)
							m.GetComponent<MissileBreakAnimator>().Pause();
					}

					foreach(GameObject m in monsterMoveManager.playerMissileList){
						if(m.activeSelf)
						{
							m.GetComponent<PlayerMissile>().Pause();
							m.GetComponent<ParticleSystem>().Pause();
						}
					}
				}
				isSkillEffectAnimationPlayed = true;
			} else {
				if (combatSkills [activateSkillIndex].HavePreEffect ()) {
					// Starting from 1, this keeps the pads locked for about one second of frames
					// before the skill fires.
					if (preEffectTime > 0) {
						if (padTouchPossible) {//다시 스킬 애니메이션과 같이 미사일,몬스터무기1,몬스터무기2를 동작시킬 수 있도록 설정한다.
							padTouchPossible = false;
						}
						preEffectTime -= Time.deltaTime;
					} 
					else {
						foreach(GameObject m in monsterMoveManager.monsterMissileList){
							m.GetComponent<MonsterMissile>().Resume();
							m.GetComponent<ParticleSystem>().Play();
						}
						
						foreach(GameObject m in monsterMoveManager.missileBreakAnimators){
							if(m.activeSelf)
								m.GetComponent<MissileBreakAnimator>().Resume();
						}
						
						foreach(GameObject m in monsterMoveManager.playerMissileList){
							if(m.activeSelf)
							{
								m.GetComponent<PlayerMissile>().Resume();
								m.GetComponent<ParticleSystem>().Play();
							}
						}
						
						// Undoes the ChangePadStatusToNone done in SkillClicked; it runs before
						// Activate so that the skill works on pads in their normal state.
						combatStat.GetCombat().ChangePadStatusToBefore ();
						// Reset here so that the next skill gets a full one-second pre-effect.
						preEffectTime = 1;
						combatSkills[activateSkillIndex].Activate();
						if (beforeStatus == StageStatus.SHOW_SKILL_EFFECT) {//DestroyMonster 전투를 시작하자 마자 Stage는 몬스터가 팝업을 함으로 변경된다 몬스터 팝업후 초기화된 스킬에 대해서 스킬애니메이션 이 들어오는데 이 상태일때는 몬스터가 나옴과 동시에 가장 처음으로 일어나는 스킬 애니메이션 을 실행한다. 이때는 스킬 애니메이션 에서 돌아갈때 해당 스테이지를 secondBeforeStatus로 지정한다.
							stageStatus = secondBeforeStatus;
						} else {
							stageStatus = beforeStatus;
						}
						padTouchPossible = true;
					}
				} else {
					// A skill without a pre-effect activates on the second call, with no countdown
					// and no missile freeze.
					combatStat.GetCombat().ChangePadStatusToBefore ();
					preEffectTime = 1;
					combatSkills[activateSkillIndex].Activate();
					if (beforeStatus == StageStatus.SHOW_SKILL_EFFECT) {
						stageStatus = secondBeforeStatus;
					} else {
						stageStatus = beforeStatus;
					}
					padTouchPossible = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the HPRegen passive roughly once per second: the timer is checked before it is
	/// advanced, so it fires once it passes 1 and is then zeroed. Each slot whose icon is
	/// skill_icon_30 heals buffEffectStat times max HP, capped at max. Example: max 1000, current
	/// 950, stat 0.1 gives 950 + 100 ≥ 1000, so HP becomes 1000 and healVal is 50.
	/// </summary>
	protected void ProcessPassiveActiveTimer(){
		if(passiveActiveTimer > 1){
			for (int i = 0; i < skillOpt.Count; i++) {//힐 패시브 추가 발동 시간
				if(skillOpt[i] == "HPRegen"){
					int healVal = 0;
					int index = 0;
					for(int j = 0; j < 3; j++){
						if(combatSkills[j].GetIconSpriteName() == "skill_icon_30"){
							if(GetPlayerCombatStat().GetCurrentHp(integrity) + combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp() < GetPlayerCombatStat().GetMaxHp()){
								GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetCurrentHp(integrity) + (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp()));
								healVal += (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp());
							}
							else{
								healVal += GetPlayerCombatStat().GetMaxHp() - GetPlayerCombatStat().GetCurrentHp(integrity);
								GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetMaxHp());
							}
							ShowPlayerHpLabel();
							// index remembers the last slot that produced a heal; its skillSound
							// is the one played.
							if (healVal > 0) {
								playerBuffIconPanel.SendMessage("ActivateBuffIconEffect" , combatSkills[j].GetIconSpriteName());
								index = j;
							}
						}
					}
					if(healVal > 0){
						playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect" , "+"+healVal.ToString());
						playerHpBarHighLight.Warning(1);
						if(configSFX)
							AudioSource.PlayClipAtPoint(combatSkills[index].skillSound, this.transform.position);
						playerHealParticle.Play();
					}
					// Stops after the first HPRegen entry so that duplicate option strings do not
					// heal twice in one tick.
					break;
				}
			}
			passiveActiveTimer = 0;
		}
		passiveActiveTimer += Time.deltaTime;
	}
	/// <summary>
	/// Must run before any PhaseChangeSoundEffect.CheckSoundEffect call, because it builds the
	/// praise clip list and creates that helper with its back-reference.
	/// </summary>
	protected void LoadSound(){
		tenUnitsComboSound = new List<AudioClip>();
		// Clip n (1 to 10) ends up at index n minus 1, which is the numbering CheckSoundEffect
		// relies on.
		for (int i = 1; i <= 10; i++ ) {
			tenUnitsComboSound.Add((AudioClip)Resources.Load("Sound/CombatSE/ComboSE/se_combo_" + i));
		}
	
		startFightSound = (AudioClip)Resources.Load("Sound/CombatSE/se_fight");
		this.timeBonusActiveSound = ((AudioClip)Resources.Load(string.Format("Sound/Voice/voice_bonustime")));
		
		phaseChangeSoundEffect = new PhaseChangeSoundEffect();
		phaseChangeSoundEffect.gameManager = this;
	}

	
	/// <summary>
	/// Spawns a floating "-value" damage label under the monster object; raid callers halve the
	/// scale to 0.05, and critical hits are recoloured.
	/// </summary>
	public void CreateMonsterDamageLabel(int val, bool isCritical, bool raidChangeScale = false){
		GameObject damageInfo = NGUITools.AddChild(monsterMoveManager.gameObject, (GameObject)Resources.Load("Ingame/Prefab/DamageLabel"));
		damageInfo.SendMessage("SetLabelText" , "-"+val.ToString());
		if(raidChangeScale){
			damageInfo.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
		}
		else{
			damageInfo.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		}
		damageInfo.transform.localPosition = new Vector3(0.00035f, -0.1134f, -0.188f);
		if (isCritical) {
			damageInfo.GetComponent<UILabel>().color = new Color(255,0.29296875f,0.29296875f,1);
		}
	}
	
	/// <summary>
	/// Creates the entry lazily with pressProcessed false and then returns the same object on later
	/// frames, which is how startPos survives from press to release.
	/// </summary>
	static public IngameTouch GetIngameTouch (int id) {
		IngameTouch touch = null;
		if (!mTouches.TryGetValue(id, out touch)) {
			touch = new IngameTouch();
			touch.pressProcessed = false;
			mTouches.Add (id, touch);
		}
		return touch;
	}
	
	/// <summary>
	/// Called on release so that the next press with the same id starts a fresh entry.
	/// </summary>
	static public void RemoveIngameTouch (int id) {
		mTouches.Remove(id);
	}

	/// <summary>
	/// Derives the tap radius from the first two pads' on-screen x distance. Example: pads at x 100
	/// and 230 give a radius of 65 and a collisionLength of 123.5. It needs at least two pads and
	/// an object tagged "2DCamera".
	/// </summary>
	protected void InitPadRadius(){
		padRadius = Mathf.Abs(padsList[1].GetOriginScreenPosition().x - padsList[0].GetOriginScreenPosition().x) / 2f;
		camera2D = GameObject.FindWithTag("2DCamera").GetComponent<Camera>();
		foreach(Pad p in padsList){
			collisionLength = padRadius * 1.9f;
		}
	}

	/// <summary>
	/// Per-frame input pump. With no touches the mouse is read as separate down and up events under
	/// id 1; otherwise every active touch is fed through TouchProcess with press and release flags
	/// taken from its phase.
	/// </summary>
	protected void TouchCheck () {
		if(padTouchPossible)
		{
			foreach(Pad p in padsList){
				p.UpdatePadScreenPos();//Screen UpdatePos. (패드의 포지션을 3D좌표를 기준으로 화면의 Screen좌표로 변환하다.
			}
		}
		int count = Input.touchCount;
		if (count == 0) {
			if (Input.GetMouseButtonDown(0)) {
				currentTouchID = 1;//arbitrary ID for the mouse 모바일 터치의 경우 새로 터치가 생길때마다 ID로 관리하여 지속성 터치여부를 파악한다.
				
				currentTouch = GetIngameTouch(currentTouchID);

				// On mouse down the flags are fixed to press only, so TouchProcess takes its press
				// branch.
				bool pressed = true;
				bool unpressed = false;

				if (pressed)
				{
					currentTouch.startPos = Input.mousePosition;
					currentTouch.pressProcessed = false;
				}
				
				currentTouch.currentPos = Input.mousePosition;
				if(padTouchPossible && stageStatus != StageStatus.LOADING)
				{
					TouchProcess(pressed, (unpressed && (!currentTouch.pressProcessed)?true:false));
				}

				currentTouch = null;
			}
			// On mouse up the release flag is passed without the pressProcessed filter used
			// elsewhere; TouchProcess applies that check itself in its release branch.
			if (Input.GetMouseButtonUp(0)) {
				currentTouchID = 1; 
				currentTouch = GetIngameTouch(currentTouchID);
				
				bool pressed = false;
				bool unpressed = true;
				
				currentTouch.currentPos = Input.mousePosition;

				if(padTouchPossible && stageStatus != StageStatus.LOADING)
				{
					TouchProcess(pressed, unpressed);
				}
				
				if (unpressed)
				{
					RemoveIngameTouch(currentTouchID);
				}

				currentTouch = null;
			}
			// Returning here means the mouse and touch paths never both run in the same frame.
			return;
		}//마우스일 경우 현재로서는 지속성 터치가 아닌 클릭만 가능하다 TouchPhase 와 Began 와 Ended를 통한 패드터치 여부를 파악한다. 추후 이 부분은 (pressed, unpressed)를 통하여 누르고 있는 부분에서 지속성 터치를 할 수 있게 변경할 수 있다. (EmptySlotController참고할 것.)
		
		for (int i = 0; i < Input.touchCount; ++i) {//모바일의 경우 touch 들은 터치가 시작되면 고유의 fingerId를 부여받고 하나의 터치 정보를 가잠 포인터로 가지고 아이디를 통하여 지속성 터치인지 확인한다.
			Touch touch = Input.GetTouch(i);
			currentTouchID = touch.fingerId;
			currentTouch = GetIngameTouch(currentTouchID);
			
			// Moved and Stationary phases are neither press nor release, so they only update
			// currentPos and the later delta.
			bool pressed = (touch.phase == TouchPhase.Began);
			bool unpressed = (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended);
			
			if (pressed) {
				currentTouch.startPos = touch.position;
				currentTouch.pressProcessed = false;
			}

			currentTouch.currentPos = touch.position;
			if(padTouchPossible && stageStatus != StageStatus.LOADING)
			{
				// A release is reported only when the press did not already consume the touch, so
				// a tap that cleared a pad is not also judged as a swipe.
				TouchProcess(pressed, (unpressed && (!currentTouch.pressProcessed)?true:false));
			}
			
			if (unpressed) {
				RemoveIngameTouch(currentTouchID);
			}

			currentTouch = null;
		}
	}
	
	/// <summary>
	/// Handles three cases: a press during normal play (tap a pad), a press in tutorial steps 20,
	/// 25 and 26, and a release that the press did not consume (slice, fallback tap or miss). It
	/// records in currentTouch.pressProcessed whether the press was used.
	/// </summary>
	private void TouchProcess(bool pressed, bool unpressed) {
		if(pressed && !isTutorial)
		{
			// Any collider hit along the ray from the 2D camera means the touch landed on
			// something else, so pad handling is skipped.
			Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				return;
			}
			// Only live pads are candidates; the list holds indexes into padsList.
			List<int> possibleTouchIndexes = new List<int>();
			for(int i = 0; i < padsList.Count; i++){
				if(!padsList[i].IsLive())
				{
					continue;
				}
				
				possibleTouchIndexes.Add(i);
			}

			bool isTouchMaster = false;
			for(int i = 0; i < skillOpt.Count; i++){//터치마스터 능력일 경우 미스터치 없이 가장 가까운 패드를 제거 할 수 있다.
				if(skillOpt[i] == "TouchMaster")
				{
					isTouchMaster = true;
					break;
				}
			}

			if(possibleTouchIndexes.Count > 0){
				List<float> distance = new List<float>();
				for(int i = 0; i < possibleTouchIndexes.Count; i++){
					// On a press, start and current positions are the same, so this midpoint is
					// simply the touch point.
					distance.Add(Vector3.Distance(padsList[possibleTouchIndexes[i]].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));//기존 노드가 생성되어 있는 현재 보이는 곳 중 touch한 영역의 중간에서 가까운 노드를 파악하다.
				}
				
				// nearNodeIndex indexes the candidate list, which is why the pad is reached
				// through possibleTouchIndexes[nearNodeIndex].
				int nearNodeIndex = 0;
				for(int i = 0; i < distance.Count; i++){
					if(distance[i] < distance[nearNodeIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
					{
						nearNodeIndex = i;
					}
				}
				
				if(distance[nearNodeIndex] < padRadius * 1.5f){//오차 범위 내 터치된 경우
					if(padsList[possibleTouchIndexes[nearNodeIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY){//잠시 터치할 수 없는 상태가 될때 해당상태 이전에 이미 PadList가 정리되는 상태기 때문에 이와 같은 분기를 상단에서 체크x
						if(isTouchMaster)
						{
							// TouchMaster skips the nearby-slice check and clears an area instead
							// of a single pad.
							currentTouch.pressProcessed = TouchMasterActivate(possibleTouchIndexes[nearNodeIndex]);
						}						
						else if(padsList[possibleTouchIndexes[nearNodeIndex]].padType != PadType.SLICE){
							// A tap is ignored while any live slice pad sits within three radii,
							// and pressProcessed stays false from Began, so the release is judged
							// as a swipe.
							if(!ExistOutDirectionSlicePad(possibleTouchIndexes[nearNodeIndex]))
							{
								currentTouch.pressProcessed = padsList[possibleTouchIndexes[nearNodeIndex]].ClearTouched(currentTouch.currentPos.x, currentTouch.currentPos.y);
							}
						}
						else{
							currentTouch.pressProcessed = false;//새롭게 SLICE 타입의 패드가 나온 것이기 때문에 PRESS가 비활성화됨을 의미한다.
						}
					} else if(isTouchMaster) { 
						currentTouch.pressProcessed = TouchMasterActivate(possibleTouchIndexes[nearNodeIndex]);
					}
				}
				else if(isTouchMaster){//터치마스터 상황에서 터치를 했으나 오차범위 내에 패드가 부재한 경우 중앙인 절반의 위치의 가깝나 노드를 파악하다.
					// Uses origin screen positions of all pads, dead ones included, so TouchMaster
					// always has a slot to target even when no live pad is near.
					List<float> distanceOri = new List<float>();
					for(int i = 0; i < padsList.Count; i++){
						distanceOri.Add(Vector3.Distance(padsList[i].GetOriginScreenPosition(), new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
					}
					int nearIndex = 0;
					for(int i = 0; i < distanceOri.Count; i++){
						if(distanceOri[i] < distanceOri[nearIndex]){
							nearIndex = i;
						}
					}
					currentTouch.pressProcessed = TouchMasterActivate(nearIndex);
				}
			}
		}
		else if(pressed && isTutorial)
		{
			// Tutorial presses count only in these steps, and they use the tutorial's step6Pads
			// instead of padsList.
			if(tutorialObject.GetComponent<CombatTutorial>().playStep == 20 || 
			   tutorialObject.GetComponent<CombatTutorial>().playStep == 25 || 
			   tutorialObject.GetComponent<CombatTutorial>().playStep == 26)
			{

				Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					return;
				}
				List<int> possibleTouchIndexes = new List<int>();
				for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++){
					if(!tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].IsLive())
					{
						continue;
					}
					
					possibleTouchIndexes.Add(i);
				}

				if(possibleTouchIndexes.Count > 0){
					List<float> distance = new List<float>();
					for(int i = 0; i < possibleTouchIndexes.Count; i++){
						distance.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[i]].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));//기존 노드가 생성되어 있는 현재 보이는 곳 중 touch한 영역의 중간에서 가까운 노드를 파악하다.
					}
					
					int nearNodeIndex = 0;
					for(int i = 0; i < distance.Count; i++){
						if(distance[i] < distance[nearNodeIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
						{
							nearNodeIndex = i;
						}
					}
					if(distance[nearNodeIndex] < padRadius * 1.5f){//오차 범위 내 터치된 경우
						if(tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[nearNodeIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY){//잠시 터치할 수 없는 상태가 될때 해당상태 이전에 이미 PadList가 정리되는 상태기 때문에 이와 같은 분기를 상단에서 체크x
							if(tutorialObject.GetComponent<CombatTutorial>().playStep == 25)
							{
								// Step 25 resolves a whole group at once: a pad below index 12
								// resolves pads 6 to 11, any other resolves 12 to the end.
								// Example: tapping pad 8 touches or slices pads 6 to 11.
								if (possibleTouchIndexes [nearNodeIndex] < 12) 
								{
									for (int i = 6; i < 12; i++) {
			                        	if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].padType != PadType.SLICE) {
				                            tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].Touched(currentTouch .currentPos.x, currentTouch .currentPos.y, true);
			                        	} else {
				                            tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].Sliced();
			                        	}
			                    	}
								}
								else
								{
									for (int i = 12; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++) {
			                        	if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].padType != PadType.SLICE) {
				                            tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].Touched(currentTouch .currentPos.x, currentTouch .currentPos.y, true);
			                        	} else {
				                            tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].Sliced();
			                        	}
			                    	}
								}
								currentTouch.pressProcessed = true;
							}
							else{
								if(tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[nearNodeIndex]].padType != PadType.SLICE)
								{
									if(!ExistOutDirectionSlicePad(possibleTouchIndexes[nearNodeIndex]))
									{
										currentTouch.pressProcessed = true;
										tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[nearNodeIndex]].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
									}
								}
								else{
									currentTouch.pressProcessed = false;//새롭게 SLICE 타입의 패드가 나온 것이기 때문에 PRESS가 비활성화됨을 의미한다.
								}
							} 
						}
					}
				}
			}
		}
		else if(unpressed && !currentTouch.pressProcessed)
		{
			if(!isTutorial)
			{
				// Direction comes from the whole gesture, start to release, and is matched against
				// each slice pad's direction.
				Direction direction = DirectionCheck(currentTouch.startPos.x, currentTouch.startPos.y, currentTouch.currentPos.x, currentTouch.currentPos.y);
				
				
				//거리 기반 가장 가까운 Slice 삭제
				List<float> distanceStartPos = new List<float>();
				// First check: if the pad nearest the swipe start is within two radii, is a slice
				// pad and faces the swipe direction, it is sliced at once.
				for (int i = 0; i < padsList.Count; i++) {
					distanceStartPos.Add(Vector3.Distance(padsList[i].screenPos, new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0)));
				}
				int nearIndexStartPos = 0;
				for (int i = 0; i < distanceStartPos.Count; i++) {
					if (distanceStartPos[i] < distanceStartPos[nearIndexStartPos]) {
						nearIndexStartPos = i;
					}
				}
				if (distanceStartPos[nearIndexStartPos] < padRadius * 2f) {
					if (padsList[nearIndexStartPos].padType == PadType.SLICE) {
						if (padsList[nearIndexStartPos].direction == direction) {
                    		padsList[nearIndexStartPos].Sliced();
							return;
						}
					}
				}

				// Distance from each pad centre to the closest point on the swipe segment, i.e.
				// how near the swipe line passed.
				List<float> distance = new List<float>();
				for(int i = 0; i < padsList.Count; i++){
					distance.Add(Vector3.Distance(Math3d.ProjectPointOnLineSegment(new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0), new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0), padsList[i].screenPos), padsList[i].screenPos));
				}
				
				List<int> sliceTypeIndexes = new List<int>();
				for (int i = 0; i < padsList.Count; i++) {
					if (padsList[i].padType == PadType.SLICE) {
						if (padsList[i].direction  == direction) {
							sliceTypeIndexes.Add(i);
						}
					}				
				}
				
				// A slice pad qualifies when the line passed within about 1.41 radii; for radius
				// 65 that is about 91.9 px.
				List<int> possibleSliceTypeIndexes = new List<int>();
				for (int i = 0; i < sliceTypeIndexes.Count; i++) {
					if (distance[sliceTypeIndexes[i]] < padRadius * Mathf.Sqrt(2f)) {
						possibleSliceTypeIndexes.Add(sliceTypeIndexes[i]);
					}
				}
				
				if (possibleSliceTypeIndexes.Count > 0) {
					// Sorted by distance from the swipe start, so only the matching slice pad
					// nearest to where the finger began is sliced.
					possibleSliceTypeIndexes.Sort(delegate(int a, int b) {
						return distanceStartPos[a] > distanceStartPos[b] ? 1 : distanceStartPos[a] == distanceStartPos[b] ? 0 : -1;
					});
					padsList[possibleSliceTypeIndexes[0]].Sliced();
					return;
				}

				//허공 친 거 체크
				if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 2 * padRadius) {
					// Reached only for short movements, under two radii (130 px for radius 65).
					// Longer swipes that matched no slice pad end without a miss.
					Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit)) {
						return;
					}				
					//패드 중앙 터치 체크
					List<int> possibleTouchIndexes = new List<int>();
					// Fallback tap on release: a live pad in POSSIBLE_TOUCH_DELAY within 1.5 radii
					// of the gesture midpoint is cleared.
					for(int i = 0; i < padsList.Count; i++){
						if(!padsList[i].IsLive())
						{
							continue;
						}					
						possibleTouchIndexes.Add(i);
					}			
					if(possibleTouchIndexes.Count > 0){
						List<float> distanceCenter = new List<float>();
						for(int i = 0; i < possibleTouchIndexes.Count; i++){
							distanceCenter.Add(Vector3.Distance(padsList[possibleTouchIndexes[i]].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
						}						
						int nearNodeIndex = 0;
						for(int i = 0; i < distanceCenter.Count; i++){
							if(distanceCenter[i] < distanceCenter[nearNodeIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
							{
								nearNodeIndex = i;
							}
						}						
						if(distanceCenter[nearNodeIndex] < padRadius * 1.5f){//오차 범위 내 터치된 경우
							if(padsList[possibleTouchIndexes[nearNodeIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY){
								padsList[possibleTouchIndexes[nearNodeIndex]].ClearTouched(currentTouch.currentPos.x, currentTouch.currentPos.y);
								return;
							}
						}
					}
					
					//패드 중앙 터치 아닐 경우
					for(int i = 0; i < padsList.Count; i++){
						// The first pad that is not live supplies the index for MissTouched, which
						// uses it only for the miss sound; if every pad is live, no miss is
						// recorded.
						if(padsList[i].IsLive())
						{
							continue;
						}						
						MissTouched(i, currentTouch.currentPos.x, currentTouch.currentPos.y);
						return;
					}				
				}
			}
			else
			{
				// Each tutorial step accepts only its scripted gesture and uses fixed pixel
				// thresholds instead of padRadius.
				switch (tutorialObject.GetComponent<CombatTutorial>().playStep) {//패드 단순 삭제 체크
				case 5:
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100)
					{
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}
						float distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(distanceCenter < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
						}
					}
					break;
				case 6:
					// Step 6 needs a swipe longer than 20 px in the pad's direction with its
					// midpoint within 292.5 px of the pad.
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) > 20f) {
						float distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0));
						Direction direction = DirectionCheck(currentTouch.startPos.x, currentTouch.startPos.y, currentTouch.currentPos.x, currentTouch.currentPos.y);
						if (tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].direction  == direction) {
							if (distanceCenter < 292.5f) {
								tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].Sliced();
							}
						} 
					}
					break;
				case 7:
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100)
					{
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}

						float distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(distanceCenter < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
						}
					}
					break;
				case 8:
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100)
					{
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}
						
						float distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[3].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(distanceCenter < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[3].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
							return;
						}
						// Step 8 tests pads 3, 0 and 2 in that order, and the first one within 100
						// px is touched.
						distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(distanceCenter < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
							return;
						}
						distanceCenter = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(distanceCenter < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
							return;
						}						
					}
					break;
				case 13:
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100)
					{
						//줄 체크
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}
						// The 6 is only an initial capacity; the list length follows the loop.
						List<float> distance = new List<float>(6);
						for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step4Pads.Count; i++){
							distance.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step4Pads[i].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0)));//기존 노드가 생성되어 있는 현재 보이는 곳 중 touch한 영역의 중간에서 가까운 노드를 파악하다.
						}
						int nearIndex = 0;
						for(int i = 0; i < distance.Count; i++){
							if(distance[i] < distance[nearIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
							{
								nearIndex = i;
							}
						}
						tutorialObject.GetComponent<CombatTutorial>().step4Pads[nearIndex].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
					}
					break;
				case 19:

					if (Mathf.Sqrt(currentTouch.delta.x*currentTouch.delta.x + currentTouch.delta.y*currentTouch.delta.y) < 100)
					{
						//줄 체크
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}
						List<float> distance = new List<float>(6);
						for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step4Pads.Count; i++){
							distance.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step5Pads[i].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0)));//기존 노드가 생성되어 있는 현재 보이는 곳 중 touch한 영역의 중간에서 가까운 노드를 파악하다.
						}
						int nearIndex = 0;
						for(int i = 0; i < distance.Count; i++){
							if(distance[i] < distance[nearIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
							{
								nearIndex = i;
							}
						}
						tutorialObject.GetComponent<CombatTutorial>().step5Pads[nearIndex].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
					}
					break;
				}
				
				// This second switch runs after the first; steps 21 to 24 do nothing on release,
				// and steps 20, 25 and 26 repeat the normal release logic on step6Pads.
				switch(tutorialObject.GetComponent<CombatTutorial>().playStep)
				{
				case 21:{
					
					break;
				}
				case 22: {
				
					break;
				}
				
				case 23: {
								
					break;
				}
				case 24: {

					break;
				}
				case 20:
				case 25:
				case 26:{
					//거리 기반 가장 가까운 Slice 삭제
					Direction direction = DirectionCheck(currentTouch.startPos.x, currentTouch.startPos.y, currentTouch.currentPos.x, currentTouch.currentPos.y);
					List<float> distanceStartPos = new List<float>();
					for (int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++) {
						distanceStartPos.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].screenPos, new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0)));
					}
					int nearIndexStartPos = 0;
					for (int i = 0; i < distanceStartPos.Count; i++) {
						if (distanceStartPos[i] < distanceStartPos[nearIndexStartPos]) {
							nearIndexStartPos = i;
						}
					}
					if (distanceStartPos[nearIndexStartPos] < padRadius * 2f) {
						if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[nearIndexStartPos].padType == PadType.SLICE) {
							if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[nearIndexStartPos].direction  == direction) {
								tutorialObject.GetComponent<CombatTutorial>().step6Pads[nearIndexStartPos].Sliced();
								return;
							}
						}
					}
					
					List<float> distance = new List<float>();
					for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++){
						distance.Add(Vector3.Distance(Math3d.ProjectPointOnLineSegment(new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0), new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0), padsList[i].screenPos), padsList[i].screenPos));
					}
					
					List<int> sliceTypeIndexes = new List<int>();
					for (int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++) {
						if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].padType == PadType.SLICE) {
							if (tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].direction  == direction) {
								sliceTypeIndexes.Add(i);
							}
						}				
					}
					
					List<int> possibleSliceTypeIndexes = new List<int>();
					for (int i = 0; i < sliceTypeIndexes.Count; i++) {
						if (distance[sliceTypeIndexes[i]] < padRadius * Mathf.Sqrt(2f)) {
							possibleSliceTypeIndexes.Add(sliceTypeIndexes[i]);
						}
					}
					
					if (possibleSliceTypeIndexes.Count > 0) {
						possibleSliceTypeIndexes.Sort(delegate(int a, int b) {
							return distanceStartPos[a] > distanceStartPos[b] ? 1 : distanceStartPos[a] == distanceStartPos[b] ? 0 : -1;
						});
						tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleSliceTypeIndexes[0]].Sliced();
						return;
					}
					
					//허공 친 거 체크
					if (Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 2 * padRadius) {
						Ray ray = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit))
						{
							return;
						}				
						//패드 중앙 터치 체크
						List<int> possibleTouchIndexes = new List<int>();
						for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step6Pads.Count; i++){
							if(!tutorialObject.GetComponent<CombatTutorial>().step6Pads[i].IsLive())
							{
								continue;
							}					
							possibleTouchIndexes.Add(i);
						}			
						if(possibleTouchIndexes.Count > 0){
							List<float> distanceCenter = new List<float>();
							for(int i = 0; i < possibleTouchIndexes.Count; i++){
								distanceCenter.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[i]].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
							}						
							int nearNodeIndex = 0;
							for(int i = 0; i < distanceCenter.Count; i++){
								if(distanceCenter[i] < distanceCenter[nearNodeIndex])//touch한 영역의 중간에서 가까운 노드를 파악하다.
								{
									nearNodeIndex = i;
								}
							}						
							if(distanceCenter[nearNodeIndex] < padRadius * 1.5f){//오차 범위 내 터치된 경우
								if(tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[nearNodeIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY){
									tutorialObject.GetComponent<CombatTutorial>().step6Pads[possibleTouchIndexes[nearNodeIndex]].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y, false);
									return;
								}
							}
						}					
					}
					break;
				}
				}
				
				
			}
		}
	}
		
	/// <summary>
	/// Classifies a swipe by the unsigned angle between +x and the swipe vector, and by the
	/// start-minus-end offsets in screen pixels. Angles strictly between 45 and 135 degrees are
	/// vertical: an offsetY below 20 is UP, above 20 is DOWN. Example: from (100,100) to (100,300),
	/// theta is 90 and offsetY is -200, so UP. An offsetY of exactly 20, or an angle of exactly 45
	/// or 135, yields NONE.
	/// </summary>
	private Direction DirectionCheck (float sx, float sy, float ex, float ey) {
		int offsetX = Mathf.RoundToInt(sx - ex);
		int offsetY = Mathf.RoundToInt(sy - ey);
		
		Vector3 a = new Vector3(1, 0, 0);
		Vector3 b = new Vector3(ex - sx, ey - sy, 0);
		float theta = Vector3.Angle(a, b);	
		
		if (offsetY < 20 && theta > 45 && theta < 135) {
			return Direction.UP;
		}
		if (offsetY > 20 && theta > 45 && theta < 135) {
			return Direction.DOWN;
		}
		// LEFT needs the end at least 21 px left of the start, while RIGHT below accepts any
		// offsetX under 30.
		if (offsetX > 20 && theta > 135) {
			return Direction.LEFT;
		}
		if (offsetX < 30 && theta < 45) {
			return Direction.RIGHT;
		}
		return Direction.NONE;
	} 

	/// <summary>
	/// Fills the HP bar with current/max HP. With HPBoost active, slots with skill_icon_18 or
	/// skill_icon_42 add a bonus suffix. Example: stat 0.2 and original HP 1000 show "(+200)"; in a
	/// raid skill_icon_42 also adds dotDamageMultiply, so 0.2 + 0.1 shows "(+300)". The last
	/// matching slot's value wins.
	/// </summary>
	public void ShowPlayerHpLabel(){
		playerHpBar.sliderValue = (float)playerCombatStat.GetCurrentHp(integrity) / (float)playerCombatStat.GetMaxHp();
		bool isHpZone = false;
		int presentHpBonus = 0;
		for(int i = 0; i < skillOpt.Count; i++){
			if(skillOpt[i] == "HPBoost"){
			
				for(int j = 0; j < 3; j++){
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_18")// HP Zone
					{
						isHpZone = true;
						presentHpBonus = Mathf.RoundToInt((float)combatSkills[j].combatSkill.buffEffectStat * combatSkills[j].GetOriginHp());
					}
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_42")// HP Zone
					{
						isHpZone = true;
						if(this is RaidCombatManager)
							presentHpBonus = Mathf.RoundToInt((float)(combatSkills[j].combatSkill.buffEffectStat + combatSkills[j].combatSkill.dotDamageMultiply) * combatSkills[j].GetOriginHp());
						else
							presentHpBonus = Mathf.RoundToInt((float)combatSkills[j].combatSkill.buffEffectStat * combatSkills[j].GetOriginHp());
					}
					
				}
			}
		}
		if(!isHpZone)
			playerHpLabel.text = playerCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + playerCombatStat.GetMaxHp().ToString("N0");
		else
			playerHpLabel.text = playerCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + playerCombatStat.GetMaxHp().ToString("N0") + "(+"+presentHpBonus.ToString("N0")+")";
		playerHpLabel.gameObject.SetActive(true);
	}
	public void ShowEnemyHpLabel(){
		enemyHpBar.sliderValue = (float)enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp();
		enemyHpLabel.text = enemyCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + enemyCombatStat.GetMaxHp().ToString("N0");
		enemyHpLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// One-way switch: after the first call the flag stays false.
	/// </summary>
	public void PlayerHpSliding(){
		if(HpBarSlidingWait)
		{
			HpBarSlidingWait = false;
		}
	}
	
	/// <summary>
	/// Heals first, using the combo count from before this addition. Then it adds count to
	/// comboCount and timeBonusCount when integrity accepts, awards skill points on exact
	/// milestones, updates the combo slider and sounds, and climbs the time-bonus tiers. Example:
	/// going from 9 to 10 awards 1 skill point but heals nothing; the heal first applies on the
	/// call made at 10.
	/// </summary>
	public void AddComboCount(int count){
		int comboVal = count;
		for(int i = 0; i < skillOpt.Count; i++){
			// HealCombination fires on every call once the combo reaches 10; the break applies it
			// only once per call.
			if(skillOpt[i] == "HealCombination" && comboCount >= 10){
				int healVal = 0;
				int index = -1;
				if(!isTutorial){		
					// Heals from all skill_icon_31 slots are summed and then capped at max HP, and
					// healVal is reduced to the amount actually restored.
					for(int j = 0; j < 3; j++){
						if(combatSkills[j].GetIconSpriteName() == "skill_icon_31"){
							healVal += (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp());
							index = j;
						}
					}
					if(playerCombatStat.GetCurrentHp(integrity) + healVal < playerCombatStat.GetMaxHp()){
						playerCombatStat.SetCurrentHp(integrity, playerCombatStat.GetCurrentHp(integrity) + healVal);
					}
					else{
						healVal = playerCombatStat.GetMaxHp() - playerCombatStat.GetCurrentHp(integrity);
						playerCombatStat.SetCurrentHp(integrity, playerCombatStat.GetMaxHp());	
					}
				}
				else{
					// The tutorial only shows a random 1 to 9 heal without changing HP and uses
					// slot 2's sound.
					healVal = UnityEngine.Random.Range(1,10);
					index = 2;
				}
				if(healVal > 0){
					playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect" , "+"+healVal.ToString());
					playerBuffIconPanel.SendMessage("ActivateBuffIconEffect" , "skill_icon_31");
					playerHealParticle.Play();
					playerHpBarHighLight.Warning(1);
					if(configSFX)
						AudioSource.PlayClipAtPoint(combatSkills[index].skillSound, this.transform.position);
				}
				comboLabel.color = new Color(255,0,0,255);
				if(!isTutorial)
				{
					ShowPlayerHpLabel();
				}
				else
				{
					tutorialObject.GetComponent<CombatTutorial>().ShowPlayerHp();
				}
				break;
			}
		}

		// If integrity rejects the new value, neither counter changes, but the milestone, slider
		// and sound code below still runs on the unchanged count.
		if(integrity.IsIntegrityValue("CB", comboCount, comboCount + comboVal)){
			
			comboCount += comboVal;
			timeBonusCount += comboVal;	
		}

		// Milestones: 5 and 10 give 1 point, 15 and 20 give 2, 25 gives 3, and every multiple of
		// 10 from 30 gives 5. They are exact matches, so jumping from 4 to 6 skips the award for
		// 5.
		if(comboCount == (5) || comboCount == (10)){
			comboBonusHighlight.Highlighting();
			skillPointHighlight.SetActive(true);
			AddSkillCount(1);
		}
		else if(comboCount == (15) || comboCount == (20)){
			comboBonusHighlight.Highlighting();
			skillPointHighlight.SetActive(true);
			AddSkillCount(2);
		}
		else if(comboCount == (25)){
			comboBonusHighlight.Highlighting();
			skillPointHighlight.SetActive(true);
			AddSkillCount(3);
		}
		else if(comboCount >= (30) && comboCount % (10) == 0){
			comboBonusHighlight.Highlighting();
			skillPointHighlight.SetActive(true);
			AddSkillCount(5);
		}
		
		// Slider fill within the current band of 5 (of 10 from 30 on). Example: 7 gives 1 - 3/5 =
		// 0.4, 33 gives 1 - 7/10 = 0.3, and 40 drops back to 0.
		if(comboCount < 5)
		{
			comboBonusSlider.sliderValue = 1 - (5 - comboCount) / 5f;
		}
		else if(comboCount >= 5 && comboCount < 10)
		{
			comboBonusSlider.sliderValue = 1 - (10 - comboCount) / 5f;
		}
		else if(comboCount >= 10 && comboCount < 15)
		{
			comboBonusSlider.sliderValue = 1 - (15 - comboCount) / 5f;
		}
		else if(comboCount >= 15 && comboCount < 20)
		{
			comboBonusSlider.sliderValue = 1 - (20 - comboCount) / 5f;
		}
		else if(comboCount >= 20 && comboCount < 25)
		{
			comboBonusSlider.sliderValue = 1 - (25 - comboCount) / 5f;
		}
		else if(comboCount >= 25 && comboCount < 30)
		{
			comboBonusSlider.sliderValue = 1 - (30 - comboCount) / 5f;
		}
		else
		{
			comboBonusSlider.sliderValue = 1 - (10 - comboCount % 10) / 10f;
		}
		
		// At each multiple of 10 from 10 upward a combo sound always plays; at the two counts
		// after it a sound plays with a 50% chance.
		if(configSFX && comboCount >= 10 && comboCount % 10 < 3)
		{
			if(comboCount % 10 == 0){
				AudioSource.PlayClipAtPoint(ComboSound[UnityEngine.Random.Range(0, ComboSound.Count)], this.transform.position);
			}
			else if(UnityEngine.Random.Range(0, 2) == 0){
				AudioSource.PlayClipAtPoint(ComboSound[UnityEngine.Random.Range(0, ComboSound.Count)], this.transform.position);
			}
		}

		// Tiers advance one step at a time because each needs the previous bonusTimeInt, but the
		// checks run in sequence, so one call can climb several tiers. Example: timeBonusCount 35
		// with tier 0 goes to 1 and then to 2 in the same call.
		if(timeBonusSlider != null && combatTimeInt != 0)
		{
			if (timeBonusCount >= 10 && bonusTimeInt == 0){
				AddTimeBonus(1);
			} 
			if(timeBonusCount >= 30 && bonusTimeInt == 1){
				AddTimeBonus(2);
			}
			if (timeBonusCount >= 50  && bonusTimeInt == 2) {
				AddTimeBonus(3);
			} 
			if(timeBonusCount >= 70 && bonusTimeInt == 3){
				AddTimeBonus(4);
			}
			if (timeBonusCount >= 100 && bonusTimeInt == 4) {
				AddTimeBonus(5);
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = true;
			}
		}
		comboLabel.text = comboCount.ToString();
	
		// From a combo of 50 the background effect is triggered again on every call.
		if(bgColorEffect != null)
		{
			if(comboCount >= 50)
			{
				bgColorEffect.PlayColorEffect();
			}
		}
		if(!isTutorial)
		{
			SetMaxComboToResult();
		}
	}
	
	/// <summary>
	/// Sets the tier directly; the slider shows tier/5, so tier 3 fills it to 0.6.
	/// </summary>
	private void AddTimeBonus(float time)
	{
		bonusTime = time;
		bonusTimeInt = Mathf.CeilToInt(bonusTime);
		timeBonusSlider.sliderValue = (float)bonusTimeInt /5f;
		timeBonusHighlight.gameObject.SetActive(true);
		if(configSFX)
			AudioSource.PlayClipAtPoint(resumeCountSound, this.transform.position);
	}
	
	/// <summary>
	/// use=true marks the bonus as in use and swaps the labels to bonus mode. use=false clears the
	/// tier and counters only if a bonus had been in use, then restores combat mode. Round labels
	/// and the bonus title are shown or hidden opposite to each other.
	/// </summary>
	protected void TimeBonusSetting(bool use, bool tweenReset) {		
		if (use) {
			timeBonusUsed  = true;
			if (tweenReset && configSFX)
				AudioSource.PlayClipAtPoint(this.timeBonusActiveSound, this.transform.position);
		}
		else if (timeBonusUsed) {
			ResetTimeBonusValue();
			timeBonusCount = 0;
			timeBonusUsed = false;
		}

		if (roundTitleLabel != null) {
			roundTitleLabel.gameObject.SetActive(!use);
		}
		if (roundLabel != null) {
			roundLabel.gameObject.SetActive(!use);
		}
		if (timeBonusTitle != null) {
			timeBonusTitle.SetActive(use);
		}
		combatTimeLabel.color = use ? originBonusTimeColor : originCombatTimeColor;
		combatTimeLabel.effectColor = use ? originBonusTimeOutlineColor : originCombatTimeOutlineColor;
		
		//TweenReset
		if (timeBonusSlider != null && tweenReset) {
			timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
			timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = false;
		}
	}
	
	public void SkillPointHighLightEnd(){
		skillPointHighlight.SetActive(false);
	}
	
	/// <summary>
	/// The combo is zeroed only if integrity accepts, but the slider, colour and text are reset
	/// regardless, and the label shows whatever count remains.
	/// </summary>
	public void InitComboCount(){
		//콤보 초기화
	    if(integrity.IsIntegrityValue("CB", comboCount , 0)) {
			comboCount = 0;
		}
		comboBonusSlider.sliderValue = 0f;
		comboLabel.color = originComboLabelColor;
		comboLabel.text = comboCount.ToString();
		
		if(timeBonusSlider != null && combatTimeInt != 0)
			ResetTimeBonusValue();		
	}
	
	/// <summary>
	/// Ceiling of 0 is 0, so the tier, slider fill and pulse tween are all cleared.
	/// </summary>
	public void ResetTimeBonusValue(){
		timeBonusCount = 0;
		bonusTime = 0f;
		bonusTimeInt = Mathf.CeilToInt(bonusTime);
		timeBonusSlider.sliderValue = (float)bonusTimeInt/ 5f;
		timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
		timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = false;
	}
	
	/// <summary>
	/// Returns 0 instead of the stored count when integrity reports a mismatch; GetSkillPoint below
	/// follows the same rule.
	/// </summary>
	public int GetComboCount(){
		if(integrity.IsRightValue("CB" , comboCount))
		{
			return comboCount;
		}
		else
			return 0;
	}
	
	protected void ResetSkillCount(){
		if(integrity.IsIntegrityValue("SP", skillPoint, 0))
		{
			skillPoint = 0;
			skillPointLabel.text = skillPoint.ToString();
		}
	}

	/// <summary>
	/// CountBonus adds 1 per active skill_icon_22 slot and shows a "+n" label. Example: count 2
	/// with one active slot adds 3. The label is set directly when the award is under 20, otherwise
	/// it counts up with the label animation.
	/// </summary>
	public void AddSkillCount(int count){
		int skillVal = count;
		for(int i = 0; i < skillOpt.Count; i++){
			if(skillOpt[i] == "CountBonus"){
				for(int j = 0; j < 3; j++){
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_22" && combatSkills[j].IsActive())
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect" , "skill_icon_22") ;
						skillVal += 1;		
						if(configSFX)
							AudioSource.PlayClipAtPoint(combatSkills[j].skillSound, this.transform.position);
					}
				}
				GameObject gobj = NGUITools.AddChild(padDisplayPanel, (GameObject)Resources.Load("Ingame/Skill/HPToSkillCountEffectLabel"));
				gobj.transform.localScale = new Vector3(30f, 30f, 30f);
				gobj.transform.Translate(-0.6f, -0.7f, -2f);
				gobj.SendMessage("SetLabelText" , "+"+skillVal.ToString());
				skillPointHighlight.SetActive(true);
			}
		}
		if(integrity.IsIntegrityValue("SP", skillPoint, skillPoint + skillVal))
		{
			skillPoint += skillVal;
		}

		if(skillVal < 20)
		{
			skillPointLabel.text = skillPoint.ToString();
		}
		else
		{
			skillPointLabel.gameObject.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, skillPoint, 0, 0.5f);	
		}
	}
	/// <summary>
	/// The label is refreshed even when integrity rejects the change, so it then shows the
	/// unchanged value.
	/// </summary>
	public void DecreaseSkillCount(int count){
		if(integrity.IsIntegrityValue("SP", skillPoint, skillPoint - count))
		{
			skillPoint -= count;
		}
		skillPointLabel.text = skillPoint.ToString();
	}
	public int GetSkillPoint(){
		if(integrity.IsRightValue("SP" , skillPoint))
			return skillPoint;
		else
			return 0;
	}
	public void Skill1ButtonClick(){
		SkillClicked(0);
	}
	public void Skill2ButtonClick(){
		SkillClicked(1);
	}
	public void Skill3ButtonClick(){
		SkillClicked(2);
	}
	
	/// <summary>
	/// Accepted only when not paused, both sides alive and in a combat phase. The other two slots
	/// are next1 and next2, for example slot 2 gives 0 and 1. A slot whose activate type matches
	/// the clicked one (not NONE) gets the clicked skill's full cooldown; otherwise it gets the
	/// global cooldown.
	/// </summary>
	protected void SkillClicked(int slotNum){
		int next1 = (slotNum + 1) % 3;
		int next2 = (slotNum + 2) % 3;
		if (!isPause&&playerCombatStat.GetCurrentHp(integrity) > 0 && enemyCombatStat.GetCurrentHp(integrity) > 0 && IsCombatPhase()){
			playerCardTween[slotNum].Reset();
			playerCardTween[slotNum].Play(true);
			playerCardTween[slotNum].gameObject.GetComponent<TweenScale>().Reset();
			playerCardTween[slotNum].gameObject.GetComponent<TweenScale>().Play(true);
			DecreaseSkillCount(combatSkills[slotNum].GetRequireComboCount());
			if(configSFX)
				AudioSource.PlayClipAtPoint(audioClipSkillButton, transform.position, 0.5f);
			skillButtons[slotNum].GetComponent<SkillButtonScript>().StartCool();
			if(combatSkills[slotNum].skillActivateType != SkillActivateType.NONE && combatSkills[slotNum].skillActivateType == combatSkills[next1].skillActivateType){
				skillButtons[next1].GetComponent<SkillButtonScript>().StartCool(combatSkills[slotNum].GetCoolTime());
			}else{
				skillButtons[next1].GetComponent<SkillButtonScript>().StartGlobalCool();
			}
			
			if(combatSkills[slotNum].skillActivateType != SkillActivateType.NONE && combatSkills[slotNum].skillActivateType == combatSkills[next2].skillActivateType){
				skillButtons[next2].GetComponent<SkillButtonScript>().StartCool(combatSkills[slotNum].GetCoolTime());
			} else {
				skillButtons[next2].GetComponent<SkillButtonScript>().StartGlobalCool();
			}
			
			// A click during an ongoing effect keeps the originally saved status and does not
			// reset the pads a second time.
			if (stageStatus != StageStatus.SHOW_SKILL_EFFECT) {
				beforeStatus = stageStatus;
				combatStat.GetCombat().ChangePadStatusToNone();
			}
			
			stageStatus = StageStatus.SHOW_SKILL_EFFECT;
			activateSkillIndex = slotNum;
			isSkillEffectAnimationPlayed = false;
		}
	}

	/// <summary>
	/// Active skills are always deactivated and stripped of passives; inactive ones are cleared,
	/// with their used mark removed, only when removePassive is true.
	/// </summary>
	protected void ResetSkill(bool removePassive){
		for(int i = 0; i < combatSkills.Count; i++){
			if(combatSkills[i].IsActive())
			{
				combatSkills[i].DeActivate();
				combatSkills[i].RemovePassive();
			}
			else if(removePassive)//다시 스킬을 장착하여 전투가 가능할 경우 removePassive를 이용하여 스킬을 초기화 해 줄 수 있도록 한다.
			{
				combatSkills[i].RemovePassive();
				skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOff();
			}
		}
		if(this is IngameManager)
		{
			monsterRage.ResetAll();
	   	}
	}
	
	public void PauseSkillButton1Click(){
		ShowPauseSkillInfo(0);
	}
	public void PauseSkillButton2Click(){
		ShowPauseSkillInfo(1);
	}
	public void PauseSkillButton3Click(){
		ShowPauseSkillInfo(2);
	}
	
	public void ShowPauseSkillInfo(int skillIndex){
		if (combatSkills[skillIndex].GetIconSpriteName() != "noneSkill") {
			ingamePanel.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(combatSkills[skillIndex].combatSkill);
		}
	}
	
	/// <summary>
	/// SkillClicked accepts skill use only in these three statuses.
	/// </summary>
	public bool IsCombatPhase(){
		if(stageStatus == StageStatus.PHASE || stageStatus == StageStatus.PHASE_END_WAIT || stageStatus == StageStatus.PHASE_CHANGE){
			return true;
		}else{
			return false;
		}
	}
	public bool IsCameraFollowPhase(){
		if(stageStatus == StageStatus.PHASE || stageStatus == StageStatus.PHASE_END_WAIT || stageStatus == StageStatus.PHASE_CHANGE || stageStatus == StageStatus.LOADING || stageStatus == StageStatus.DEFEAT_MONSTER || stageStatus == StageStatus.NEXT_ENEMY || stageStatus == StageStatus.TUTORIAL){
			return true;
		}else{
			return false;
		}
	}
	public PlayerCombatStat GetPlayerCombatStat()
	{
		return playerCombatStat;
	}
	public EnemyCombatStat GetEnemyCombatStat()
	{
		return enemyCombatStat;
	}
	/// <summary>
	/// Toggles the colliders of the first three skill buttons only.
	/// </summary>
	public void SetButtonsEnable(bool val){
		for(int i = 0; i < 3; i++){
			skillButtons[i].GetComponent<BoxCollider>().enabled = val;
		}
	}

	public void PlaySoundPlayerHit(){
		if(configSFX)
			AudioSource.PlayClipAtPoint(HitSound[UnityEngine.Random.Range(0, HitSound.Count)], this.transform.position);
	}

	/// <summary>
	/// Maps a skill number to its class, where several numbers share one class (for example 1, 36
	/// and 37 are all Missile). A number not listed, such as 27, leaves the slot's current object,
	/// which is then initialised with the new data.
	/// </summary>
	protected void AddSkillByNum(CombatSkill skill, int slotNum){
		switch(skill.skillNum){
		case 1:
		case 36:
		case 37:
			combatSkills[slotNum] = new Missile();
			break;
	    case 2:
	    case 38:
	    case 39:
			combatSkills[slotNum] = new Poison();
			break;
		case 3:
	    case 40:
	    case 41:
		case 60:
			combatSkills[slotNum] = new AttackPowerIncrease();
			break;	
		case 4:
			combatSkills[slotNum] = new BloodBomb();
			break;
		case 5:
			combatSkills[slotNum] = new PadDelete();
			break;
		case 6:
		case 61:
			combatSkills[slotNum] = new TouchMaster();
			break;
		case 7:
			combatSkills[slotNum] = new SummonLightning();
			break;
		case 8:
			combatSkills[slotNum] = new ChainExplosionVertical();
			break;
		case 9:
			combatSkills[slotNum] = new ChainExplosionHorizon();
			break;
		case 10:
	    case 62:
			combatSkills[slotNum] = new ChainExplosionCross();
			break;
	    case 11:
	    case 42:
	    case 43:
			combatSkills[slotNum] = new FireBall();
			break;
	    case 12:
	    case 44:
	    case 45:
	    case 67:
			combatSkills[slotNum] = new IceBall();
			break;
	    case 13:
			combatSkills[slotNum] = new PadLightning();
			break;
	    case 14:
			combatSkills[slotNum] = new DecreaseDefenceTime();
			break;
	    case 15:
	     case 70:
			combatSkills[slotNum] = new Invincibility();
			break;
		case 16:
	    case 46:
	    case 47:
			combatSkills[slotNum] = new Exhaust();
			break;
		case 17:
			combatSkills[slotNum] = new CriticalBoost();
			break;
		case 18:
	    case 48:
	    case 49:
		case 66:
			combatSkills[slotNum] = new HPBoost();
			break;
		case 19:
	    case 50:
	    case 51:
		case 63:
			combatSkills[slotNum] = new AttackBoost();
			break;
		case 20:
			combatSkills[slotNum] = new TimeBoost();
			break;
		case 21:
	    case 69:
			combatSkills[slotNum] = new TimeBreak();
			break;
		case 22:
			combatSkills[slotNum] = new CountBonus();
			break;
		case 23:
			combatSkills[slotNum] = new Berserker();
			break;
		case 24:
			combatSkills[slotNum] = new DecreaseSpecialPad();
			break;
		case 25:
			combatSkills[slotNum] = new TimeStop();
			break;
		case 26:
			combatSkills[slotNum] = new HPToSkillCount();
			break;
		case 28:
	    case 68:
			combatSkills[slotNum] = new LongLifePad();
			break;
		case 29:
			combatSkills[slotNum] = new FastPad();
			break;
		case 30:
	    case 52:
	    case 53:
			combatSkills[slotNum] = new HPRegen();
			break;
		case 31:
			combatSkills[slotNum] = new HealCombination();
			break;
		case 32:
			combatSkills[slotNum] = new Revive();
			break;
		case 33:
	    case 54:
	    case 55:
			combatSkills[slotNum] = new BloodSucking();
			break;
		case 34:
	    case 56:
	    case 57:
	    case 64:
			combatSkills[slotNum] = new Heal();
			break;
		case 35:
	    case 58:
	    case 59:
	    case 65:
			combatSkills[slotNum] = new TrollTroll();
			break;
		}
		combatSkills[slotNum].Init(this, skill, slotNum);
	}

	public void SetPadDeleteOption(string opt)
	{
		foreach(Pad p in padsList){
			p.DeleteOption = opt;
		}
	}
	
	/// <summary>
	/// Holds at most four options; further calls are ignored and duplicates are allowed.
	/// </summary>
	public void SetSkillOption(string opt){
		if(skillOpt.Count < 4){
			skillOpt.Add(opt);
		}
	}
	
	/// <summary>
	/// Each match calls List.Remove, which removes the first equal entry.
	/// </summary>
	public void ReleaseSkillOption(string opt){
		for(int i = 0; i < skillOpt.Count; i++){
			if(skillOpt[i] == opt){
				skillOpt.Remove(opt);
			}		
		}
	}
	
	public void SetEnemySkillOption(string opt){
		if(monsterSkillOpt.Count < 4){
			monsterSkillOpt.Add(opt);
		}
	}
	
	public void ReleaseEnemySkillOption(string opt){
		for(int i = 0; i < monsterSkillOpt.Count; i++){
			if(monsterSkillOpt[i] == opt){
				monsterSkillOpt.Remove(opt);
			}
		}
	}
	
	public void SkillNameEffectEnd(){
		skillNameEffect.SetActive(false);
	}
	/// <summary>
	/// num is a skill slot index; buff expiry deactivates that slot's skill and strips its passive.
	/// </summary>
	public void PlayerBuffEnd(int num){
		combatSkills[num].DeActivate();
		combatSkills[num].RemovePassive();
	}
	public void PlayerBuffTic(int num){
		combatSkills[num].DurationActivate();
		
	}
	/// <summary>
	/// Both player-debuff and monster-buff expiry reset the monster rage, since those effects come
	/// from rageSkill.
	/// </summary>
	public void PlayerDeBuffEnd(int num){
		monsterRage.Reset();
	}
	public void PlayerDeBuffTic(int num){
		for(int i = 0; i < monsterRage.rageSkill.Count; i++){
			monsterRage.rageSkill[i].DurationActivate();
		}
	}
	public void MonsterBuffEnd(int num){
		monsterRage.Reset();
	}
	public void MonsterBuffTic(int num){
		for(int i = 0; i < monsterRage.rageSkill.Count; i++){
			monsterRage.rageSkill[i].DurationActivate();
		}
	}
	
	public void MonsterDeBuffEnd(int num){
		combatSkills[num].DeActivate();
		combatSkills[num].RemovePassive();
	}
	
	public void MonsterDeBuffTic(int num){
		combatSkills[num].DurationActivate();
	}
	
	public void RageTweenEnd(){
		rageSprite.gameObject.SetActive(false);
	}
	
	public void BossTweenEnd(){
		bossSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Marks every button whose icon sprite matches, so duplicate icons are all marked.
	/// </summary>
	protected void ButtonUsedMark(string iconName){
		for(int i = 0; i < skillButtons.Count; i++){
			if(skillButtons[i].GetComponent<SkillButtonScript>().icon.spriteName == iconName)
			{
				skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOn();	
			}
		}
	}
	
	public void CombatHelpPanelOn(){
		normalHelpPanel.SetActive(true);
		if(specialPadHelpPanel != null)
		{
			specialPadHelpPanel.gameObject.SetActive(false);
		}
		helpButtons.SetActive(true);
	}
	
	/// <summary>
	/// The special-pad panel is destroyed and unused assets are unloaded, so the next
	/// SpecialPadHelpPanelOn rebuilds it from Resources.
	/// </summary>
	protected void CombatHelpPanelOff(){
		if(this is IngameManager)
		{
			if(firstCombatHelperPanel.activeSelf)
			{
				firstCombatHelperPanel.GetComponent<FirstCombatHelperPanel>().Steps[2].SetActive(true);
			}
		}
		if(specialPadHelpPanel != null)
		{
			specialPadHelpPanel.gameObject.SetActive(false);
			Destroy(specialPadHelpPanel.gameObject);
			Resources.UnloadUnusedAssets();
		}
		normalHelpPanel.SetActive(false);
		helpButtons.SetActive(false);
	}
	/// <summary>
	/// Creates the panel lazily under helpButtons' parent and wires its close action to
	/// CombatHelpPanelOff.
	/// </summary>
	protected void SpecialPadHelpPanelOn(){
		normalHelpPanel.SetActive(false);
		if(specialPadHelpPanel == null)
		{
			specialPadHelpPanel = NGUITools.AddChild(helpButtons.transform.parent.gameObject, Resources.Load<GameObject>("Tutorial/SpecialPadHelpPanel")).GetComponent<SpecialPadTutorial>();
			specialPadHelpPanel.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 1);
			specialPadHelpPanel.gameObject.transform.localPosition = new Vector3(0f, -36.7f, -381f);
			specialPadHelpPanel.closeAction = CombatHelpPanelOff;
		}
		if(!specialPadHelpPanel.gameObject.activeSelf)
		{
			specialPadHelpPanel.gameObject.SetActive(true);
		}
	} 
	public void TimeBonusHighlightEnd(){
		timeBonusHighlight.SetActive(false);
	}	
	public void ResetPauseSkillicon(){
		for(int i = 0; i < pauseSkillIcon.Length; i++){
			pauseSkillIcon[i].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = "noneSkill";	
			pauseSkillIcon[i].transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
		}
	}
	/// <summary>
	/// Six columns with 130 spacing. Example: index 7 is row 1, column 1, giving (-195, 65, -50);
	/// index 0 gives (-325, 195, -50).
	/// </summary>
	public static Vector3 GetPadPositionByIndex (int index) {
		int row = index / 6;
		int col = index % 6;
		return new Vector3(-325 + 130 *col , 195 - 130*row, -50);
	}
	
	public static int GetPadIndexByRowCol (int row, int col) {
		return row * 6 + col;
	}
	
	/// <summary>
	/// No penalty while SummonLightning or PadLightning is an active option, or while auto combat
	/// time remains. Invincibility or a Shield item shows a guard effect instead. Otherwise the
	/// miss shows effects, plays the given pad's miss sound, vibrates if enabled, and records the
	/// miss and a fail.
	/// </summary>
	public void MissTouched(int index, float x, float y){	
		bool isMiss = true;
		for(int i = 0; i < skillOpt.Count; i++){
			if((skillOpt[i] == "SummonLightning" || skillOpt[i] == "PadLightning"))
			{
				isMiss = false;	
				break;
			}
		}
		if(autoCombat && autoCombatTime > 0f)
		{
			isMiss = false;	
		}
		if(isMiss){
			
			Vector3 pos = camera2D.ScreenToWorldPoint(new Vector3(x, y, 0));
			padEffectManager.ShowTouchPoint(pos.x, pos.y);
			bool isGuard = true;
			foreach(string s in skillOpt){
				if(s == "Invincibility"){
					isGuard = false;
					padEffectManager.ShowGuard(pos.x, pos.y);
					break;
				}
			}
			foreach(string s in itemOpt){
				if(s == "Shield"){
					isGuard = false;
					padEffectManager.ShowGuard(pos.x, pos.y);
					break;
				}
			}
			
			if(isGuard){
				padEffectManager.ShowBad(pos.x, pos.y);			
				warningSprite.Warning();
				
				
				if(configSFX)
					AudioSource.PlayClipAtPoint(padsList[index].audioClipMissTouch, transform.position, 1f);
				if(configVibrate)
					Handheld.Vibrate();		
				
				combatStat.GetCombat().MissTouch(false);
				combatResult.AddFailCount();
			}
		}
	}
	
	/// <summary>
	/// Clears every live pad within three radii of the target pad, measured from its current
	/// position if it is live and from its origin otherwise; for radius 65 that is 195 px. Slice
	/// pads are deleted by type and the rest are clicked. If nothing was in range, the touch counts
	/// as a miss and the method returns false, which leaves the press unconsumed.
	/// </summary>
	public bool TouchMasterActivate(int index){
		if(configSFX)
		{
			for(int i = 0; i < combatSkills.Count; i++){
				if(combatSkills[i].GetIconSpriteName() == "skill_icon_06" || combatSkills[i].GetIconSpriteName() == "skill_icon_37"){
					if(configSFX)
						AudioSource.PlayClipAtPoint(combatSkills[i].skillSound, this.transform.position);
				}
			}
		}
		
		padEffectManager.ShowTouchMaster(GetPadPositionByIndex(index));
		List<int> nConvertPad = new List<int>();
		foreach(Pad p in padsList){
			if(Vector3.Distance((padsList[index].IsLive()?padsList[index].screenPos:padsList[index].GetOriginScreenPosition()), p.screenPos) < padRadius * 3f && p.live)
			{
				if(p.padType == PadType.SLICE)
					p.DeletePadByType();
				else
					p.ProcessClick();
				nConvertPad.Add(p.mIndex);
			}
		}
		if(nConvertPad.Count < 1)
		{
			MissTouched(index, currentTouch.currentPos.x, currentTouch.currentPos.y);
			return false;
		}
		else 
			return true;	
	}

	/// <summary>
	/// Rejects a spawn point whose distance to any pad centre is under two radii, the spacing at
	/// which two pads of that radius would overlap. Example: radius 65 needs at least 130 px.
	/// </summary>
	public bool CheckPossiblePadSpwanPosition(Vector3 spwanPos){
		bool isSpecialPadSpwanPossible = true;
		for(int i = 0; i < padsList.Count; i++){
			if(Vector3.Distance(padsList[i].screenPos, spwanPos) < 2f * padRadius){
				return false;
			}
		}
		return isSpecialPadSpwanPossible;
	}
	/// <summary>
	/// True when any other live slice pad lies within three radii of the given pad; TouchProcess
	/// then refuses to tap that pad.
	/// </summary>
	private bool ExistOutDirectionSlicePad(int index){
		List<int> sliceTypeIndex = new List<int>();
		for(int i = 0; i < padsList.Count; i++){
			if(i != index && padsList[i].IsLive() && padsList[i].padType == PadType.SLICE && Vector3.Distance(padsList[i].screenPos, padsList[index].screenPos) < padRadius * 3)
			{
				sliceTypeIndex.Add(i);
			}	
		}

		if(sliceTypeIndex.Count < 1)
			return false;
		else
			return true;

	}
	#endregion

	/// <summary>
	/// Per-finger gesture record. startPos is set on press, currentPos on every frame, and delta is
	/// their difference, whose length separates taps from swipes.
	/// </summary>
	public class IngameTouch
	{
		public Vector2 startPos;
		public Vector2 currentPos;
		public bool pressProcessed;
		
		public Vector2 delta { get { return currentPos - startPos; } }
	}
}
