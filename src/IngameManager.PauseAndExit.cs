/*
 * Handles pausing and resuming combat, and every way out of a finished or failed stage: giving up,
 * retrying, stepping back one stage, leaving, and starting a run from the stage-ready deck panel.
 * Pause and FirstCombatHelpPause freeze the camera shake, skill buttons, monster movement,
 * missiles, pads and looping skill sounds. They store the interrupted stageStatus in beforeStatus
 * before switching to PAUSE, and Resume then starts a countdown. The fail exits fill
 * combatResult's experience first; when a turn has passed they animate the experience panel and
 * continue in FailExpShowEnd, otherwise they restart or leave at once. ReStage treats tower
 * dungeons separately, charging NEP or using a VIP free retry before rebuilding in place, while
 * other dungeons reopen StageReadyPanel, from which OnClickGoIngame checks money and inventory,
 * charges the run and starts StartReStage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;


public partial class IngameManager : CombatPlayManager
{
	/// <summary>
	/// Nothing happens once wasCallCoroutineStageResult is true, so a combat whose result coroutine
	/// has already been called cannot be switched into PAUSE.
	/// </summary>
	public override void Pause()
	{
		bool flag = !this.wasCallCoroutineStageResult;
		if (flag)
		{
			this.isPause = true;
			this.pauseButton.SetActive(false);
			this.SetButtonsEnable(false);
			this.padTouchPossible = false;
			this.resumeWaitCountDown.SetActive(false);
			// Pausing during the resume countdown keeps the status saved by the earlier pause,
			// instead of recording RESUME_WAIT_COUNTDOWN as the status to return to.
			bool flag2 = this.stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN;
			if (flag2)
			{
				// During a skill effect the previous beforeStatus is moved to secondBeforeStatus,
				// so two levels of saved status exist. Pad status is reset to none only outside
				// skill effects.
				bool flag3 = this.stageStatus == StageStatus.SHOW_SKILL_EFFECT;
				if (flag3)
				{
					this.secondBeforeStatus = this.beforeStatus;
				}
				else
				{
					this.combatStat.GetCombat().ChangePadStatusToNone();
				}
				this.beforeStatus = this.stageStatus;
			}
			this.stageStatus = StageStatus.PAUSE;
			this.fadePanel.SetActive(true);
			this.pausePanel.SetActive(true);
			this.camera3D.GetComponent<CameraShake>().Pause();
			foreach (GameObject gameObject in this.skillButtons)
			{
				gameObject.GetComponent<SkillButtonScript>().pause = true;
			}
			this.monsterMoveManager.pause = true;
			// Monster missiles are paused whether or not they are active, while break animators
			// and player missiles below are paused only when their GameObject is active.
			foreach (GameObject gameObject2 in this.monsterMoveManager.monsterMissileList)
			{
				gameObject2.GetComponent<MonsterMissile>().Pause();
				gameObject2.GetComponent<ParticleSystem>().Pause();
			}
			foreach (GameObject gameObject3 in this.monsterMoveManager.missileBreakAnimators)
			{
				bool activeSelf = gameObject3.activeSelf;
				if (activeSelf)
				{
					gameObject3.GetComponent<MissileBreakAnimator>().Pause();
				}
			}
			foreach (GameObject gameObject4 in this.monsterMoveManager.playerMissileList)
			{
				bool activeSelf2 = gameObject4.activeSelf;
				if (activeSelf2)
				{
					gameObject4.GetComponent<PlayerMissile>().Pause();
					gameObject4.GetComponent<ParticleSystem>().Pause();
				}
			}
			foreach (Pad pad in this.padsList)
			{
				pad.Pause();
			}
			// Only looping skill sounds are stopped, and only when sound effects are enabled.
			// One-shot clips play to their end.
			bool configSFX = this.configSFX;
			if (configSFX)
			{
				for (int i = 0; i < this.combatSkills.Count; i++)
				{
					bool flag4 = this.combatSkills[i].IsActive() && this.combatSkills[i].skillSoundSource != null && this.combatSkills[i].skillSoundSource.loop;
					if (flag4)
					{
						this.combatSkills[i].skillSoundSource.Stop();
					}
				}
			}
			// The cheat button is shown only when killCheatCountLeft is above 4, so 5 shows it and
			// 4 does not.
			bool flag5 = this.killCheatCountLeft > 4;
			if (flag5)
			{
				this.cheatButton.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Runs the same freeze sequence as Pause, but shows the first-combat help panel instead of the
	/// fade and pause panels. It has no wasCallCoroutineStageResult guard.
	/// </summary>
	public void FirstCombatHelpPause()
	{
		this.isPause = true;
		this.pauseButton.SetActive(false);
		this.SetButtonsEnable(false);
		this.padTouchPossible = false;
		this.resumeWaitCountDown.SetActive(false);
		bool flag = this.stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN;
		if (flag)
		{
			bool flag2 = this.stageStatus == StageStatus.SHOW_SKILL_EFFECT;
			if (flag2)
			{
				this.secondBeforeStatus = this.beforeStatus;
			}
			else
			{
				this.combatStat.GetCombat().ChangePadStatusToNone();
			}
			this.beforeStatus = this.stageStatus;
		}
		this.stageStatus = StageStatus.PAUSE;
		this.firstCombatHelperPanel.SetActive(true);
		this.camera3D.GetComponent<CameraShake>().Pause();
		foreach (GameObject gameObject in this.skillButtons)
		{
			gameObject.GetComponent<SkillButtonScript>().pause = true;
		}
		this.monsterMoveManager.pause = true;
		foreach (GameObject gameObject2 in this.monsterMoveManager.monsterMissileList)
		{
			gameObject2.GetComponent<MonsterMissile>().Pause();
			gameObject2.GetComponent<ParticleSystem>().Pause();
		}
		foreach (GameObject gameObject3 in this.monsterMoveManager.missileBreakAnimators)
		{
			bool activeSelf = gameObject3.activeSelf;
			if (activeSelf)
			{
				gameObject3.GetComponent<MissileBreakAnimator>().Pause();
			}
		}
		foreach (GameObject gameObject4 in this.monsterMoveManager.playerMissileList)
		{
			bool activeSelf2 = gameObject4.activeSelf;
			if (activeSelf2)
			{
				gameObject4.GetComponent<PlayerMissile>().Pause();
				gameObject4.GetComponent<ParticleSystem>().Pause();
			}
		}
		foreach (Pad pad in this.padsList)
		{
			pad.Pause();
		}
		bool configSFX = this.configSFX;
		if (configSFX)
		{
			for (int i = 0; i < this.combatSkills.Count; i++)
			{
				bool flag3 = this.combatSkills[i].IsActive() && this.combatSkills[i].skillSoundSource != null && this.combatSkills[i].skillSoundSource.loop;
				if (flag3)
				{
					this.combatSkills[i].skillSoundSource.Stop();
				}
			}
		}
		bool flag4 = this.killCheatCountLeft > 4;
		if (flag4)
		{
			this.cheatButton.SetActive(true);
		}
	}

	/// <summary>
	/// Resumes nothing by itself. It arms a three-step countdown using RESUME_WAIT_TIME, hides the
	/// pause, fade and help panels, shows the pause button again and sets the status to
	/// RESUME_WAIT_COUNTDOWN. Objects frozen by Pause are not unpaused in this method.
	/// </summary>
	public override void Resume()
	{
		// The count goes back to 3 on every call, so resuming again mid-countdown starts the count
		// over.
		this.resumeWaitCount = 3;
		this.resumeWaitTime = CombatPlayManager.RESUME_WAIT_TIME;
		this.resumeWaitCountDown.SetActive(true);
		bool flag = this.configSFX;
		if (flag)
		{
			AudioSource.PlayClipAtPoint(this.resumeCountSound, base.transform.position);
		}
		// The label is filled at once, so the first number is visible as soon as the countdown
		// object appears.
		this.resumeWaitCountDown.GetComponentInChildren<UILabel>().text = this.resumeWaitCount.ToString();
		this.pauseButton.SetActive(true);
		this.fadePanel.SetActive(false);
		this.pausePanel.SetActive(false);
		this.firstCombatHelperPanel.SetActive(false);
		this.stageStatus = StageStatus.RESUME_WAIT_COUNTDOWN;
	}

	/// <summary>
	/// Gives up from the pause menu. It sets combatResult.giveUp, reports mission counts through
	/// the CallMissionCountApi coroutine and clears panel history. Non-tower stages then go back
	/// carrying combatResult, and tower stages go to the theme scene without it.
	/// </summary>
	public override void PauseExit()
	{
		base.combatResult.giveUp = true;
		base.StartCoroutine("CallMissionCountApi");
		this.ingamePanel.SceneManager.ResetPanelHistory();
		bool flag = this.ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER;
		if (flag)
		{
			this.ingamePanel.SceneManager.GoBack(this.combatResult);
		}
		else
		{
			this.ingamePanel.SceneManager.GoToScene("theme", null);
		}
	}

	/// <summary>
	/// Retries after a failure. It marks combatResult.reStage, stops the defeat countdown sound and
	/// disables the three fail-panel buttons, so the choice is taken only once.
	/// </summary>
	public void ReStageExit()
	{
		bool flag = false;
		base.combatResult.reStage = true;
		bool flag2 = this.configSFX;
		if (flag2)
		{
			this.defeatCountDownSound.Stop();
		}
		this.failExitButton.isEnabled = false;
		this.reStageButton.GetComponent<UIImageButton>().isEnabled = false;
		this.beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
		// Indices 0 to 2 of bonusXp are read without a check, so stageEndResult.bonusXp must hold
		// at least three entries.
		for (int i = 0; i < 3; i++)
		{
			base.combatResult.SetExp(i, this.stageEndResult.bonusXp[i]);
		}
		// Experience is shown only when turn is above 1, and the retry then continues in
		// FailExpShowEnd. With turn at 1 there is nothing to sum, and the stage restarts at once.
		bool flag3 = this.turn > 1;
		if (flag3)
		{
			this.failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
			this.failExpPanel.SetActive(true);
			bool flag4 = Zenrilin.Support.Constant.dailyEvent != null && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Zenrilin.Support.Constant.dailyEvent.isInTime;
			if (flag4)
			{
				this.expEventLabelToFail.SetActive(true);
			}
			else
			{
				this.expEventLabelToFail.SetActive(false);
			}
			this.failPanelMonsterGrid.SetActive(flag);
			this.failExpLevelLabel.text = this.player.level.ToString();
			// The loops sum the first turn - 1 entries. For turn 3 the label counts up to
			// gainedXp[0] + gainedXp[1].
			int num = 0;
			for (int j = 0; j < this.turn - 1; j++)
			{
				num += this.stageEndResult.gainedXp[j];
			}
			int num2 = 0;
			for (int k = 0; k < this.turn - 1; k++)
			{
				num2 += this.stageEndResult.bonusXp[k];
			}
			this.vipBenefitCounterToFailExp.gameObject.SetActive(false);
			this.failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, (float)num, 0, 1f);
			// When the level before battle was 50, the level is drawn red and the progress label
			// shows fixed text over an empty bar, with no progress animation.
			bool flag5 = this.oldPlayer.level == 50;
			if (flag5)
			{
				this.failExpLevelLabel.color = new Color(1f, 0f, 0f);
				this.failExpProgressLabel.text = "Max Level";
				this.failExpProgressBar.sliderValue = 0f;
			}
			else
			{
				// Both branches count the label up to the new progress rate and slide the bar from
				// the old rate to the new one as fractions, so 40 to 65 becomes 0.4 to 0.65. They
				// differ only in StartSliding's fourth argument, which is 0 without a level-up and
				// 1 with one.
				bool flag6 = !this.stageEndResult.levelup;
				if (flag6)
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 0, true);
				}
				else
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 1, true);
				}
			}
			bool flag7 = this.configSFX;
			if (flag7)
			{
				this.expCountSound.Play();
			}
			// The retry exits pass true to FailExpShowEnd, and FailExit passes false.
			base.StartCoroutine("FailExpShowEnd", true);
		}
		else
		{
			// With no experience to show, missions are reported and ReStage runs directly,
			// skipping FailExpShowEnd.
			base.StartCoroutine("CallMissionCountApi");
			this.ReStage();
		}
	}

	/// <summary>
	/// Works like ReStageExit, but it also disables the retry button and first moves both
	/// combatResult and the stage parameter one stage back.
	/// </summary>
	public void BeforeStageExit()
	{
		bool flag = false;
		base.combatResult.reStage = true;
		bool flag2 = this.configSFX;
		if (flag2)
		{
			this.defeatCountDownSound.Stop();
		}
		this.failExitButton.isEnabled = false;
		this.reStageButton.GetComponent<UIImageButton>().isEnabled = false;
		this.beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
		this.retryButton.isEnabled = false;
		// Inside a theme the stage number drops by one, so stage 3 becomes 2. From stage 1 it
		// moves to stage 5 of the previous theme, so theme 4 stage 1 becomes theme 3 stage 5.
		// combatResult and stageParam.stage are changed together so that they agree.
		bool flag3 = this.ingamePanel.stageParam.StageNum != 1;
		if (flag3)
		{
			base.combatResult.stageNum--;
			this.ingamePanel.stageParam.stage.stageNum--;
		}
		else
		{
			base.combatResult.themeNum = this.ingamePanel.stageParam.ThemeNum - 1;
			base.combatResult.stageNum = 5;
			this.ingamePanel.stageParam.stage.themeNum--;
			this.ingamePanel.stageParam.stage.stageNum = 5;
			// Backgrounds are swapped only while ThemeNum is below 6. The names are built as
			// "IngameBgTheme" plus the number plus "_2" for bgSprite and "_1" for bgSpriteOdd, and
			// each atlas is loaded from Resources under IngameBackground.
			bool flag4 = this.ingamePanel.stageParam.ThemeNum < 6;
			if (flag4)
			{
				string text = "IngameBgTheme" + this.ingamePanel.stageParam.ThemeNum.ToString() + "_2";
				string text2 = "IngameBgTheme" + this.ingamePanel.stageParam.ThemeNum.ToString() + "_1";
				UIAtlas component = Resources.Load<GameObject>("IngameBackground/" + text).GetComponent<UIAtlas>();
				UIAtlas component2 = Resources.Load<GameObject>("IngameBackground/" + text2).GetComponent<UIAtlas>();
				foreach (UISprite uisprite in this.bgSprite)
				{
					uisprite.atlas = component;
					uisprite.spriteName = text;
					bool hard = this.ingamePanel.stageParam.hard;
					if (hard)
					{
						// In hard mode each sprite gets a red tint, a lighter one below theme 4
						// and a stronger one from theme 4 on.
						uisprite.color = ((this.ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f, 0.7372549f, 0.7372549f, 1f) : new Color(1f, 0.5137255f, 0.5137255f, 1f));
					}
				}
				foreach (UISprite uisprite2 in this.bgSpriteOdd)
				{
					uisprite2.atlas = component2;
					uisprite2.spriteName = text2;
					bool hard2 = this.ingamePanel.stageParam.hard;
					if (hard2)
					{
						uisprite2.color = ((this.ingamePanel.stageParam.ThemeNum < 4) ? new Color(1f, 0.7372549f, 0.7372549f, 1f) : new Color(1f, 0.5137255f, 0.5137255f, 1f));
					}
				}
				this.bgColorEffect.SetOriginColor();
			}
		}
		for (int i = 0; i < 3; i++)
		{
			base.combatResult.SetExp(i, this.stageEndResult.bonusXp[i]);
		}
		bool flag5 = this.turn > 1;
		if (flag5)
		{
			this.failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
			this.failExpPanel.SetActive(true);
			bool flag6 = Zenrilin.Support.Constant.dailyEvent != null && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Zenrilin.Support.Constant.dailyEvent.isInTime;
			if (flag6)
			{
				this.expEventLabelToFail.SetActive(true);
			}
			else
			{
				this.expEventLabelToFail.SetActive(false);
			}
			this.failPanelMonsterGrid.SetActive(flag);
			this.failExpLevelLabel.text = this.player.level.ToString();
			int num = 0;
			for (int k = 0; k < this.turn - 1; k++)
			{
				num += this.stageEndResult.gainedXp[k];
			}
			int num2 = 0;
			for (int l = 0; l < this.turn - 1; l++)
			{
				num2 += this.stageEndResult.bonusXp[l];
			}
			this.vipBenefitCounterToFailExp.gameObject.SetActive(false);
			this.failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, (float)num, 0, 1f);
			bool flag7 = this.oldPlayer.level == 50;
			if (flag7)
			{
				this.failExpLevelLabel.color = new Color(1f, 0f, 0f);
				this.failExpProgressLabel.text = "Max Level";
				this.failExpProgressBar.sliderValue = 0f;
			}
			else
			{
				bool flag8 = !this.stageEndResult.levelup;
				if (flag8)
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 0, true);
				}
				else
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 1, true);
				}
			}
			bool flag9 = this.configSFX;
			if (flag9)
			{
				this.expCountSound.Play();
			}
			base.StartCoroutine("FailExpShowEnd", true);
		}
		else
		{
			base.StartCoroutine("CallMissionCountApi");
			this.ReStage();
		}
	}

	/// <summary>
	/// Leaves after a failure. It sets failExitClicked, disables the buttons and copies bonus
	/// experience like the retry exits. With experience to show it continues in FailExpShowEnd with
	/// false; otherwise it reports missions and leaves the way PauseExit does, but without setting
	/// giveUp.
	/// </summary>
	public void FailExit()
	{
		bool flag = false;
		this.failExitClicked = true;
		bool flag2 = this.configSFX;
		if (flag2)
		{
			this.defeatCountDownSound.Stop();
		}
		this.failExitButton.isEnabled = false;
		this.retryButton.isEnabled = false;
		this.beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
		for (int i = 0; i < 3; i++)
		{
			base.combatResult.SetExp(i, this.stageEndResult.bonusXp[i]);
		}
		bool flag3 = this.turn > 1;
		if (flag3)
		{
			this.failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
			this.failExpPanel.SetActive(true);
			bool flag4 = Zenrilin.Support.Constant.dailyEvent != null && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Zenrilin.Support.Constant.dailyEvent.isInTime;
			if (flag4)
			{
				this.expEventLabelToFail.SetActive(true);
			}
			else
			{
				this.expEventLabelToFail.SetActive(false);
			}
			this.failPanelMonsterGrid.SetActive(flag);
			this.failExpLevelLabel.text = this.player.level.ToString();
			int num = 0;
			for (int j = 0; j < this.turn - 1; j++)
			{
				num += this.stageEndResult.gainedXp[j];
			}
			int num2 = 0;
			for (int k = 0; k < this.turn - 1; k++)
			{
				num2 += this.stageEndResult.bonusXp[k];
			}
			this.vipBenefitCounterToFailExp.gameObject.SetActive(false);
			this.failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, (float)num, 0, 1f);
			bool flag5 = this.oldPlayer.level == 50;
			if (flag5)
			{
				this.failExpLevelLabel.color = new Color(1f, 0f, 0f);
				this.failExpProgressLabel.text = "Max Level";
				this.failExpProgressBar.sliderValue = 0f;
			}
			else
			{
				bool flag6 = !this.stageEndResult.levelup;
				if (flag6)
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 0, true);
				}
				else
				{
					this.failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, (float)this.player.levelupProgressRate, "%", 0, 1f);
					this.failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(this.oldPlayer.levelupProgressRate / 100f, this.player.levelupProgressRate / 100f, 1f, 1, true);
				}
			}
			bool flag7 = this.configSFX;
			if (flag7)
			{
				this.expCountSound.Play();
			}
			base.StartCoroutine("FailExpShowEnd", false);
		}
		else
		{
			base.StartCoroutine("CallMissionCountApi");
			this.ingamePanel.SceneManager.ResetPanelHistory();
			bool flag8 = this.ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER;
			if (flag8)
			{
				this.ingamePanel.SceneManager.GoBack(this.combatResult);
			}
			else
			{
				this.ingamePanel.SceneManager.GoToScene("theme", null);
			}
		}
	}

	/// <summary>
	/// Disables all end-of-combat buttons before leaving so the scene change cannot be triggered
	/// twice; the running combat missions' counts are reported as on the other exits.
	/// </summary>
	private void MoveStage()
	{
		bool flag = false;
		this.combatEndConfirmButton.isEnabled = flag;
		this.combatEndReStageButton.isEnabled = flag;
		this.reHuntingButton.isEnabled = flag;
		base.StartCoroutine("CallMissionCountApi");
		this.ingamePanel.SceneManager.ResetPanelHistory();
		// Tower stages go to the theme scene, and others go back passing combatResult.
		bool flag2 = this.ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER;
		if (flag2)
		{
			this.ingamePanel.SceneManager.GoBack(this.combatResult);
		}
		else
		{
			this.ingamePanel.SceneManager.GoToScene("theme", null);
		}
	}

	/// <summary>
	/// After 1.5 seconds this sets rehuntingPass and calls ReStage again. The flag sends that
	/// second call past the tower charging branch and onto the rebuild path.
	/// </summary>
	private IEnumerator TowerReHuntingCostDelay()
	{
		yield return new WaitForSeconds(1.5f);
		this.rehuntingPass = true;
		this.ReStage();
		yield break;
	}

	/// <summary>
	/// A tower retry passes through here twice: first with rehuntingPass false to check and take
	/// the cost, then through TowerReHuntingCostDelay with it true to rebuild. Non-tower stages and
	/// the second tower call reset the capture and fail panels, then either reopen StageReadyPanel
	/// or restart the tower combat in place.
	/// </summary>
	private void ReStage()
	{
		bool flag = false;
		this.bgSpeed = 2f;
		this.camera3D.GetComponent<CameraShake>().SetOriginPosition(this.camera3D.GetComponent<CameraShake>().originPosition);
		bool flag2 = this.ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && !this.rehuntingPass;
		if (flag2)
		{
			Zenrilin.Model.Player player = SessionUtil.FindPlayer();
			// The player must pay unless a VIP free re-combat remains. With a remaining count
			// below 1 and HasMoney(NEP, 500) false, the charge popup opens and ReStage stops here;
			// the flow then goes on through ReHuntNepPopupOk or ReHuntNepPopupCancel.
			bool flag3 = Zenrilin.Support.Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT) < 1 && !player.HasMoney(MoneyType.NEP, 500);
			if (flag3)
			{
				this.isReHuntNepCharging = true;
				this.ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, new Action(this.ReHuntNepPopupOk), new Action(this.ReHuntNepPopupCancel));
				return;
			}
			this.reHuntingButton.isEnabled = flag;
			this.combatEndConfirmButton.isEnabled = flag;
			// towerRetryCount is raised here, before the inventory check. A value of 1 or more
			// later makes ReStage and OnClickGoIngame restart the tower combat in place instead of
			// opening a new IngamePanel.
			this.towerRetryCount++;
			// A full monster inventory stops the retry. The delegate passed in opens the inventory
			// scene.
			bool flag4 = InventoryData.CheckMonsterInventoryFull(delegate
			{
				this.ingamePanel.SceneManager.GoToScene("inventory", null);
			});
			if (flag4)
			{
				return;
			}
			bool possibleCombat = this.stageReadyDeckSelectPanel.GetParam().stage.possibleCombat;
			if (possibleCombat)
			{
				// The VIP count is read again. With none left, 500 NEP is deducted (passed as
				// -500) and the header shows the change; when a free retry remains, nothing is
				// deducted here.
				bool flag5 = Zenrilin.Support.Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT) < 1;
				if (flag5)
				{
					player.TakTakMoney(MoneyType.NEP, -500);
					SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
					this.ingamePanel.SceneManager.HeaderPanel.AnimateLastChange(1f);
				}
				// ReStage continues from TowerReHuntingCostDelay after 1.5 seconds.
				base.StartCoroutine("TowerReHuntingCostDelay");
			}
			else
			{
				this.ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "COULDNT_START_STAGE", null, null);
			}
		}
		else
		{
			this.ResetSkillCount();
			bool activeSelf = this.captureMonsterPanel.activeSelf;
			if (activeSelf)
			{
				this.captureMonsterDragPanel.ResetPosition();
				this.captureMonsterPanel.SetActive(flag);
			}
			// An open fail panel is reset for the next failure. The title text returns to the
			// plain fail title, retry and exit are enabled, and the before-stage button is
			// re-enabled only if it is shown. The restage button is hidden and the panel is
			// closed.
			bool activeSelf2 = this.failPanel.activeSelf;
			if (activeSelf2)
			{
				this.failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE");
				this.failExpPanel.SetActive(true);
				bool flag6 = Zenrilin.Support.Constant.dailyEvent != null && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Zenrilin.Support.Constant.dailyEvent.isInTime;
				if (flag6)
				{
					this.expEventLabelToFail.SetActive(true);
				}
				else
				{
					this.expEventLabelToFail.SetActive(false);
				}
				this.failPanelMonsterGrid.SetActive(true);
				this.failExpPanel.SetActive(flag);
				this.retryButton.isEnabled = true;
				this.retryButton.gameObject.SetActive(true);
				this.failExitButton.isEnabled = true;
				bool activeSelf3 = this.beforeStageButton.activeSelf;
				if (activeSelf3)
				{
					this.beforeStageButton.GetComponent<UIImageButton>().isEnabled = true;
				}
				bool activeSelf4 = this.reStageButton.activeSelf;
				if (activeSelf4)
				{
					this.reStageButton.SetActive(flag);
				}
				this.failPanel.SetActive(flag);
			}
			// Non-tower stages return to StageReadyPanel with the same stage and difficulty. The
			// header's back button goes back, and panel history is reset both before and after the
			// panel is shown.
			bool flag7 = this.ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER;
			if (flag7)
			{
				this.ingamePanel.SceneManager.ResetPanelHistory();
				this.ingamePanel.SceneManager.ShowPanel("StageReadyPanel", new object[]
				{
					this.ingamePanel.stageParam.stage,
					this.ingamePanel.stageParam.hard,
					true
				});
				this.ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions
				{
					BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
					MainVisible = true,
					NepVisible = true,
					TuneVisible = true
				};
				this.ingamePanel.SceneManager.HeaderPanel.Options = this.ingamePanel.HeaderOptions;
				this.ingamePanel.SceneManager.ResetPanelHistory();
				this.ingamePanel.SceneManager.HeaderPanel.BackAction = delegate()
				{
					this.ingamePanel.SceneManager.GoBack(null);
				};
				this.deckSettingButton.SetActive(true);
				this.fadePanel.SetActive(true);
			}
			else
			{
				// Tower retries hide the combat panels and clear all four buff and debuff icon
				// panels before the next combat.
				this.fadePanel.SetActive(flag);
				this.topPanel.SetActive(flag);
				this.bottomPanel.SetActive(flag);
				this.fadePanel3D.SetActive(flag);
				this.playerBuffIconPanel.GetComponent<BuffIconManager>().AllReset();
				this.playerDebuffIconPanel.GetComponent<BuffIconManager>().AllReset();
				this.enemyBuffIconPanel.GetComponent<BuffIconManager>().AllReset();
				this.enemyDebuffIconPanel.GetComponent<BuffIconManager>().AllReset();
				// With towerRetryCount at 1 or more, the combat restarts in place through
				// ReStageStart and vipFreeChance is set from freeHoleSameMonster. With 0, a fresh
				// IngamePanel is shown with the "tower" argument.
				bool flag8 = this.towerRetryCount >= 1;
				if (flag8)
				{
					this.ReStageStart();
					this.ingamePanel.stageParam.vipFreeChance = ((Zenrilin.Support.Constant.clientVIPInformation.vipFree.freeHoleSameMonster > 0) ? VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT : VIP_GIFT_TYPE.NONE);
				}
				else
				{
					this.ingamePanel.SceneManager.ShowPanel("IngamePanel", new object[]
					{
						"tower"
					});
				}
			}
		}
	}

	/// <summary>
	/// Shows the deck setting button again when the large card popup closes. OnLargeCardPopShow
	/// hides it while the popup is open.
	/// </summary>
	public void OnLargeCardPopBack()
	{
		this.deckSettingButton.SetActive(true);
	}

	public void OnLargeCardPopShow()
	{
		this.deckSettingButton.SetActive(false);
	}

	/// <summary>
	/// Handles the start button of the stage-ready panel. The checks run in order, and each failure
	/// ends the click: a missing player or stage shows an error popup, too little NEP or TUNE opens
	/// the matching charge popup, a full gem or monster inventory stops, and a stage that cannot be
	/// fought shows COULDNT_START_STAGE. Money is deducted only after all of them pass.
	/// </summary>
	private void OnClickGoIngame()
	{
		bool flag = false;
		Zenrilin.Model.Player player = SessionUtil.FindPlayer();
		bool flag2 = player == null || this.stageReadyDeckSelectPanel.GetParam().stage == null;
		if (flag2)
		{
			this.ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DEBUG_MSG_2441", null, null);
		}
		else
		{
			bool flag3 = this.stageReadyDeckSelectPanel.elixirNepPrice > 0 && !player.HasMoney(MoneyType.NEP, this.stageReadyDeckSelectPanel.elixirNepPrice);
			if (flag3)
			{
				this.ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, null, null);
			}
			else
			{
				// TUNE is checked against play fee plus elixir TUNE price together, so a fee of 10
				// and elixirs of 5 need 15.
				bool flag4 = !player.HasMoney(MoneyType.TUNE, this.stageReadyDeckSelectPanel.GetParam().stage.playFee + this.stageReadyDeckSelectPanel.elixirTunePrice);
				if (flag4)
				{
					this.ingamePanel.SceneManager.PopupChargeMoney(MoneyType.TUNE, null, null);
				}
				else
				{
					bool flag5 = InventoryData.CheckGemInventoryFull(true, delegate
					{
						this.ingamePanel.SceneManager.GoToScene("gem", null);
					});
					if (flag5)
					{
						return;
					}
					bool flag6 = InventoryData.CheckMonsterInventoryFull(delegate
					{
						this.ingamePanel.SceneManager.GoToScene("inventory", null);
					});
					if (!flag6)
					{
						bool possibleCombat = this.stageReadyDeckSelectPanel.GetParam().stage.possibleCombat;
						if (!possibleCombat)
						{
							this.ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "COULDNT_START_STAGE", null, null);
						}
						else
						{
							// The chosen deck, the costs, the current music, sound and vibration
							// settings, the elixir selections, the auto-combat time and the bait
							// are copied into stageParam. The three settings are also kept in the
							// manager's own fields.
							this.ingamePanel.stageParam.deckType = this.stageReadyDeckSelectPanel.DeckType;
							this.ingamePanel.stageParam.costNep = this.stageReadyDeckSelectPanel.elixirNepPrice + this.stageReadyDeckSelectPanel.GetParam().stage.playFeeNep;
							this.ingamePanel.stageParam.costTune = this.stageReadyDeckSelectPanel.GetParam().stage.playFee + this.stageReadyDeckSelectPanel.elixirTunePrice;
							StageStartParam stageParam = this.ingamePanel.stageParam;
							bool flag7 = Zenrilin.Support.Constant.Configuration("bgm", default(bool?));
							stageParam.configBGM = flag7;
							this.configBGM = flag7;
							StageStartParam stageParam2 = this.ingamePanel.stageParam;
							flag7 = Zenrilin.Support.Constant.Configuration("sfx", default(bool?));
							stageParam2.configSFX = flag7;
							this.configSFX = flag7;
							StageStartParam stageParam3 = this.ingamePanel.stageParam;
							flag7 = Zenrilin.Support.Constant.Configuration("vibrate", default(bool?));
							stageParam3.configVibrate = flag7;
							this.configVibrate = flag7;
							// elixirs is read at indices 0 to 3 as power, hp, shield and time, so
							// it must hold at least four entries.
							this.ingamePanel.stageParam.elixirPower = this.stageReadyDeckSelectPanel.elixirs[0].Selected;
							this.ingamePanel.stageParam.elixirHp = this.stageReadyDeckSelectPanel.elixirs[1].Selected;
							this.ingamePanel.stageParam.elixirShield = this.stageReadyDeckSelectPanel.elixirs[2].Selected;
							this.ingamePanel.stageParam.elixirTime = this.stageReadyDeckSelectPanel.elixirs[3].Selected;
							this.ingamePanel.stageParam.autoCombat = this.stageReadyDeckSelectPanel.autoCombatElixir.GetAddTimeByStep();
							this.ingamePanel.stageParam.bait = this.stageReadyDeckSelectPanel.GetParam().bait;
							this.ingamePanel.stageParam.stage = this.stageReadyDeckSelectPanel.GetParam().stage;
							// Stage information is saved before any money is taken.
							this.stageReadyDeckSelectPanel.SaveStageInformation(player);
							bool flag8 = this.stageReadyDeckSelectPanel.elixirNepPrice > 0;
							if (flag8)
							{
								player.TakTakMoney(MoneyType.NEP, -this.stageReadyDeckSelectPanel.elixirNepPrice);
								SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
							}
							// TUNE is charged on every start as a negative amount covering play
							// fee and elixir price. NEP is charged above only when the elixirs
							// cost NEP.
							player.TakTakMoney(MoneyType.TUNE, -this.stageReadyDeckSelectPanel.GetParam().stage.playFee - this.stageReadyDeckSelectPanel.elixirTunePrice);
							SceneManager.Instance.HeaderPanel.TunePanel.SetValue(player.tune, player.maxTune);
							// A tower run after a retry restarts in place with StartReStage(true).
							// A first tower run may be marked as a VIP free combat when the stage
							// has a NEP fee and a free combat remains, and then passes false.
							// Other dungeons always pass true.
							bool flag9 = this.ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER;
							if (flag9)
							{
								bool flag10 = this.towerRetryCount > 0;
								if (flag10)
								{
									this.rouletteShowEnd = false;
									this.ingamePanel.SceneManager.HeaderPanel.AnimateLastChange(1f);
									base.StartCoroutine("StartReStage", true);
								}
								else
								{
									bool flag11 = this.stageReadyDeckSelectPanel.GetParam().stage.playFeeNep > 0 && Zenrilin.Support.Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT) > 0;
									if (flag11)
									{
										this.ingamePanel.stageParam.vipFreeChance = VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT;
									}
									this.ingamePanel.SceneManager.HeaderPanel.AnimateLastChange(1f);
									base.StartCoroutine("StartReStage", flag);
								}
							}
							else
							{
								this.ingamePanel.SceneManager.HeaderPanel.AnimateLastChange(1f);
								base.StartCoroutine("StartReStage", true);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the bait and loading popups and blocks clicks for 1.5 seconds. With restart true it
	/// calls ReStageStart; with false it hides the deck panel and header back controls itself and
	/// sets ingamePanel.panelInit instead.
	/// </summary>
	private IEnumerator StartReStage(bool restart)
	{
		this.ingamePanel.SceneManager.RemovePopup("BuyBaitPopup");
		this.ingamePanel.SceneManager.RemovePopup("LoadingPopup");
		this.ingamePanel.SceneManager.EnableClick(false, 0f);
		yield return new WaitForSeconds(1.5f);
		this.ingamePanel.SceneManager.EnableClick(true, 0f);
		bool flag = restart;
		if (flag)
		{
			this.ReStageStart();
		}
		else
		{
			this.stageReadyDeckSelectPanel.gameObject.SetActive(false);
			this.deckSettingButton.SetActive(false);
			this.ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
			this.ingamePanel.SceneManager.HeaderPanel.Options = this.ingamePanel.HeaderOptions;
			this.ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
			this.ingamePanel.SceneManager.HeaderPanel.BackAction = null;
			this.ingamePanel.panelInit = true;
		}
		yield break;
	}

	/// <summary>
	/// Hides the deck-select panel, deck button, fade panel and header back controls, and clears
	/// the header options and back action. It then starts ReStageStartSetting as a coroutine.
	/// </summary>
	private void ReStageStart()
	{
		bool flag = false;
		this.stageReadyDeckSelectPanel.gameObject.SetActive(flag);
		this.deckSettingButton.SetActive(flag);
		this.ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
		this.ingamePanel.SceneManager.HeaderPanel.Options = this.ingamePanel.HeaderOptions;
		this.ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(flag);
		this.ingamePanel.SceneManager.HeaderPanel.BackAction = null;
		this.fadePanel.SetActive(flag);
		base.StartCoroutine(this.ReStageStartSetting());
	}

	/// <summary>
	/// Opens the deck scene, passing whether the stage is hard.
	/// </summary>
	private void CombatDeckSettingButtonClick()
	{
		this.ingamePanel.SceneManager.GoToScene("deck", this.ingamePanel.stageParam.hard);
	}
}
