using System.Collections;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The stage steps that Update dispatches to. A stage runs: its fight is set up anew after a
/// re-hunt and the player's HP bar fills (INIT_STAGE), the bait is thrown when one was chosen (THROW_BAIT), the enemy comes in and its
/// HP bar fills (INIT_ENEMY), its phases run with the combat ticking pads (PHASE, PHASE_END_WAIT,
/// PHASE_CHANGE) until MonsterDead or the time out ends it. A defeated enemy shows its card
/// (DEFEAT_MONSTER) and the next one is launched (NEXT_ENEMY, NEXT_ENEMY_WAIT); after the third
/// the stage is won. The result keeps one slot of times a turn (SetMaxCombatTime, SetResultNext). ProcessStageResult ends the stage with the server either way: a win shows
/// the captured cards and the result, a loss waits (FAIL_WAIT) and opens the retry countdown.
/// </summary>
public partial class IngameManager : CombatPlayManager
{
	const float DEFEAT_CARD_TIME = 1.5f;

	protected override void ProcessInitStage()
	{
		// A re-hunt began the stage anew: its fight is set up as Start set up the first.
		if (needStageInit)
			InitStageCombat();
		if (isPause || HpBarSlidingWait)
			return;
		if (playerHpBar.sliderValue != 1f)
			playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1f);
		if (playerHpBar.sliderValue == 1f)
		{
			ShowPlayerHpLabel();
			fadePanel3D.SetActive(true);
			if (baitObject.activeSelf && ingamePanel.stageParam.BaitNum > 0)
			{
				throwBaitTime = 1.5f;
				throwBaitWaitTime = 0.2f;
				stageStatus = StageStatus.THROW_BAIT;
			}
			else
			{
				monsterMoveManager.FirstMonsterPop();
				stageStatus = StageStatus.INIT_ENEMY;
			}
		}
	}

	/// <summary>
	/// The bait is held up for throwBaitWaitTime, then flies at the monster for throwBaitTime with
	/// its smoke (BaitAnimatorEnd hides the smoke when the clip ends); ThrowBaitEnd takes it from
	/// the stock and the monster comes in.
	/// </summary>
	protected override void ProcessThrowBait()
	{
		if (isPause)
			return;
		if (throwBaitWaitTime > 0f)
		{
			throwBaitWaitTime -= Time.deltaTime;
			if (throwBaitWaitTime <= 0f)
			{
				baitHighlight.SetActive(false);
				baitTextLabel.SetActive(false);
				baitSmokeAnimator.gameObject.SetActive(true);
				baitSmokeAnimator.AnimationCompleted = BaitAnimatorEnd;
				baitSmokeAnimator.Play();
				if (configSFX && baitSound.Count > 0)
					AudioSource.PlayClipAtPoint(baitSound[0], transform.position);
			}
			return;
		}
		throwBaitTime -= Time.deltaTime;
		baitObject.transform.position = Vector3.Lerp(baitObject.transform.position, monster2D.transform.position, Time.deltaTime * 2f);
		if (throwBaitTime <= 0f)
		{
			ThrowBaitEnd();
			monsterMoveManager.FirstMonsterPop();
			stageStatus = StageStatus.INIT_ENEMY;
		}
	}

	/// <summary>Once the monster is in, its HP bar fills and its fight begins with its full time.</summary>
	protected override void ProcessInitEnemy()
	{
		if (isPause || !monsterMoveManager.popMonster)
			return;
		if (enemyHpBar.sliderValue != 1f)
			enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1f);
		if (enemyHpBar.sliderValue == 1f)
		{
			ShowEnemyHpLabel();
			monsterPoped = true;
			monsterLive = true;
			combatTime = combatStat.GetCombatTime();
			combatResult.SetMaxCombatTime(combatTime);
			combatTimeInt = Mathf.CeilToInt(combatTime);
			combatTimeLabel.text = combatTimeInt.ToString();
			stageStatus = StageStatus.NONE;
			SetButtonsEnable(false);
			StartCoroutine("StageBegin", 0f);
		}
	}

	protected override void ProcessPhase()
	{
		if (phaseTime <= 0f)
		{
			stageStatus = StageStatus.PHASE_END_WAIT;
			return;
		}
		if (ticInterval > 0)
			ticInterval -= Time.deltaTime;
		else if (!timeStop)
		{
			combatStat.GetCombat().Tic();
			ticInterval = combatStat.GetCombat().GetTicInterval() - Time.deltaTime;
		}
		if (!timeStop)
			phaseTime -= Time.deltaTime;

		// The special pads come more often as the phase runs out.
		float rate = Mathf.Min(1f - phaseTime / combatStat.GetPhaseTime() + 0.2f, 1f);
		if (amoebaPopCount < combatStat.GetCombat().GetMaxSpecialPad3PopCount())
			amoebaAppearRate = rate;
		if (movingPadPopCount < combatStat.GetCombat().GetMaxSpecialPad5PopCount())
			movingPadAppearRate = rate;
	}

	/// <summary>The phase changes once its last pad is gone; going into defence shows the cut scene.</summary>
	protected override void ProcessPhaseEndWait()
	{
		if (combatStat.GetCombat().IsExistActivatePad())
			return;
		phaseInterval = 0;
		combatStat.PhaseChange();
		if (beforePhase != combatStat.GetCurrentPhase())
		{
			phaseInterval = 1;
			phaseChangeSoundEffect.CheckSoundEffect();
			phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());
		}
		if (beforePhase == Phase.OFFENCE && combatStat.GetCurrentPhase() == Phase.DEFENCE)
		{
			for (int i = 0; i < 3; i++)
			{
				if (combatSkills[i].IsActive() && combatSkills[i] is Berserker)
					combatSkills[i].DeActivate();
			}
			defenceCutScenePanel.SetActive(true);
			if (configSFX)
				AudioSource.PlayClipAtPoint(defenceCutSound, transform.position);
		}
		stageStatus = StageStatus.PHASE_CHANGE;
	}

	protected override void ProcessPhaseChange()
	{
		if (phaseInterval >= 0)
		{
			phaseInterval -= Time.deltaTime;
			padTouchPossible = false;
			return;
		}
		defenceCutScenePanel.SetActive(false);
		fadePanel3D.SetActive(combatStat.GetCurrentPhase() == Phase.DEFENCE);
		phaseTime = combatStat.GetPhaseTime();
		ticInterval = 0;
		stageStatus = StageStatus.PHASE;
	}

	/// <summary>The defeated enemy's card pops up for a while, then the next enemy is made.</summary>
	protected override void ProcessDefeatMonster()
	{
		if (isDeadMonster)
			return;
		isDeadMonster = true;
		StartCoroutine(ShowDefeatCard());
	}

	IEnumerator ShowDefeatCard()
	{
		monsterMoveManager.ChangeState("MONSTER_DEAD");
		deadMonsterCard.Enemy = stageStartResult.enemies[turn - 1];
		deadMonsterCard.gameObject.SetActive(true);
		yield return StartCoroutine(PlayLargeCardPopSound());
		yield return new WaitForSeconds(DEFEAT_CARD_TIME);
		while (isPause)
			yield return null;
		DefeatCardShowEnd();
		isDeadMonster = false;
		stageStatus = StageStatus.NEXT_ENEMY;
	}

	/// <summary>The next turn's enemy: its stats, its card on the fail panel, and its launch.</summary>
	protected override void ProcessNextEnemy()
	{
		turn++;
		combatResult.SetResultNext();
		roundLabel.text = turn.ToString();
		Enemy enemy = stageStartResult.enemies[turn - 1];
		beforePhase = combatStat.GetCurrentPhase();
		enemyCombatStat = new EnemyCombatStat(integrity, enemy, PlayType.INGAME_COMBAT);
		combatStat = new CombatStat(enemy, this);
		combatStat.GetCombat().SetPadIndex();

		failMonsterCard[turn - 1].Enemy = enemy;
		failMonsterCard[turn - 1].gameObject.SetActive(true);
		failMonsterCard[turn - 1].StatLabel.text = enemy.monsterName;
		failMonsterCard[turn - 1].StatLabel.enabled = true;
		failMonsterCard[turn - 1].UpdateChampionshipBand(ingamePanel.stageParam.stage, false);
		failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
		FailMonsterFocusOn(turn - 1);

		enemyHpBar.sliderValue = 0;
		enemyHpLabel.text = "0,000";
		monsterMoveManager.ReStart();
		nextEnemyEnter = false;
		monsterLauncher.NewMonsterPop(0);
		stageStatus = StageStatus.NEXT_ENEMY_WAIT;
	}

	/// <summary>When the launched monster arrives, it comes in as the new enemy.</summary>
	protected override void ProcessNextEnemyWait()
	{
		if (isPause || !nextEnemyEnter)
			return;
		nextEnemyEnter = false;
		monsterMoveManager.FirstMonsterPop();
		stageStatus = StageStatus.INIT_ENEMY;
	}

	/// <summary>After the loss has been shown for a while, the retry countdown opens.</summary>
	protected override void ProcessFailWait()
	{
		if (failWaitTime > 0)
		{
			failWaitTime -= Time.deltaTime;
			return;
		}
		RetrySetting();
		stageStatus = StageStatus.FAIL;
	}

	/// <summary>The start of a fight (and of a fight taken up again after a retry or a revive).</summary>
	IEnumerator StageBegin(float delayTime)
	{
		phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());
		padTouchPossible = false;
		startTime = 1f;

		yield return new WaitForSeconds(delayTime);
		while (isPause)
			yield return null;

		SetButtonsEnable(false);
		timeWarningSprite.GetComponent<WarningScript>().StopWarning();
		roundLabel.text = turn.ToString();
		startMessage.SetActive(true);
		if (configSFX)
		{
			if (stageStartResult.enemies[turn - 1].unique)
				uniqueMonsterAppearSound.Play();
			else
				monsterAppearSound.Play();
			AudioSource.PlayClipAtPoint(startFightSound, transform.position);
		}
		fadePanel3D.SetActive(combatStat.GetCurrentPhase() == Phase.DEFENCE);

		yield return new WaitForSeconds(startTime);
		while (isPause)
			yield return null;

		startMessage.SetActive(false);
		fadePanelForSkill.SetActive(false);
		phaseTime = combatStat.GetPhaseTime();

		if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
		{
			defenceCutScenePanel.SetActive(true);
			if (configSFX)
				AudioSource.PlayClipAtPoint(defenceCutSound, transform.position);
			yield return new WaitForSeconds(1f);
			while (isPause)
				yield return null;
			defenceCutScenePanel.SetActive(false);
		}

		ticInterval = 0;
		padTouchPossible = true;
		stageStatus = StageStatus.PHASE;
		wasCallCoroutineStageResult = false;
		SetButtonsEnable(true);
	}

	/// <summary>
	/// The end of the stage. The server is told either way (CallStageEndApi, whose result the
	/// win and the fail panel both read); a win goes on to the captured cards and the result once
	/// the last monster's death has played, a loss to the fail wait.
	/// </summary>
	protected override IEnumerator ProcessStageResult()
	{
		SetButtonsEnable(false);
		padTouchPossible = false;
		AutoCombatOff();
		SetMaxComboToResult();
		isCombatEnd = true;

		yield return StartCoroutine(CallStageEndApi(stageResult));
		gameObject.GetComponent<AudioSource>().Stop();

		if (!winning)
		{
			monsterMoveManager.ChangeState("PLAYER_FAIL");
			if (configSFX)
			{
				gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_defeat");
				gameObject.GetComponent<AudioSource>().loop = false;
				gameObject.GetComponent<AudioSource>().Play();
			}
			failWaitTime = FAIL_WAIT_TIME;
			stageStatus = StageStatus.FAIL_WAIT;
			yield break;
		}

		// Each enemy's experience weighs its time bonus in the score.
		for (int i = 0; i < stageEndResult.gainedXp.Length; i++)
			combatResult.SetExp(i, stageEndResult.gainedXp[i]);
		while (!monsterMoveManager.lastMonsterEffectPlayed)
			yield return null;
		yield return StartCoroutine("ShowGainMonster");
		yield return StartCoroutine("NewLabelActivate");
	}
}
