/*
 * Handles the end of a stage and the damage side of combat. Per-frame handlers for the finish,
 * fail, retry-wait and resume-countdown states tick timers and update labels. The damage methods
 * change the player's or monster's HP and then hand off to PlayerDead or MonsterDead. PlayerDead,
 * and MonsterDead on the third turn, set wasCallCoroutineStageResult, and every damage method does
 * nothing while that flag is set. ShowGainMonster waits on the combat calculation coroutine before
 * reading stageEndResult, and ProcessFinish reads the same result to count experience. Shared
 * fields such as turn, stageStatus, beforeStatus, skillOpt and the retry counters link these
 * steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public partial class IngameManager : CombatPlayManager
{
	/// <summary>
	/// Coroutine that reloads player from the session, compares it with oldPlayer and shows the
	/// level-up panel for levelUpShowTime seconds. The first three rows (base HP, max deck cost,
	/// max friend) each appear only when the new value is larger. For example, baseHp 120 before
	/// and 130 after shows 120, the arrow text, then 130. Buttons stay disabled for the whole
	/// display time.
	/// </summary>
	IEnumerator ShowLevelUp(bool changeScene)
	{
		// 서버에서 레벨을 가져온다
		player = SessionUtil.FindPlayer();
		
		newLevelLabel.text = player.level.ToString();
		combatResult.levelUp = true;
		
		// 최대 체력이 증가했을 때
		if(oldPlayer.baseHp < player.baseHp)
		{
			// Old value first, then the arrow text inside a white colour tag, then the new value
			// inside a second colour tag; the bracketed hex codes are inline colour markup read by
			// the label.
			levelUpInfoNum[0].text = oldPlayer.baseHp.ToString() + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]"+ player.baseHp.ToString();
			levelUpInfoNum[0].gameObject.SetActive(true);
			levelUpInfoText[0].gameObject.SetActive(true);
		}
		else
		{
			levelUpInfoNum[0].gameObject.SetActive(false);
			levelUpInfoText[0].gameObject.SetActive(false);
		}

		// 덱 코스트 상한이 증가했을 때
		if(oldPlayer.maxDeckCost < player.maxDeckCost)
		{
			levelUpInfoNum[1].text = oldPlayer.maxDeckCost.ToString() + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]"+ player.maxDeckCost.ToString();
			levelUpInfoNum[1].gameObject.SetActive(true);
			levelUpInfoText[1].gameObject.SetActive(true);
			// Only the deck cost row records a flag in combatResult; the HP and friend rows only
			// change what is displayed.
			combatResult.maxCostIncrease = true;
		}
		else
		{
			levelUpInfoNum[1].gameObject.SetActive(false);
			levelUpInfoText[1].gameObject.SetActive(false);
		}
		
		// 서포터 티켓이 증가했을 때
		if(oldPlayer.maxFriend < player.maxFriend)
		{
			levelUpInfoNum[2].text = oldPlayer.maxFriend.ToString() + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]"+ player.maxFriend.ToString();
			levelUpInfoNum[2].gameObject.SetActive(true);
			levelUpInfoText[2].gameObject.SetActive(true);
		}
		else
		{
			levelUpInfoNum[2].gameObject.SetActive(false);
			levelUpInfoText[2].gameObject.SetActive(false);
		}
		
		// The fourth row has no comparison and is shown on every level-up.
		levelUpInfoNum[3].gameObject.SetActive(true);
		levelUpInfoText[3].gameObject.SetActive(true);
		
		// 레벨업 패널 보여준다
		levelUpPanel.SetActive(true);

		// Both grids are sorted and repositioned after the rows are toggled, so the layout matches
		// the rows now shown.
		levelUpInfoNumGrid.sorted = true;
		levelUpInfoNumGrid.Reposition();
		levelUpInfoTextGrid.sorted = true;
		levelUpInfoTextGrid.Reposition();
		
		// 기존 BE재생을 멈추고..
		gameObject.GetComponent<AudioSource>().Stop();
		// 레벨업 사운드
		if(configSFX == true)
		{
			// The jingle replaces the manager's own clip with looping turned off, and the voice
			// plays separately as a one-shot at the object's position.
			gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Common/se_tier_upgrade");
			gameObject.GetComponent<AudioSource>().loop = false;
			gameObject.GetComponent<AudioSource>().Play();
			
			AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_levelup"), gameObject.transform.position);
		}
		
		SetButtonsEnable(false);
		
		yield return new WaitForSeconds(levelUpShowTime);
		
		// With no scene change, every row label is hidden (not just the ones shown) and the panel
		// and buttons are restored; with changeScene true they are left as they are.
		if(changeScene == false)
		{
			foreach(UILabel lb in levelUpInfoNum)
			{
				lb.gameObject.SetActive(false);
			}
			foreach(UILabel lb in levelUpInfoText)
			{
				lb.gameObject.SetActive(false);
			}
			
			levelUpPanel.SetActive(false);
			SetButtonsEnable(true);
		}
	}
	
	/// <summary>
	/// Coroutine for the win screen. It first waits for CallCalculateCombatApi because
	/// stageEndResult is read right after. It then fills the reward cards, sets the tower- or
	/// stage-specific buttons and header, and plays the gem animation when stageStartResult carries
	/// a gem. It ends by setting stageStatus to FINISH.
	/// </summary>
	IEnumerator ShowGainMonster()
	{
	
		yield return StartCoroutine("CallCalculateCombatApi");

		// 획득 몬스터(보상 몬스터) 카드를 세팅한다
		for(int i=0; i<captureMonsterCard.Count; i++)
		{
			// Cards are filled by index, so stageEndResult.monsters needs at least as many entries
			// as captureMonsterCard.
			captureMonsterCard[i].Monster = stageEndResult.monsters[i];
			captureMonsterCard[i].StatLabel.text = stageEndResult.monsters[i].monsterName;
			captureMonsterCard[i].StatLabel.enabled = true;
			captureMonsterCard[i].UpdateChampionshipBand(ingamePanel.stageParam.stage, false);
		}
		
		SetResultLabel();
		
		// 텍스쳐를 꺼준다
		fadePanel.SetActive(true);
		
		// 일일 타워 시간에서만 사냥하기 버튼 없애준다.
		if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && towerRetryCount > 0)
		{
			// Tower with retries already used hides the re-hunt button; tower with towerRetryCount
			// 0 instead shows the header with NepVisible and hides its back panel.
			reHuntingButtonObject.SetActive(false);
		}
		else if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && towerRetryCount == 0)
		{
			this.ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions() { NepVisible = true };
			ingamePanel.SceneManager.HeaderPanel.Options = this.ingamePanel.HeaderOptions;
			ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
		}
		
		captureMonsterPanel.SetActive(true);
		
		// 스테이지면 보석을 때려준다. 타워면 보석은 없다
		if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
		{
			reHuntingCountLabel.gameObject.SetActive(false);
			reHuntingBackAnimator.gameObject.SetActive(false);
			
			// 타워에서 vip가 무료로 재사냥 하기 안내 표시
			if(Constant.clientVIPInformation != null)
			{
				vipBenefitCounterRehunting.gameObject.SetActive(true);
				vipBenefitCounterRehunting.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT, Constant.clientVIPInformation, 0);
			}
			else
			{
				vipBenefitCounterRehunting.gameObject.SetActive(false);
			}
		}
		else
		{
			
			// While the gem animation plays, the reward cards are hidden and the coroutine yields
			// once per frame until gemAniPassed becomes true; the cards are shown again after
			// either branch.
			if(stageStartResult.gem != null)
			{
				captureMonsterGem.SetActive(true);
				captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.SetGem(stageStartResult.gem, true);
				foreach(MonsterCard mc in captureMonsterCard)
				{
					mc.gameObject.SetActive(false);
				}
					
				while(!gemAniPassed)
				{
					yield return null;
				}
			}
			else
			{
				// Set here so the flag reads the same as after a finished gem animation.
				gemAniPassed = true;
			}

			foreach(MonsterCard mc in captureMonsterCard)
			{
				mc.gameObject.SetActive(true);
			}	
		}
		
		// 경험치 이벤트가 진행중인지 체크
		if(Constant.dailyEvent != null && 
			Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && 
			Constant.dailyEvent.isInTime)
		{
			expEventLabel.SetActive(true);
		}
		else
		{
			expEventLabel.SetActive(false);
		}
		
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().SceneManager = ingamePanel.SceneManager;
		
		SetButtonsEnable(false);
		
		// The stage is marked finished only after all result panels are set up.
		stageStatus = StageStatus.FINISH;
		
		// 전투 BGM 재생
		if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER &&  this.configBGM)	// 타워중이면 BGM 재생
		{
			gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ready_bgm");
			gameObject.GetComponent<AudioSource>().loop = true;
            gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
			gameObject.GetComponent<AudioSource>().Play();
		}
	}
	
	/// <summary>
	/// Per-frame handler for the finished state. In a tower with towerRetryCount 0, it runs the
	/// re-hunt countdown while the button is enabled, nothing is charging and no advice popup is
	/// open. Separately, once newLabelShowed is set, it starts the experience animations a single
	/// time and clears the flag.
	/// </summary>
	protected override void ProcessFinish()
	{
		// 일일타워이고, 전투가 끝났고, 사용 가능하고, 넵 차지중이 아니고, 스마트 어드바이저가 닫혔을때(한번만 실행해야함)
		if(this.ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && this.towerRetryCount == 0 
				&& this.reHuntingButton.enabled && this.reHuntingButton.isEnabled && isReHuntNepCharging == false
				&& smartAdvicePop == false)
		{
			// smartAdvicePopEnd is a one-shot flag: on the first frame after the advice popup
			// closes it plays the count sound and clears itself.
			if(this.smartAdvicePopEnd == true)
			{
				this.reHuntingButton.isEnabled = true;
				smartAdvicePopEnd = false;
				if(configSFX == true)
				{
					AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/towerCount"), transform.position);
				}
			}
			
			reHuntingTime -= Time.deltaTime;
			
			// 일일 타워 재사냥 카운트 감소시킨다
			if(reHuntingCount > 0 && Mathf.CeilToInt(reHuntingTime) < reHuntingCount)
			{
				reHuntingCount = reHuntingCount - 1;		
				reHuntingCountLabel.text = reHuntingCount.ToString();
				reHuntingBackAnimator.PlayFromFrame(1);
				
				if(reHuntingCount == 0)
				{
					// Disabling the button also stops this countdown on later frames, because the
					// outer condition requires isEnabled.
					reHuntingButton.isEnabled = false;
				}
				
				// The tick plays only for counts 5 down to 0.
				if(configSFX == true && reHuntingCount < 6)
				{
					AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/towerCount"), transform.position);
				}

			}
		}
			
		// 경험치 관련  라벨들
		if(newLabelShowed)
		{
			// 새 유저 정보
			player = SessionUtil.FindPlayer();
			
			// Sums gained experience over the first turn stages; for example, turn 2 with gainedXp
			// 30 and 45 gives 75. The arrays need at least turn entries.
			int getXp = 0;
			for(int i=0; i<turn; i++)
			{
				getXp = getXp + stageEndResult.gainedXp[i];
			}
			int bonusXp = 0;
			for(int i=0; i<turn; i++)
			{
				bonusXp = bonusXp + stageEndResult.bonusXp[i];
			}
			
			vipBenefitCounterToExp.gameObject.SetActive(false);
			expLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, getXp, 0, 1);
			
			// Below level 50 the progress label counts to the new rate, and the bar slides from
			// the old rate to the new one after converting percent to 0..1, e.g. 40 to 65 slides
			// 0.4 to 0.65. The two branches differ only in the fourth StartSliding argument: 0
			// without a level-up, and 1 with one or when forceShowLevelup is set.
			if(oldPlayer.level < 50)
			{
				// 레벨 업을 하지 않았고 강제로 레벨업을 보여주는 조건도 아닐 때
				if(!stageEndResult.levelup && !forceShowLevelup)
				{
					expProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1);
					expProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate / 100.0f, player.levelupProgressRate  / 100.0f, 1, 0, true);
				}
				// 레벨업을 했거나 강제로 레벨업을 보여줘야 할 때
				else
				{
					expProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1);
					expProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate / 100.0f, player.levelupProgressRate  / 100.0f, 1, 1, true);
				}
			}
			else
			{
				// At level 50 or above, judged by oldPlayer, the level label turns red and the bar
				// is emptied.
				levelLabel.color = new Color(1,0,0);
				expProgressLabel.text = "Max Level";
				expProgressBar.sliderValue = 0.0f;
			}

			if(configSFX == true)
			{
				expCountSound.Play();
			}
			
			// Cleared so the counting effects start only once.
			newLabelShowed = false;
		}
	}
	
	
	/// <summary>
	/// Per-frame handler for the failed state. While retries remain, nothing is charging, no advice
	/// popup is open and exit has not been clicked, it counts retryTime down and lowers retryCount
	/// in whole-second steps, in the same way as the re-hunt countdown.
	/// </summary>
	protected override void ProcessFail()
	{
		// 도전 가능 횟수가 있고, 넵 차징중이 아니며, VIP 초기 지출 여부가 결정된 상태일때
		if(retryCount > 0 && isNepCharging == false && smartAdvicePop == false && failExitClicked == false)
		{
			// One-shot on the first frame after the advice popup closes: enables retry, plays the
			// countdown sound and clears the flag.
			if(smartAdvicePopEnd == true)
			{
				retryButton.isEnabled = true;
				
				if(configSFX == true)
				{
					defeatCountDownSound.Play();
				}
				
				smartAdvicePopEnd = false;
			}
			
			retryTime -= Time.deltaTime;
			
			// 재도전 카운트 감소시킨다
			if(retryCount > 0 && Mathf.CeilToInt(retryTime) < retryCount)
			{
				retryCount = retryCount - 1;		
				retryCountLabel.text = retryCount.ToString();
				retryBackAnimator.PlayFromFrame(1);
				
				// 횟수를 다 사용했을 때
				if(retryCount == 0 && deckSettingButton.activeSelf == false)
				{
					// 점령지 일때 다시도전하기 버튼 없앰
					if(ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
					{
						retryButton.gameObject.SetActive(false);
						reStageButton.SetActive(true);
						reStageButton.GetComponent<UIImageButton>().isEnabled = true;
					}
					else
					{
						retryButton.isEnabled = false;
					}
					vipBenefitCounterRetry.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Fills playerHpBar by Time.deltaTime each frame, so filling from empty takes about one
	/// second. Once it is full, the player's HP is restored to max, stageStatus goes to NONE and
	/// StageBegin restarts with no delay.
	/// </summary>
	protected override void ProcessRetryWait()
	{	
		// 몬스터가 사라지는 연출동안에 몬스터를 천천히 사라지게 만듬
		if(playerHpBar.sliderValue != 1.0f)
		{
			// The Mathf.Min clamp makes the value land exactly on 1.0f, which the equality check
			// below depends on.
			playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1.0f);
		}
		
		// 몬스터가 다 사라졌을 때
		if(playerHpBar.sliderValue == 1.0f)
		{
			// 전투에서 승리했을 때에
			GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetMaxHp());
			ShowPlayerHpLabel();

			ShowPlayerHpLabel();
				
			// 스테이지 생성
			stageStatus = StageStatus.NONE;
			StartCoroutine("StageBegin", 0.0f);
		}
	}
	
	
	/// <summary>
	/// Countdown after a pause. resumeWaitCount steps from 3 to 2 to 1 to 0 as resumeWaitTime drops
	/// below 2.1, 1.4 and 0.7, showing 2, 1 and GO! in turn. When the time runs out, it restores
	/// beforeStatus and resumes the camera shake, skill buttons, missiles, pads and looping skill
	/// sounds.
	/// </summary>
	protected override void ProcessResumeCountDown()
	{
		if(resumeWaitTime > 0)	// 대기시간 감소시키고 카운트 다운
		{
			switch(resumeWaitCount)
			{
				case 3:			// 3초 미만
					if(resumeWaitTime < 2.1f)
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "2";
						// Each tween is reset before it plays, so every number replays its scale
						// and fade from the start.
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
						
						if(configSFX == true)
						{
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
						}
					}
					break;
				case 2:			// 2초 미만
					if(resumeWaitTime < 1.4f)
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "1";
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
					
						if(configSFX == true)
						{
							AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
						}
					}
					break;
				case 1:			// 1초 미만
					if(resumeWaitTime < 0.7f)
					{
						resumeWaitCount--;
						resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "GO!";
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
						resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
						
						if(configSFX == true)
						{
							AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
						}
					}
					break;
			}

			// The time is decreased after the switch, so each threshold is tested against the
			// previous frame's value.
			resumeWaitTime -= Time.deltaTime;
		}
		else		// 대기시간 끝난 후 조작 가능해지기
		{
			resumeWaitCountDown.SetActive(false);
			isPause = false;
			padTouchPossible = true;
			
			// The pad status is restored only when the pause did not happen during a skill effect.
			if(beforeStatus != StageStatus.SHOW_SKILL_EFFECT)
			{
				combatStat.GetCombat().ChangePadStatusToBefore();
			}
			stageStatus = beforeStatus;
			
			SetButtonsEnable(true);
			
			// 게임 및 화면 재개 처리
			camera3D.GetComponent<CameraShake>().Resume();
			foreach(GameObject skillButton in skillButtons)
			{
				skillButton.GetComponent<SkillButtonScript>().pause = false;
			}
			monsterMoveManager.pause = false;
			// All monster missiles resume, while break animators and player missiles resume only
			// when active.
			foreach(GameObject missile in monsterMoveManager.monsterMissileList)
			{
				missile.GetComponent<MonsterMissile>().Resume();
				missile.GetComponent<ParticleSystem>().Play();
			}
			
			foreach(GameObject breakAni in monsterMoveManager.missileBreakAnimators)
			{
				if(breakAni.activeSelf)
				{
					breakAni.GetComponent<MissileBreakAnimator>().Resume();
				}
			}
			
			foreach(GameObject missile in monsterMoveManager.playerMissileList)
			{
				if(missile.activeSelf)
				{
					missile.GetComponent<PlayerMissile>().Resume();
					missile.GetComponent<ParticleSystem>().Play();
				}
			}

			foreach(Pad pad in padsList)
			{
				pad.Resume();
			}
			
			// 효과음 재개
			if(configSFX)
			{
				for(int i=0; i<combatSkills.Count; i++)
				{
					// Only looping sounds of active skills restart; one-shot sounds are not
					// replayed.
					if(combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null && combatSkills[i].skillSoundSource.loop == true)			// 효과음 재생중이면
					{
						combatSkills[i].skillSoundSource.Play();
					}
				}
			}
			
			// The cheat button and any open cheat panel are hidden when play resumes.
			cheatButton.SetActive(false);
			if(cheatPanel.activeSelf)
			{
				cheatPanel.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Copies player.level into levelLabel, so player must be loaded first.
	/// </summary>
	void LevelChange()
	{
		levelLabel.text = player.level.ToString();
	}

	/// <summary>
	/// Damage is enemy attack power times a random 0.9 to 1.1, rounded, then scaled by
	/// damagePercent and rounded again; attack 100, roll 104 and percent 0.5 give 52. An equipped
	/// invincibility skill sets it to zero. A critical hit adds damage times the enemy critical
	/// factor, so 52 with factor 0.5 gives 78. HP reaching 0 calls PlayerDead.
	/// </summary>
	public override void DamageToPlayer(bool isCritical, float damagePercent)			// isCritical: 치명타, damagePercent: 몬스터 데미지의 몇 %인지
	{
		if(wasCallCoroutineStageResult == false)
		{
			playerHpBarHighLight.Warning();
			
			int damage;
			if(!cheatPlayerInvincible)
			{
				damage = Mathf.RoundToInt(UnityEngine.Random.Range(enemyCombatStat.GetAttackPower() * 0.9f, enemyCombatStat.GetAttackPower() * 1.1f));
				damage = Mathf.RoundToInt(damage * damagePercent);
			}
			else
			{
				damage = 0;
			}
			
			// Only the first three combatSkills are checked, so at least three must exist.
			// skill_icon_15 counts only while active, but skill_icon_46 counts whenever it is
			// equipped.
			for(int i=0; i<skillOpt.Count; i++)
			{
				if(skillOpt[i] == "Invincibility")
				{
					for(int j=0; j<3; j++)		// 장착중인 스킬 목록
					{
						if((combatSkills[j].IsActive() == true && combatSkills[j].GetIconSpriteName() == "skill_icon_15")
							|| combatSkills[j].GetIconSpriteName() == "skill_icon_46")
						{
							playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
							damage = 0;
							playerHpBarHighLight.WarningInvincibility();
							break;
						}
					}
					// Only the first Invincibility entry in skillOpt is examined.
					break;
				}
			}
			
			// 치명타거나 연속공격은 크리티컬 처리
			if(isCritical)
			{
				playerCombatStat.ModifyHp(integrity, Mathf.RoundToInt(damage + damage * enemyCombatStat.GetCriticalFactor()) * -1);
			}
			else
			{
				playerCombatStat.ModifyHp(integrity, damage * -1);
			}
			
			ShowPlayerHpLabel();

			// 일반몬스터 도트데미지 까일시 힌트팝업 노출
			if (stageStartResult.showDamageTutorial == false && ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
			{
				// The tutorial runs once: the flag on stageStartResult is set here and the end API
				// call starts as a coroutine.
				FirstCombatHelpPause();
				stageStartResult.showDamageTutorial = true;
				StartCoroutine(CallDamageTutorialEndApi());
			}
			
			// Only HP of exactly 0 counts as death.
			if(playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				PlayerDead();
			}
		}
	}
	
	/// <summary>
	/// Takes a precomputed amount with no random roll and no critical. Here the cheat flag skips
	/// ModifyHp entirely instead of zeroing the damage, and no damage tutorial is triggered.
	/// </summary>
	public override void DamageToPlayer(int damage)			// 필요 데미지 직접계산
	{
		if(wasCallCoroutineStageResult == false)
		{
			playerHpBarHighLight.Warning();
			
			int damageResult= damage;
			for(int i=0; i<skillOpt.Count; i++)
			{
				if(skillOpt[i] == "Invincibility")
				{
					for(int j=0; j<3; j++)		// 장착중인 스킬 목록
					{
						if((combatSkills[j].IsActive() == true && combatSkills[j].GetIconSpriteName() == "skill_icon_15")
							|| combatSkills[j].GetIconSpriteName() == "skill_icon_46")
						{
							playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
							damageResult = 0;
							playerHpBarHighLight.WarningInvincibility();
							break;
						}
					}
					break;
				}
			}
			
			if(!cheatPlayerInvincible)
			{
				playerCombatStat.ModifyHp(integrity, damageResult * -1);
			}
			
			ShowPlayerHpLabel();

			if(playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				PlayerDead();
			}
		}
	}
	
	/// <summary>
	/// Sets wasCallCoroutineStageResult, ends combat and locks input. If skillOpt has Revive and
	/// skill_icon_32 is among the first three skills and not yet used, the player is healed, the
	/// pads and combat phase are reset, StageBegin restarts after one second, and the method
	/// returns before the game-over path. Otherwise it plays the hit sound, shows GAME OVER and
	/// starts ProcessStageResult.
	/// </summary>
	protected override void PlayerDead() {
		if(wasCallCoroutineStageResult == false)
		{
			wasCallCoroutineStageResult = true;
			
			combatStat.EndCombat();
			stageStatus = StageStatus.NONE;
			ResetSkill(false);
			SetButtonsEnable(false);
			padTouchPossible = false;
			AutoCombatOff();
			
			if(reviveUsed == false)		// 기활 스킬이 없으면 패스
			{
				for(int i=0; i<skillOpt.Count; i++)
				{
					if(skillOpt[i] == "Revive")
					{
						for(int j=0; j<3; j++)		// 장착중인 스킬 목록
						{
							if(combatSkills[j].GetIconSpriteName() == "skill_icon_32")
							{
								if(reviveUsed == true)	// 기활 스킬이 이미 사용되었으면 실패 분기로 넘어감
								{
									skillButtons[j].GetComponent<SkillButtonScript>().UsedMarkOn();
								}
								else 					// 기활 스킬이 사용되지 않았으면 기활 스킬 사용
								{
									reviveUsed = true;	// 기활 스킬 사용
									ButtonUsedMark("skill_icon_32");
									combatSkills[j].PlayPreEffect();
									ReleaseSkillOption("Revive");

									// The heal is max HP times the skill's buffEffectStat,
									// truncated to int; for example, max 200 with 0.5 gives 100.
									// The same value is shown as the +100 label below.
									GetPlayerCombatStat().SetCurrentHp(integrity, (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat));
									playerHpBar.sliderValue = 1.0f;
									ShowPlayerHpLabel();
									playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+"+((int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat)).ToString());
									foreach(Pad pad in padsList)
									{
										pad.Init();	// 기활 스킬이 성공했을 때 패드 3종 모두 초기화
									}
									combatStat.PhaseChange();		// 전투 페이즈를 처음으로 돌림으로써 몬스터의 체력을 되돌림
									
									StartCoroutine("StageBegin", 1.0f);	// 기활 패널이 나갈 때까지 잠시 대기한 후 브금 다시 시작
									playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon","skill_icon_32");
									return;				// 다음 PlayerDead가 되지 않도록 리턴
								}
							}
						}
					}
				}
			}

			if(configSFX == true)
			{
				AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
			}
			
			fadePanel3D.SetActive(true);
			this.ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("GAME OVER", true);
			
			StartCoroutine("ProcessStageResult");
			
		}
	}

	/// <summary>
	/// Plays hit feedback and, in the first phase only, flashes buff icons for listed options.
	/// Damage is player attack power times a random 0.9 to 1.1, unless the monster has
	/// Invincibility or the cheat flag is set. A critical hit adds damage times the player critical
	/// factor, and the number shown equals the HP removed. MonsterDead runs afterwards on every
	/// hit.
	/// </summary>
	public override void DamageToEnemy(bool isCritical)
	{
		if(wasCallCoroutineStageResult == false)
		{
			enemyHpBarHighLight.Warning();

			// Play selects the clip, and PlayFromFrame(1) restarts it from frame 1 so each hit
			// replays the effect.
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
			
			monsterMoveManager.Shaking();
			if(configSFX == true)
			{
				AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);
			}
			
			int damage; 
			int damageDisplay;
			
			// These options only light their buff icons here; no other effect is applied in this
			// method.
			if ((combatStat.GetCurrentPhase()) == CombatPhase.PHASE_1ST)
			{
				for(int i=0; i<skillOpt.Count; i++)
				{
					if(skillOpt[i] == "skill_icon_19")	// 연속 공격
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_19");
					}
					
					if(skillOpt[i] == "skill_icon_39")	// 몬스터 공격력 감소
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_39");
					}
					
					if(skillOpt[i] == "skill_icon_03")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_03");
					}
					
					if(skillOpt[i] == "skill_icon_36")	// 전투개시 일정시간 파괴 도트
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_36");
					}
				}
			}
			
			// 몬스터 무적 스킬이 있을 때
			bool invincibleByMonsterSkills = false;
			for(int i=0; i<monsterSkillOpt.Count; i++)
			{
				if(monsterSkillOpt[i] == "Invincibility")
				{
					invincibleByMonsterSkills = true;
					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}
			
			if(invincibleByMonsterSkills == false && cheatEnemyInvincible == false)		// 몬스터가 무적 스킬 상태도 아니고 치트로 무적 상태도 아닐 때
			{
				damage = Mathf.RoundToInt(UnityEngine.Random.Range(playerCombatStat.GetAttackPower() * 0.9f, playerCombatStat.GetAttackPower() * 1.1f));
			}
			else
			{
				damage = 0;		// 데미지 없음
			}
			
			if(isCritical)
			{
				enemyCombatStat.ModifyHp(integrity, Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor()) * -1);
				damageDisplay = Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor());
			}
			else
			{
				enemyCombatStat.ModifyHp(integrity, damage * -1);
				damageDisplay = damage;
			}
			
			ShowEnemyHpLabel();
			CreateMonsterDamageLabel(damageDisplay, isCritical, false);
			MonsterDead();
		}
	}
	
	/// <summary>
	/// Same hit feedback as the roll-based version, but with a given amount and no critical.
	/// Monster invincibility or the cheat flag shows a 0 label instead of applying damage.
	/// </summary>
	public override void DamageToEnemy(int damage)
	{
		if(wasCallCoroutineStageResult == false)
		{
			enemyHpBarHighLight.Warning();
			
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
			monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
			
			monsterMoveManager.Shaking();
			if(configSFX == true)
			{
				AudioSource.PlayClipAtPoint(audioClipMonsterHit, transform.position);
			}
			
			bool invincibleByMonsterSkills = false;
			for(int i=0; i<monsterSkillOpt.Count; i++)
			{
				if(monsterSkillOpt[i] == "Invincibility")
				{
					invincibleByMonsterSkills = true;
					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}
			
			if(invincibleByMonsterSkills == false)
			{
				if(!cheatEnemyInvincible)
				{
					enemyCombatStat.ModifyHp(integrity, damage * -1);
					CreateMonsterDamageLabel(damage, false, false);	
				}
				else
				{
					CreateMonsterDamageLabel(0, false, false);
				}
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
	/// No hit animation, sound or damage label: only HP, the HP label and the rage and death check.
	/// </summary>
	public override void DamageToEnemyNoEffect(int damage)	// 독, 가시방패 등의 스킬로 인하여 몬스터 체력이 차감되는 경우
	{
		if(wasCallCoroutineStageResult == false)
		{
			bool invincibleByMonsterSkills = false;
			for(int i=0; i<monsterSkillOpt.Count; i++)
			{
				if(monsterSkillOpt[i] == "Invincibility")
				{
					invincibleByMonsterSkills = true;
					enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
					break;
				}
			}
			
			if(invincibleByMonsterSkills == false && !cheatEnemyInvincible)
			{
				enemyCombatStat.ModifyHp(integrity, damage * -1);
			}

			ShowEnemyHpLabel();
			MonsterDead();
		}
	}
	
	/// <summary>
	/// Does nothing once monsterLive is false. While HP stays above 30%, falling below 75%, 60% and
	/// 50% each fires Rage once, tracked in enemyRageCheck; going from 80% to 55% in one hit fires
	/// two, but a drop from 80% to 40% fires none because 0.4 is not above 0.3. At 0 HP, turn 3
	/// wins the stage; earlier turns reset the rage flags and move to DEFEAT_MONSTER.
	/// </summary>
	protected override void MonsterDead(){

		if(monsterLive == true)
		{
			if((float)enemyCombatStat.GetCurrentHp(integrity)/(float)enemyCombatStat.GetMaxHp() > 0.3f)	// 몬스터 레이지 0.3이하에선 안뜸
			{
				if((float)enemyCombatStat.GetCurrentHp(integrity)/(float)enemyCombatStat.GetMaxHp() < 0.75f && enemyRageCheck[0] == false)
				{
					enemyRageCheck[0] = true;
					monsterRage.Rage();
				}
				
				if((float)enemyCombatStat.GetCurrentHp(integrity)/(float)enemyCombatStat.GetMaxHp() < 0.6f && enemyRageCheck[1] == false)
				{
					enemyRageCheck[1] = true;
					monsterRage.Rage();
				}
				
				if((float)enemyCombatStat.GetCurrentHp(integrity)/(float)enemyCombatStat.GetMaxHp() < 0.5f && enemyRageCheck[2] == false)
				{
					enemyRageCheck[2] = true;
					monsterRage.Rage();
				}
			}
			
			if(enemyCombatStat.GetCurrentHp(integrity) == 0)
			{
				monsterLive= false;
						
				if(configSFX == true)
				{
					AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
					
					// Extra combo sound when combatTime is under 3.
					if(combatTime < 3f)
					{
						AudioSource.PlayClipAtPoint(tenUnitsComboSound[5], transform.position);
					}
				}
				
				fadePanel3D.SetActive(true);
				timeWarningSprite.GetComponent<WarningScript>().StopWarning();
				
				combatStat.EndCombat();
				// turn is 1-based here: turn 1 writes result[0].
				stageResult.result[turn-1] = true;
				ResetSkill(false);
				SetButtonsEnable(false);
				padTouchPossible = false;
					
				// The third monster's death ends the stage with a win; the inner flag check keeps
				// ProcessStageResult from starting twice.
				if(turn == 3)
				{
					if(wasCallCoroutineStageResult == false)
					{
						stageStatus = StageStatus.NONE;
						beforeStatus = StageStatus.NONE;
						
						wasCallCoroutineStageResult = true;
						monsterMoveManager.monsterState = MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD;
						winning = true;
						
						combatResult.Win();
						StartCoroutine("ProcessStageResult");
					}
				}
				else
				{
					// 몬스터 레이지 체크용 초기화
					for(int i = 0; i < enemyRageCheck.Count; i++)
					{
						enemyRageCheck[i] = false;
					}
					
					stageStatus = StageStatus.DEFEAT_MONSTER;
					beforeStatus = StageStatus.DEFEAT_MONSTER;
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps at most four options; later ones are dropped without notice.
	/// </summary>
	public override void SetItemOption(string opt)		// 전투 시작할 때 아이템 옵션 하나하나 들어옴, 아이템 옵션 형식: "skill_icon_xx"
	{
		if(itemOpt.Count < 4)
		{
			itemOpt.Add(opt);
		}
	}
	
	public override void ReleaseItemOption(string opt)	// 동일한 아이콘을 가진 버프 아이콘은 하나 밖에 없어서 그걸 지움
	{
		for(int i=0; i<itemOpt.Count; i++)
		{
			if(itemOpt[i] == opt)
			{
				// List.Remove deletes the first entry equal to opt.
				itemOpt.Remove(opt);
			}
		}
	}
	
	/// <summary>
	/// Copies the current comboCount into combatResult as the maximum combo.
	/// </summary>
	public override void SetMaxComboToResult()
	{
		combatResult.SetMaxComboCount(comboCount);
	}
	
	public override void ChangeDeck(DeckType type)
	{

	}
}
