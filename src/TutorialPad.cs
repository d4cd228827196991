/*
 * Drives one touch pad in the combat tutorial through a timed life cycle. Generation resets the
 * pad with Init and picks its type and sprite clip names. In the defence phase it also asks the
 * monster move manager to fire a missile tied to the pad's slot. Update then plays the pointer
 * clip for the half-second prepare delay, and afterwards shrinks, turns and recolours the ring
 * sprites over the ten-second touch window unless paused. A touch or slice inside that window runs
 * PadBreak, which updates counts, picks the hit sound, handles the missile, reports to the
 * tutorial and resets the pad; a timeout resets it without any of that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;


public class TutorialPad : MonoBehaviour
{
  /// <summary>
  /// Scale of the outer ring when the touch window opens. Over possibleTouchTime it shrinks by the
  /// difference to PREPARE_END_SPRITE_SIZE, which is 125 in total.
  /// </summary>
  private const float PREPARE_START_SPRITE_SIZE = 200;
  private const float PREPARE_END_SPRITE_SIZE = 75;

  public IngameManager ingameManager;

  /// <summary>
  /// Slot index shared with monsterMoveManager: missile list lookups, PadClear and FireResume all
  /// use it.
  /// </summary>
  public int mIndex;

  /// <summary>
  /// True from Generation until Init runs again after a break or timeout; read through IsLive.
  /// </summary>
  public bool live;
  /// <summary>
  /// While true, the touch window countdown and ring animation hold. Generation sets it from
  /// startStop and Resume clears it.
  /// </summary>
  public bool pause;
  public PadStatus status;
  public PadType padType;
  public Phase phaseType;
  
  /// <summary>
  /// Remaining prepare time, during which the pad cannot be touched; Init resets it to
  /// maxPrepareTime.
  /// </summary>
  float currentPrepareTime;
  /// <summary>
  /// Remaining touch window time; Init resets it to possibleTouchTime, and once it drops below zero
  /// the pad times out.
  /// </summary>
  float currentAppearTime;

  // 슬라이스용 포지션
  Vector3 startPosition;
  /// <summary>
  /// Start and end points of a slice gesture, compared by DirectionCheck.
  /// </summary>
  Vector3 endPosition;
  bool isPress;
  
  public tk2dSpriteAnimator padAnimator;
  /// <summary>
  /// Child created in Start from the PadBreakAnimator prefab; it plays the break clip over the pad
  /// and outlives Init.
  /// </summary>
  GameObject padBreakAnimator;
  /// <summary>
  /// Clip names chosen by FindPadClipName for the prepare (Ptr), touch window (Loop) and break
  /// stages.
  /// </summary>
  string playClipNamePtr;
  string playClipNameLoop;
  string playClipNameBreak;

  public UISprite prepareStartSprite;
  public UISprite prepareEndSprite;

  public UILabel multiTouchCountLabel;
  /// <summary>
  /// Taps still needed for a MULTI_TOUCH pad; Generation sets it to 2.
  /// </summary>
  public int multiTouchCount;

  /// <summary>
  /// Required slice direction for SLICE pads; Init resets it to NONE.
  /// </summary>
  public Direction? direction;

  public List<AudioClip> audioClipAttack;
  public List<AudioClip> audioClipDefence;
  public List<AudioClip> audioClipSlice;
  
  public AudioClip defenceSpawnSound;
  public AudioClip offenceSpawnSound;

  /// <summary>
  /// Indices into the clip lists for the hit sound, which PadBreak updates from the combo count.
  /// Touched plays its sound after PadBreak has updated the index, while Sliced plays before.
  /// </summary>
  public int attackAudioIndex = 0;
  public int defenceAudioIndex = 0;
  public int sliceAudioIndex = 0;

  public GameObject timeOutEffect;

  /// <summary>
  /// The pad's position on the 2D camera's screen with z zeroed. On offence breaks it is passed to
  /// the player missile.
  /// </summary>
  public Vector3 screenPos;

  public AmoebaIcon amoebaIcon;
  public int amoebaCount;
  /// <summary>
  /// World position of the core that spawned this pad; for AMOEBA_PIECE pads the prepare stage
  /// moves the sprite from here to the pad.
  /// </summary>
  private Vector3 amoebaCorePos;

  /// <summary>
  /// When true, FindPadClipName replaces the break clip with CritBreak.
  /// </summary>
  private bool isCritical;

  /// <summary>
  /// "PadLightning" makes the pad break itself during its touch window as soon as Update reaches
  /// it; "ChainExplosion" swaps the break clip.
  /// </summary>
  public string DeleteOption;

  /// <summary>
  /// Prepare delay in seconds; the pointer clip's fps is scaled so that its 30 frames fit into it.
  /// </summary>
  private float maxPrepareTime = 0.5f;
  private float possibleTouchTime = 10f;

  void Start()
  {
    // Both the manager and the 2D camera are found by tag, so objects with those tags must exist
    // when the pad starts.
    ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
    // The break animator sits on the pad, offset by -0.05 on z; the time-out effect below is
    // offset further, by -0.12.
    padBreakAnimator = NGUITools.AddChild(gameObject,
      (GameObject)Resources.Load("Ingame/Prefab/PadBreakAnimator", typeof(GameObject)));
    padBreakAnimator.transform.localScale = new Vector3(70f, 70f, 1f);
    padBreakAnimator.transform.position = gameObject.transform.position;
    padBreakAnimator.transform.Translate(new Vector3(0f, 0f, -0.05f));
    padBreakAnimator.SetActive(false);
    
    timeOutEffect = NGUITools.AddChild(gameObject,
          (GameObject)Resources.Load("Ingame/TimeOutEffect"));
    timeOutEffect.transform.localScale = new Vector3(250f, 250f, 1f);
    timeOutEffect.transform.position = gameObject.transform.position;
    timeOutEffect.transform.Translate(new Vector3(0f, 0f, -0.12f));
    // The time-out effect tweens from the pad down 20 units while scaling up from zero. Its tween
    // events go to this pad, which exposes TimeOutEffectEnd to hide it.
    timeOutEffect.GetComponent<TweenPosition>().from = gameObject.transform.position;
    timeOutEffect.GetComponent<TweenPosition>().to = gameObject.transform.position - new Vector3(0f, 20f, 0f);
    timeOutEffect.GetComponent<TweenPosition>().eventReceiver = gameObject;
    timeOutEffect.GetComponent<TweenScale>().from = timeOutEffect.gameObject.transform.localScale * 0f;
    timeOutEffect.GetComponent<TweenScale>().to = timeOutEffect.gameObject.transform.localScale;
    timeOutEffect.SetActive(false);

    screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(transform.position);
    screenPos.z = 0;
  }
  
  void Update()
  {
    // Only the two delay states do work; NONE is an idle pad waiting for Generation.
    switch (status)
    {
      // 터치불가 딜레이
      case PadStatus.IMPOSSIBLE_TOUCH_DELAY:
        ProcessImpossibleTouchDelay();
        break;
      // 터치가능 딜레이
      case PadStatus.POSSIBLE_TOUCH_DELAY:
        ProcessPossibleTouchDelay();
        break;

      case PadStatus.NONE:
        break;
    }

    // Recomputed every frame so that a moving pad still reports a current screen position.
    screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(transform.position);
    screenPos.z = 0;
  }
  
  /// <summary>
  /// 패드 초기화.
  /// </summary>
  public void Init()
  {
    // Generation can call Init before Start has run, so the manager is looked up here as well.
    if (ingameManager == null)
    {
      ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
    }
    // 프리페어 시작 스프라이트
    prepareStartSprite.transform.localScale = new Vector3(PREPARE_START_SPRITE_SIZE, PREPARE_START_SPRITE_SIZE, 1);
    prepareStartSprite.transform.rotation = new Quaternion(0, 0, 0, 0);
    prepareStartSprite.gameObject.SetActive(false);
    // 프리페어 끝 스프라이트
    prepareEndSprite.gameObject.SetActive(false);
    // 프리페어 스프라이트 알파(색) 값 초기화
    prepareStartSprite.color = new Color(1, 1, 0, 1);
    prepareEndSprite.color = new Color(1, 1, 0, 0);
    // 터치 카운트 레이블 off
    multiTouchCountLabel.gameObject.SetActive(false);
    // 키블레이드 방향 값 초기화
    padAnimator.transform.localRotation = new Quaternion(0, 0, 0, 0);
    padAnimator.gameObject.SetActive(false);

    // The window length is reset before both timers are copied from the fields.
    possibleTouchTime = 10f;

    currentPrepareTime = maxPrepareTime;
    currentAppearTime = possibleTouchTime;
    live = false;

    if (amoebaIcon != null)
    {
      amoebaIcon.ResetIcon();
    }
    amoebaCount = 0;
    
    status = PadStatus.NONE;
    direction = Direction.NONE;
  }
  
  /// <summary>
  /// 미사일 생성.
  /// </summary>
  public void Generation(Phase phase, int specialPadId, bool startStop)
  {
    // Init runs first so that ring scale, counters and direction from the pad's previous life do
    // not carry over.
    Init();
    
    // startStop starts the pad paused, holding its countdown until Resume.
    pause = startStop;

    phaseType = phase;

    // Id 0 maps to NORMAL; any other id is cast straight to PadType without checking.
    if (specialPadId == 0)
    {
      padType = PadType.NORMAL;
    }
    else
    {
      padType = (PadType)specialPadId;
    }

    switch (padType)
    {
      case PadType.MULTI_TOUCH:
        multiTouchCountLabel.gameObject.SetActive(true);
        multiTouchCount = 2;
        multiTouchCountLabel.text = multiTouchCount.ToString();
        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);
        break;
      case PadType.SLICE:
        // SLICE pads get a random direction here, before FindPadClipName rotates the sprite to
        // match it.
        direction = FindDirection();
        break;
      case PadType.AMOEBA_CORE:
        padType = PadType.AMOEBA_CORE;
        // An amoeba core starts with two pieces shown on its icon.
        amoebaCount = 2;
        if (amoebaIcon != null)
        {
          amoebaIcon.SetIcon(amoebaCount, phaseType);
        }
        break;
      case PadType.AMOEBA_PIECE:
        if (amoebaIcon != null)
        {
          amoebaIcon.SetIcon(1, phaseType);
        }
        break;
    }

    FindPadClipName(padType, phase);

    // From here Update drives the pad, starting with the prepare delay.
    status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
    live = true;
    if (phaseType == Phase.DEFENCE)
    {
      screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(gameObject.transform.position);
      screenPos.z = 0;
      if (ingameManager == null)
      {
        ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
      }
      // Passes the prepare delay plus the touch window, 0.5 + 10 = 10.5 s.
      ingameManager.monsterMoveManager.Fire(this, possibleTouchTime + maxPrepareTime);
      // A paused pad pauses this slot's missile and fires again with only the touch window length,
      // 10 s.
      if (startStop)
      {
        ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().Pause();
        ingameManager.monsterMoveManager.Fire(this, possibleTouchTime);
      }
    }

    if (ingameManager.configSFX)
    {
      if (phase == Phase.DEFENCE)
      {
        // The defence spawn sound plays at volume 0.2, while the offence one uses the default
        // volume.
        AudioSource.PlayClipAtPoint(defenceSpawnSound, ingameManager.transform.position, 0.2f);
      }
      else
      {
        AudioSource.PlayClipAtPoint(offenceSpawnSound, ingameManager.transform.position);
      }
    }
  }

  /// <summary>
  /// Works like the other overload, except that the caller sets the slice direction and id 0 is not
  /// mapped to NORMAL.
  /// </summary>
  public void Generation(Phase phase, int specialPadId, Direction dir, bool startStop)
  {
    Init();

    pause = startStop;

    phaseType = phase;
    padType = (PadType)specialPadId;

    direction = dir;

    switch (padType)
    {
      case PadType.MULTI_TOUCH:
        multiTouchCountLabel.gameObject.SetActive(true);
        multiTouchCount = 2;
        multiTouchCountLabel.text = multiTouchCount.ToString();
        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);
        break;

      case PadType.AMOEBA_CORE:
        padType = PadType.AMOEBA_CORE;
        amoebaCount = 2;
        if (amoebaIcon != null)
        {
          amoebaIcon.SetIcon(amoebaCount, phaseType);
        }
        break;
      case PadType.AMOEBA_PIECE:
        if (amoebaIcon != null)
        {
          amoebaIcon.SetIcon(1, phaseType);
        }
        break;
    }

    FindPadClipName(padType, phase);

    status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
    live = true;
    if (phaseType == Phase.DEFENCE)
    {
      screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(gameObject.transform.position);
      screenPos.z = 0;
      ingameManager.monsterMoveManager.Fire(this, possibleTouchTime + maxPrepareTime);
      if (startStop)
      {
        ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().Pause();
        ingameManager.monsterMoveManager.Fire(this, possibleTouchTime);
      }
    }

    if (ingameManager.configSFX)
    {
      if (phase == Phase.DEFENCE)
      {
        AudioSource.PlayClipAtPoint(defenceSpawnSound, ingameManager.transform.position, 0.2f);
      }
      else
      {
        AudioSource.PlayClipAtPoint(offenceSpawnSound, ingameManager.transform.position);
      }
    }
  }
  
  /// <summary>
  /// 터치불가.
  /// </summary>
  void ProcessImpossibleTouchDelay()
  {
    // Runs once per frame until the prepare time is used up.
    if (currentPrepareTime > 0)
    {
      padAnimator.gameObject.SetActive(true);

      if (padType == PadType.AMOEBA_PIECE)
      {
        // The blend factor is deltaTime divided by the remaining prepare time, so it grows toward
        // 1 as the delay runs out. For example, 0.016 / 0.5 ≈ 0.03 on the first frame, so the
        // sprite starts near the core and ends on the pad.
        padAnimator.transform.position = Vector3.Slerp(amoebaCorePos,
          gameObject.transform.position,
          Time.deltaTime / currentPrepareTime);
      }

      padAnimator.Play(playClipNamePtr);
      // For example, 30 / 0.5 = 60 fps, so the clip finishes as the delay does.
      padAnimator.ClipFps = 30f / maxPrepareTime;
      // 준비기간 30프레임 클립
      currentPrepareTime -= Time.deltaTime;
    }
    else
    {
      // The touch window opens, and the label is refreshed for multi-touch pads.
      status = PadStatus.POSSIBLE_TOUCH_DELAY;
      multiTouchCountLabel.text = multiTouchCount.ToString();
    }
  }

  /// <summary>
  /// 소멸.
  /// </summary>
  void ProcessPossibleTouchDelay()
  {
    // possibleTouchTime / deltaTime is the frame count of the window at the current frame rate, so
    // each frame takes that share. At 60 fps and 10 s that is 600 frames: 125/600 ≈ 0.21 scale,
    // 0.6 degrees and about 0.0017 colour per frame.
    float size = (PREPARE_START_SPRITE_SIZE - PREPARE_END_SPRITE_SIZE) / (possibleTouchTime / Time.deltaTime);
    float degree = 360f / (possibleTouchTime / Time.deltaTime);
    float alpha = 1f / (possibleTouchTime / Time.deltaTime);
    // On timeout, defence pads show the time-out effect with a random sprite suffix from 5 to 8
    // and a random spin. Every pad then resets through Init without PadBreak, so no combo or clear
    // count is added.
    if (currentAppearTime < 0)
    {
      if (phaseType == Phase.DEFENCE)
      {
        timeOutEffect.GetComponent<UISprite>().spriteName = "15-1_EssenceMissileBreak_00" + UnityEngine.Random.Range(5, 9);
        timeOutEffect.transform.Rotate(timeOutEffect.gameObject.transform.forward, UnityEngine.Random.Range(0f, 360f));
        timeOutEffect.SetActive(true);
      }
      Init();
    }
    else
    {
      padAnimator.Play(playClipNameLoop);
      prepareStartSprite.gameObject.SetActive(true);
      prepareEndSprite.gameObject.SetActive(true);
      if (padType == PadType.MULTI_TOUCH)
      {
        multiTouchCountLabel.gameObject.SetActive(true);
      }
      // While paused the rings hold still and currentAppearTime does not fall, so the pad cannot
      // time out.
      if (pause == false)
      {
        // 바깥 스프라이트 줄이기
        prepareStartSprite.transform.localScale =
          new Vector3(prepareStartSprite.transform.localScale.x - size,
          prepareStartSprite.transform.localScale.y - size,
          prepareStartSprite.transform.localScale.z);
        // 바깥 스프라이트 회전
        prepareStartSprite.transform.Rotate(-gameObject.transform.forward, degree);
        // 바깥 스프라이트 색 변경
        prepareStartSprite.color = new Color(1f, prepareStartSprite.color.g - alpha, 0f, prepareStartSprite.color.a - alpha * 0.5f);
        // The outer ring fades at half the rate the inner ring appears, and both lose green,
        // shifting from yellow toward red.
        prepareEndSprite.color = new Color(1f, prepareEndSprite.color.g - alpha, 0f, prepareEndSprite.color.a + alpha);
        // 나타날 수 있는 시간 감소
        currentAppearTime -= Time.deltaTime;
      }
    }

    // Checked on every frame of the window, after the timeout branch. A pad reset by Init on that
    // frame has status NONE, so Touched and Sliced then do nothing.
    if (DeleteOption == "PadLightning")
    {
      if (padType != PadType.SLICE)
      {
        // forceDelete breaks a multi-touch pad at once instead of counting down.
        Touched(0, 0, true);
      }
      else
      {
        Sliced();
      }
    }
  }

  /// <summary>
  /// 터치 처리.
  /// </summary>
  public void Touched(float x, float y, bool forceDelete)
  {
    // SLICE pads ignore taps, and every pad ignores them outside the touch window, for example
    // during the prepare delay.
    if (padType != PadType.SLICE &&
      status == PadStatus.POSSIBLE_TOUCH_DELAY)
    {
      // 멀티 터치 패드는 해야할 터치 횟수를 감소.
      if (padType == PadType.MULTI_TOUCH)
      {
        // A count of 2 takes one tap to reach 1 and shows the break clip on the pad; the tap at 1
        // breaks it.
        if (forceDelete == false && multiTouchCount > 1)
        {
          multiTouchCount--;
          multiTouchCountLabel.text = multiTouchCount.ToString();
          multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
          multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);
          BreakAnimation(playClipNameBreak);
        }
        else
        {
          PadBreak();
        }
      }
      else if (padType == PadType.NORMAL || padType == PadType.AMOEBA_CORE || padType == PadType.AMOEBA_PIECE)
      {
        // Other types, such as RANDOM, do not break here but still play the hit sound below.
        if (padType == PadType.AMOEBA_CORE)
        {
          ingameManager.tutorialObject.GetComponent<CombatTutorial>().step2Fingers[3].SetActive(false);
        }
        PadBreak();
      }

      // The sound plays after PadBreak, so it uses the index PadBreak just derived from the new
      // combo count.
      if (phaseType == Phase.OFFENCE)
      {
        if (ingameManager.configSFX)
        {
          AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
        }
      }
      else
      {
        if (ingameManager.configSFX)
        {
          AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
        }
      }
    }
  }

  public void Sliced()
  {
    // Any pad in its touch window breaks here. The sound uses the index left by the previous
    // break, because PadBreak runs after it.
    if (status == PadStatus.POSSIBLE_TOUCH_DELAY)
    {
      if (phaseType == Phase.OFFENCE)
      {
        if (ingameManager.configSFX)
        {
          AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
        }
      }
      else
      {
        if (ingameManager.configSFX)
        {
          AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
        }
      }

      PadBreak();
    }
  }
  /// <summary>
  /// 방향 체크.
  /// </summary>
  bool DirectionCheck()
  {
    bool result = false;
    
    // Start minus end, rounded: a positive horizontal value means the swipe went left, a positive
    // vertical value means it went down.
    int horizonAlongDist = Mathf.RoundToInt(startPosition.x - endPosition.x);
    int verticalAlongDist = Mathf.RoundToInt(startPosition.y - endPosition.y);
    

    Vector3 myPositionVector = new Vector3(1, 0, 0);
    Vector3 targetVector = new Vector3(endPosition.x - startPosition.x,
        endPosition.y - startPosition.y, 0);
    // The angle to +x lies between 0 and 180 degrees: under 45 is rightward, over 135 is leftward,
    // and between 45 and 135 is up or down.
    float resultAngle = Vector3.Angle(myPositionVector, targetVector);

    switch (direction)
    {
      case Direction.UP:
        // An upward swipe gives a negative value and always passes the bound of 20; for example,
        // start y 100 and end y 200 gives -100.
        if ((verticalAlongDist < 20) && (resultAngle > 45) && (resultAngle < 135))
        {
          result = true;
        }
        break;
      case Direction.DOWN:
        if ((verticalAlongDist > 20) && (resultAngle > 45) && (resultAngle < 135))
        {
          result = true;
        }
        break;
      case Direction.LEFT:
        if ((horizonAlongDist > 20) && (resultAngle > 135))
        {
          result = true;
        }
        break;
      case Direction.RIGHT:
        // RIGHT passes when start minus end x is under 30, which holds for any rightward swipe.
        if ((horizonAlongDist < 30) && (resultAngle < 45))
        {
          result = true;
        }
        break;
    }
    
    return result;
  }

  void FindPadClipName(PadType padType, Phase phase)
  {
    // 공격 페이즈일 때
    if (phase == Phase.OFFENCE)
    {
      // Offence pads use Fire clips and defence pads use Blue clips. RANDOM gets its own loop and
      // CritBreak, and any type not listed keeps the clip names from the pad's previous life.
      switch (padType)
      {
        case PadType.NORMAL:
        case PadType.AMOEBA_CORE:
        case PadType.MOVING:
        case PadType.LONG_TOUCH:
        case PadType.AMOEBA_PIECE:
          playClipNamePtr = "FireWindPtr";
          playClipNameLoop = "FireWindLoop";
          playClipNameBreak = "FireWindBreak";
          break;
        case PadType.RANDOM:
          playClipNamePtr = "FireWindPtr";
          playClipNameLoop = "FireRandomPadLoop";
          playClipNameBreak = "CritBreak";
          break;
        case PadType.SLICE:
          // RotateToDirection reads direction, so direction must already be set when the pad is a
          // SLICE pad.
          RotateToDirection();
          playClipNamePtr = "FireSlicePtr";
          playClipNameLoop = "FireSliceLoop";
          playClipNameBreak = "FireWindBreak";
          break;
        case PadType.MULTI_TOUCH:
          playClipNamePtr = "FireWindPtr";
          playClipNameLoop = "FireWindLoop";
          playClipNameBreak = "FireWindBreak";
          break;
      }
    }
    // 수비 페이즈일 때
    else
    {
      switch (padType)
      {
        case PadType.NORMAL:
        case PadType.AMOEBA_CORE:
        case PadType.COUNTER_DEFENCE:
        case PadType.MOVING:
        case PadType.LONG_TOUCH:
        case PadType.AMOEBA_PIECE:
          playClipNamePtr = "BlueShieldPtr";
          playClipNameLoop = "BlueShieldLoop";
          playClipNameBreak = "BlueShieldBreak";
          break;
        case PadType.RANDOM:
          playClipNamePtr = "BlueShieldPtr";
          playClipNameLoop = "BlueRandomPadLoop";
          playClipNameBreak = "CritBreak";
          break;
        case PadType.SLICE:
          RotateToDirection();
          playClipNamePtr = "BlueSlicePtr";
          playClipNameLoop = "BlueSliceLoop";
          playClipNameBreak = "BlueShieldBreak";
          break;
        case PadType.MULTI_TOUCH:
          playClipNamePtr = "BlueShieldPtr";
          playClipNameLoop = "BlueShieldLoop";
          playClipNameBreak = "BlueShieldBreak";
          break;
      }
    }
    // isCritical overrides the break clip for every type and phase.
    if (isCritical)
    {
      playClipNameBreak = "CritBreak";
    }
  }
  /// <summary>
  /// 방향 무작위 찾기.
  /// </summary>
  /// <returns></returns>
  Direction FindDirection()
  {
    Direction dir = Direction.LEFT;

    // Integer Random.Range excludes its upper bound, so dirIndex is 1 to 4 and each direction is
    // equally likely; the LEFT default is overwritten in every case.
    int dirIndex = UnityEngine.Random.Range(1, 5);

    switch (dirIndex)
    {
      case 1:
        dir = Direction.UP;
        break;
      case 2:
        dir = Direction.LEFT;
        break;
      case 3:
        dir = Direction.DOWN;
        break;
      case 4:
        dir = Direction.RIGHT;
        break;
    }

    return dir;
  }

  void RotateToDirection()
  {
    // LEFT keeps the rotation that Init reset; the others turn the sprite -90, 90 or 180 degrees
    // about z.
    switch (direction)
    {
      case Direction.UP:
        padAnimator.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
        break;
      case Direction.DOWN:
        padAnimator.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        break;
      case Direction.RIGHT:
        padAnimator.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
        break;
      case Direction.LEFT:
        break;
    }
  }

  /// <summary>
  /// 패드 브레이크.
  /// </summary>
  void PadBreak()
  {
    // 멀티 터치 라벨, 프리페어 스프라이트들 꺼주기
    multiTouchCountLabel.gameObject.SetActive(false);
    prepareStartSprite.gameObject.SetActive(false);
    prepareEndSprite.gameObject.SetActive(false);

    // 콤보 값 증가.
    ingameManager.AddComboCount(1);
    // Offence breaks add 1 skill point. Defence breaks add 2, and every defence pad except the
    // core also deals 20 to 29 tutorial damage to the player.
    if (phaseType == Phase.OFFENCE)
    {
      ingameManager.AddSkillCount(1);
    }
    else
    {
      if (padType != PadType.AMOEBA_CORE)
      {
        ingameManager.TutorialDamageToPlayer(UnityEngine.Random.Range(20, 30));
        ingameManager.playerHpBarHighLight.Warning();
      }
      ingameManager.AddSkillCount(2);
    }

    // 콤보가 8회가 넘어가면 음색을 유지.
    if (ingameManager.configSFX)
    {
      // Combo 1 to 7 picks clip index combo - 1, that is 0 to 6. From 8 on, (combo - 7) % 7
      // cycles: 0 to 3 pick the last clip and 4 to 6 a random clip from 0 to 6. For example, combo
      // 8 gives 1 (last clip) and combo 12 gives 5 (random). Range(0, 7) needs at least seven
      // clips in each list.
      if (ingameManager.GetComboCount() < 8)
      {
        if (phaseType == Phase.OFFENCE)
        {
          attackAudioIndex = ingameManager.GetComboCount() - 1;
        }
        else
        {
          defenceAudioIndex = ingameManager.GetComboCount() - 1;
        }
      }
      else
      {
        if (((ingameManager.GetComboCount() - 7) % 7) < 4)
        {
          if (phaseType == Phase.OFFENCE)
          {
            attackAudioIndex = audioClipAttack.Count - 1;
          }
          else
          {
            defenceAudioIndex = audioClipDefence.Count - 1;
          }
        }
        else
        {
          if (phaseType == Phase.OFFENCE)
          {
            attackAudioIndex = UnityEngine.Random.Range(0, 7);
          }
          else
          {
            defenceAudioIndex = UnityEngine.Random.Range(0, 7);
          }
        }
      }
    }

    // A broken core regenerates tutorial pads 0 and 2 with id 8 and hands them its position, which
    // the prepare stage uses for AMOEBA_PIECE pads.
    if (padType == PadType.AMOEBA_CORE)
    {
      ingameManager.tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].Generation(phaseType, 8, false);
      ingameManager.tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].SetAmoebaCorePosition(gameObject.transform.position);
      ingameManager.tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].Generation(phaseType, 8, false);
      ingameManager.tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].SetAmoebaCorePosition(gameObject.transform.position);

      if (ingameManager.configSFX)
      {
        AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_24"), ingameManager.transform.position);
      }
    }
    
    // 방어가 끝나면 미사일을 날리며 레퍼런스 지워주기.
    if (phaseType == Phase.DEFENCE)
    {
      // Defence frees this missile slot; offence launches this slot's player missile from the
      // pad's screen position.
      ingameManager.monsterMoveManager.PadClear(mIndex);
    }else
    {
      ingameManager.monsterMoveManager.playerMissileList[mIndex].GetComponent<PlayerMissile>().FireFromPadPositionTutorial(screenPos);
    }

    // 브레이크 애니메이션 재생.
    BreakAnimation(playClipNameBreak);
    
    // Reports the clear to the tutorial, then Init returns the pad to NONE so it can be generated
    // again while the break animator keeps playing.
    ingameManager.tutorialObject.GetComponent<CombatTutorial>().AddPadClearCount();
    
    Init();
  }

  public void SetAmoebaCorePosition(Vector3 pos)
  {
    amoebaCorePos = pos;
  }

  public void BreakAnimation(string clipname)
  {
    // If a break clip is already showing, for example after a second multi-touch tap, it jumps
    // back to frame 1 instead of starting again.
    if (padBreakAnimator.activeSelf == false)
    {
      if (DeleteOption == "ChainExplosion")
      {
        padBreakAnimator.GetComponent<tk2dSpriteAnimator>().Play("ChainExplosion");
      }
      else
      {
        padBreakAnimator.GetComponent<tk2dSpriteAnimator>().Play(clipname);
      }

      padBreakAnimator.SetActive(true);
      // The completion callback hides the animator so that the next break starts a fresh clip.
      padBreakAnimator.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = BreakAnimationEnd;
    }
    else
    {
      padBreakAnimator.GetComponent<tk2dSpriteAnimator>().SetFrame(1);
    }
  }

  public void BreakAnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
  {
    padBreakAnimator.SetActive(false);
  }

  
  /// <summary>
  /// Hides the time-out effect; Start makes this pad the receiver of that effect's tween events.
  /// </summary>
  public void TimeOutEffectEnd()
  {
    timeOutEffect.SetActive(false);
  }

  public bool IsLive()
  {
    return live;
  }

  /// <summary>
  /// Clears the pause so that the touch window counts down again, and resumes this slot's missile.
  /// </summary>
  public void Resume()
  {
    pause = false;
    ingameManager.monsterMoveManager.FireResume(mIndex);
  }
}
