using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The monster of a fight and the missiles between it and the pads: one monster missile, one
/// player missile and one break effect for each pad of the grid. The monster comes in
/// (FirstMonsterPop: popMonster once it is there), shakes when hit and plays its death effect
/// (lastMonsterEffectPlayed once it has played). A defence pad fires the monster's missile at
/// itself; the missile hits the player when the pad is left alone (MissileHit) and is stopped
/// when the pad breaks (PadClear). A broken offence pad fires the player's missile, which hurts
/// the monster when it lands.
/// </summary>
public class MonsterMoveManager : MonoBehaviour
{
	public enum MonsterState { NOMAL, RAGE, CATCH, PLAYER_FAIL, MONSTER_DEAD, LAST_MONSTER_DEAD }

	const float POP_TIME = 1f;
	const float DEATH_EFFECT_TIME = 1f;
	const int MIN_MISSILES = 18;

	public CombatPlayManager gameManager;
	public GameObject damageEffectAnimator;
	public GameObject monsterShadow;
	public GameObject monsterTail;
	public GameObject followingGem;
	public List<GameObject> monsterMissileList = new List<GameObject>();
	public List<GameObject> playerMissileList = new List<GameObject>();
	public List<GameObject> missileBreakAnimators = new List<GameObject>();

	public bool pause;
	public bool popMonster;
	public bool lastMonsterEffectPlayed;
	public MonsterState monsterState = MonsterState.NOMAL;
	public int catchMonsterCount;
	public float monsterScale = 1f;
	public float shakeTime;

	float popAt = -1f;
	float deathEffectAt = -1f;

	void Awake()
	{
		int count = Mathf.Max(MIN_MISSILES, gameManager != null && gameManager.padsList != null ? gameManager.padsList.Count : 0);
		while (monsterMissileList.Count < count)
			monsterMissileList.Add(MakeMissile<MonsterMissile>("MonsterMissile"));
		while (playerMissileList.Count < count)
			playerMissileList.Add(MakeMissile<PlayerMissile>("PlayerMissile"));
		while (missileBreakAnimators.Count < count)
			missileBreakAnimators.Add(MakeMissile<MissileBreakAnimator>("MissileBreakAnimator"));
	}

	GameObject MakeMissile<T>(string name) where T : Component
	{
		GameObject go = NGUITools.AddChild(gameObject);
		go.name = name;
		go.AddComponent<tk2dSpriteAnimator>();
		go.AddComponent<ParticleSystem>();
		go.AddComponent<T>();
		go.SetActive(false);
		return go;
	}

	void Update()
	{
		if (pause)
			return;
		if (shakeTime > 0f)
			shakeTime -= Time.deltaTime;
		if (popAt >= 0f && Time.time >= popAt)
		{
			popAt = -1f;
			popMonster = true;
		}
		if (monsterState == MonsterState.LAST_MONSTER_DEAD && !lastMonsterEffectPlayed)
		{
			if (deathEffectAt < 0f)
				deathEffectAt = Time.time + DEATH_EFFECT_TIME;
			else if (Time.time >= deathEffectAt)
			{
				deathEffectAt = -1f;
				lastMonsterEffectPlayed = true;
			}
		}
	}

	/// <summary>The monster comes in; popMonster is set once it has.</summary>
	public void FirstMonsterPop()
	{
		popMonster = false;
		popAt = Time.time + POP_TIME;
	}

	/// <summary>Back to the start of a fight: no monster in, no missile flying.</summary>
	public void ReStart()
	{
		popMonster = false;
		popAt = -1f;
		lastMonsterEffectPlayed = false;
		deathEffectAt = -1f;
		monsterState = MonsterState.NOMAL;
		catchMonsterCount = 0;
		monsterScale = 1f;
		foreach (GameObject m in monsterMissileList) m.SetActive(false);
		foreach (GameObject m in playerMissileList) m.SetActive(false);
		foreach (GameObject m in missileBreakAnimators) m.SetActive(false);
	}

	public void ChangeState(string state)
	{
		monsterState = (MonsterState)System.Enum.Parse(typeof(MonsterState), state);
	}

	/// <summary>How many caught monsters the monster holds (the capture effect).</summary>
	public void CatchMonsterActive(int count)
	{
		catchMonsterCount = count;
	}

	public void Rage(bool rage)
	{
		monsterState = rage ? MonsterState.RAGE : MonsterState.NOMAL;
	}

	/// <summary>The monster dies at once, and its death effect plays.</summary>
	public void MonsterForcedKill()
	{
		monsterState = MonsterState.LAST_MONSTER_DEAD;
	}

	public void Shaking()
	{
		shakeTime = 0.3f;
	}

	public void IncreaseScale(int step)
	{
		monsterScale = 1f + 0.1f * step;
	}

	public void DecreaseScale()
	{
		monsterScale = 1f;
	}

	MonsterMissile MonsterMissileAt(int index)
	{
		return monsterMissileList[index].GetComponent<MonsterMissile>();
	}

	/// <summary>The monster's missile flies at the pad for that many seconds.</summary>
	public void Fire(Pad pad, float time)
	{
		MonsterMissileAt(pad.mIndex).Fire(pad.screenPos, time);
	}

	public void Fire(TutorialPad pad, float time)
	{
		MonsterMissileAt(pad.mIndex).Fire(pad.screenPos, time);
	}

	public void FireResume(int index)
	{
		MonsterMissileAt(index).Resume();
	}

	public void PauseMissile(int index, bool paused)
	{
		if (paused)
			MonsterMissileAt(index).Pause();
		else
			MonsterMissileAt(index).Resume();
	}

	/// <summary>The pad broke in time: its missile is stopped.</summary>
	public void PadClear(int index)
	{
		MonsterMissileAt(index).Stop();
		missileBreakAnimators[index].GetComponent<MissileBreakAnimator>().Play();
	}

	/// <summary>The pad was left alone: its missile hits the player.</summary>
	public void MissileHit(int index, bool critical)
	{
		MonsterMissileAt(index).Stop();
		gameManager.PlaySoundPlayerHit();
		gameManager.DamageToPlayer(critical, 1f);
	}

	/// <summary>The player's missile flies from the broken pad to the monster and hurts it when it lands.</summary>
	public void FirePlayerMissile(Pad pad, bool critical)
	{
		playerMissileList[pad.mIndex].GetComponent<PlayerMissile>().FireFromPadPosition(pad.screenPos, critical, gameManager);
	}
}
