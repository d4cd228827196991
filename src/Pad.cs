using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

/// <summary>
/// One pad of the fight's grid (src/TutorialPad.cs is its tutorial sibling). The phase's combat
/// (ICombat) brings it up with Generation: it cannot be touched while it prepares, then it can be
/// until its time runs out. Broken in time it adds to the combo and skill points; an offence pad
/// fires the player's missile at the monster, a defence pad stops the monster's missile. An
/// offence pad left alone breaks the combo; a defence pad left alone lets the missile hit the
/// player.
/// </summary>
public class Pad : MonoBehaviour
{
	const float PREPARE_TIME = 0.5f;

	public CombatPlayManager gameManager;
	public ICombat combatManager;

	public int mIndex;
	public bool live;
	public bool pause;
	public PadStatus status;
	public PadType padType;
	public Phase phaseType;
	public Direction? direction;
	public bool isCritical;
	public Vector3 screenPos;
	public string DeleteOption;

	public tk2dSpriteAnimator padAnimator;
	public UILabel multiTouchCountLabel;
	public int multiTouchCount;
	public AmoebaIcon amoebaIcon;
	public AudioClip audioClipMissTouch;
	public List<AudioClip> audioClipAttack;
	public List<AudioClip> audioClipDefence;

	float prepareTime;
	float touchTime;
	float touchableFor;
	PadStatus statusBefore;

	void Start()
	{
		UpdatePadScreenPos();
	}

	void Update()
	{
		if (!live || pause || gameManager == null)
			return;
		switch (status)
		{
			case PadStatus.IMPOSSIBLE_TOUCH_DELAY:
				prepareTime -= Time.deltaTime;
				if (prepareTime <= 0f)
					status = PadStatus.POSSIBLE_TOUCH_DELAY;
				break;
			case PadStatus.POSSIBLE_TOUCH_DELAY:
				touchableFor += Time.deltaTime;
				if (DeleteOption == "PadLightning")
				{
					DeletePadByType();
					break;
				}
				if (touchableFor >= touchTime)
					TimeOut();
				break;
		}
	}

	public void Init()
	{
		live = false;
		pause = false;
		status = PadStatus.NONE;
		direction = Direction.NONE;
		isCritical = false;
		multiTouchCount = 0;
		touchableFor = 0f;
		if (multiTouchCountLabel != null)
			multiTouchCountLabel.gameObject.SetActive(false);
		if (amoebaIcon != null)
			amoebaIcon.ResetIcon();
		if (padAnimator != null)
			padAnimator.gameObject.SetActive(false);
	}

	/// <summary>
	/// Brings the pad up for the phase: touchable after a short preparation, for touchTime seconds.
	/// </summary>
	public void Generation(Phase phase, PadType type, bool critical, float touchTime)
	{
		Init();
		if (gameManager == null)
			gameManager = GetComponentInParent<CombatPlayManager>() ?? Object.FindObjectOfType<CombatPlayManager>();
		phaseType = phase;
		padType = type;
		isCritical = critical;
		this.touchTime = touchTime;
		prepareTime = PREPARE_TIME;
		live = true;
		status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
		switch (padType)
		{
			case PadType.SLICE:
				direction = (Direction)Random.Range((int)Direction.UP, (int)Direction.RIGHT + 1);
				break;
			case PadType.MULTI_TOUCH:
				multiTouchCount = 2;
				if (multiTouchCountLabel != null)
				{
					multiTouchCountLabel.text = multiTouchCount.ToString();
					multiTouchCountLabel.gameObject.SetActive(true);
				}
				break;
			case PadType.AMOEBA_CORE:
				multiTouchCount = 2;
				if (amoebaIcon != null)
					amoebaIcon.SetIcon(multiTouchCount, phase);
				break;
		}
		if (padAnimator != null)
		{
			padAnimator.gameObject.SetActive(true);
			padAnimator.Play(phase == Phase.OFFENCE ? "FireWindLoop" : "BlueShieldLoop");
		}
		UpdatePadScreenPos();
		gameManager.combatResult.AddAllPadCount();
		if (phase == Phase.DEFENCE)
			gameManager.monsterMoveManager.Fire(this, PREPARE_TIME + touchTime);
	}

	public bool IsLive()
	{
		return live;
	}

	/// <summary>A tap on the pad: true when it took the touch.</summary>
	public bool ClearTouched(float x, float y)
	{
		if (!live || status != PadStatus.POSSIBLE_TOUCH_DELAY || padType == PadType.SLICE)
			return false;
		if ((padType == PadType.MULTI_TOUCH || padType == PadType.AMOEBA_CORE) && multiTouchCount > 1)
		{
			multiTouchCount--;
			if (multiTouchCountLabel != null)
				multiTouchCountLabel.text = multiTouchCount.ToString();
			if (amoebaIcon != null && padType == PadType.AMOEBA_CORE)
				amoebaIcon.SetIcon(multiTouchCount, phaseType);
			PlayBreakSound();
			return true;
		}
		Break();
		return true;
	}

	/// <summary>A swipe in the pad's direction across a slice pad.</summary>
	public void Sliced()
	{
		if (live && status == PadStatus.POSSIBLE_TOUCH_DELAY)
			Break();
	}

	/// <summary>A clear by a skill (touch master): the pad breaks whatever its kind.</summary>
	public void ProcessClick()
	{
		if (live && status != PadStatus.NONE)
			Break();
	}

	/// <summary>A pad removed by a skill breaks as its kind breaks.</summary>
	public void DeletePadByType()
	{
		if (!live)
			return;
		if (padType == PadType.SLICE)
			Sliced();
		else
			ProcessClick();
	}

	void Break()
	{
		CombatResult result = gameManager.combatResult;
		result.AddClearPadCount();
		result.AddClearPadTime(touchableFor);
		if (padType == PadType.SLICE)
			result.AddSlicePadClearCount();
		if (padType == PadType.MULTI_TOUCH)
			result.AddMultiTouchClearCount();
		PlayBreakSound();
		gameManager.AddComboCount(1);
		if (phaseType == Phase.OFFENCE)
		{
			result.AddOffencePadClearCount();
			gameManager.AddSkillCount(1);
			gameManager.monsterMoveManager.FirePlayerMissile(this, isCritical);
		}
		else
		{
			result.AddDefencePadClearCount();
			gameManager.AddSkillCount(2);
			gameManager.monsterMoveManager.PadClear(mIndex);
		}
		if (gameManager.phaseChangeSoundEffect != null && padType != PadType.NORMAL)
			gameManager.phaseChangeSoundEffect.specialPadClear++;
		Init();
	}

	/// <summary>
	/// Left alone: the combo breaks; a defence pad's missile reaches the player.
	/// </summary>
	void TimeOut()
	{
		if (gameManager.phaseChangeSoundEffect != null)
			gameManager.phaseChangeSoundEffect.delaytimeOutCount++;
		gameManager.InitComboCount();
		if (phaseType == Phase.DEFENCE)
			gameManager.monsterMoveManager.MissileHit(mIndex, isCritical);
		Init();
	}

	void PlayBreakSound()
	{
		if (!gameManager.configSFX)
			return;
		List<AudioClip> clips = phaseType == Phase.OFFENCE ? audioClipAttack : audioClipDefence;
		if (clips != null && clips.Count > 0)
			AudioSource.PlayClipAtPoint(clips[Mathf.Clamp(gameManager.GetComboCount() - 1, 0, clips.Count - 1)], transform.position);
	}

	/// <summary>Holds the pad's timers (pause, skill effects).</summary>
	public void Pause()
	{
		pause = true;
		gameManager.monsterMoveManager.PauseMissile(mIndex, true);
	}

	public void Resume()
	{
		pause = false;
		gameManager.monsterMoveManager.PauseMissile(mIndex, false);
	}

	/// <summary>A live pad takes no touch until ChangeToBefore (while a skill's effect plays).</summary>
	public void ChangeToNone()
	{
		if (!live || status == PadStatus.NONE)
			return;
		statusBefore = status;
		status = PadStatus.NONE;
		pause = true;
	}

	public void ChangeToBefore()
	{
		if (!live || status != PadStatus.NONE)
			return;
		status = statusBefore;
		pause = false;
	}

	Camera ScreenCamera()
	{
		return gameManager != null && gameManager.camera2D != null ? gameManager.camera2D : GameObject.FindWithTag("2DCamera").GetComponent<Camera>();
	}

	public void UpdatePadScreenPos()
	{
		screenPos = ScreenCamera().WorldToScreenPoint(transform.position);
		screenPos.z = 0;
	}

	/// <summary>Where the pad's slot of the grid is on the screen, wherever the pad has moved.</summary>
	public Vector3 GetOriginScreenPosition()
	{
		Transform panel = transform.parent;
		Vector3 world = panel == null ? CombatPlayManager.GetPadPositionByIndex(mIndex) : panel.TransformPoint(CombatPlayManager.GetPadPositionByIndex(mIndex));
		Vector3 p = ScreenCamera().WorldToScreenPoint(world);
		p.z = 0;
		return p;
	}
}
