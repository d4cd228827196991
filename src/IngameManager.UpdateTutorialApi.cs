/*
 * Drives one in-game combat frame by frame. Update hands the current stageStatus to its handler.
 * Outside the tutorial it then runs the combat clock, auto combat, the time-out ending, buff and
 * cooldown timers and the looping background, and it ends with TouchCheck. In the tutorial,
 * CombatTutorial steps chosen by tutorialStep run instead: InitTutorialSkill sets placeholder
 * skills, SetTutorialSkill later replaces them, and damage goes to the tutorial's own HP counters.
 * The coroutines wrap server calls for stage begin, end, retry, combat calculation, daily missions
 * and tutorial completion, and ProcessLoading leaves LOADING once the loading fade finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Ingame;

public partial class IngameManager : CombatPlayManager
{
    /// <summary>
    /// Runs once per frame: it first calls the handler for the current status, then does the shared
    /// combat work. Time-out handling below can switch the status to NONE, which stops the
    /// per-state handlers on later frames.
    /// </summary>
    void Update ()
    {
        // PAUSE runs no handler, and a status with no case here, such as NONE, does nothing. The
        // code after the switch still runs in those states.
        switch (stageStatus) {
            case StageStatus.LOADING:
                ProcessLoading();
                break;
            case StageStatus.INIT_STAGE:
                ProcessInitStage();
                break;
            case StageStatus.THROW_BAIT:
                ProcessThrowBait();
                break;
            case StageStatus.INIT_ENEMY:
                ProcessInitEnemy();
                break;
            case StageStatus.PHASE:
                ProcessPhase();
                break;
            case StageStatus.PHASE_END_WAIT:
                ProcessPhaseEndWait();
                break;
            case StageStatus.PHASE_CHANGE:
                ProcessPhaseChange();
                break;
            case StageStatus.SHOW_SKILL_EFFECT:
                ProcessShowSkillEffect();
                break;
            case StageStatus.DEFEAT_MONSTER:
                ProcessDefeatMonster();
                break;
            case StageStatus.NEXT_ENEMY:
                ProcessNextEnemy();
                break;
            case StageStatus.NEXT_ENEMY_WAIT:
                ProcessNextEnemyWait();
                break;
            case StageStatus.FINISH:
                ProcessFinish();
                break;
            case StageStatus.PAUSE:
                break;
            case StageStatus.RETRY_WAIT:
                ProcessRetryWait();
                break;
				
			case StageStatus.TUTORIAL:
                ProcessTutorial();
                break;
			
			case StageStatus.FAIL:
				ProcessFail();
				break;
			
			case StageStatus.FAIL_WAIT:
			    ProcessFailWait();
			    break;
			
			case StageStatus.RESUME_WAIT_COUNTDOWN:
			    ProcessResumeCountDown();
			    break;
        }
		
        // 튜토리얼이 아닌 경우에 시간이 흐르고, 화면이 움직임
        if (!isTutorial) {
            // Phase 진행 상태에서만 시간 흐름
            if (IsCombatPhase() && !wasCallCoroutineStageResult) 
            {
                // The multiplier comes from the first TimeBoost or TimeBreak entry in skillOpt,
                // because the outer loop breaks after either one. It is 2 minus buffEffectStat: a
                // stat of 0.5 makes time run 1.5 times as fast, and a stat of 1.2 slows it to 0.8.
                float timeSpeedMultiplier = 1.0f;
                for ( int i = 0; i < skillOpt.Count; i++ )
                {
                    // A TimeBoost option takes its stat from the first combat skill whose icon is
                    // skill_icon_20, whether or not that skill is active. If no skill matches, the
                    // multiplier stays at 1.
                    if ( skillOpt[i] == "TimeBoost" ) 
                    {                        
                        for ( int j = 0; j < combatSkills.Count; j++ )
                        {
                          if ( combatSkills[j].GetIconSpriteName() == "skill_icon_20" )
                            {
                                timeSpeedMultiplier = 2.0f - (float)combatSkills[j].combatSkill.buffEffectStat;
                                break;
                            }   
                        }
                        break;
                    } 
                    else if ( skillOpt[i] == "TimeBreak" ) 
                    {
                        for ( int j = 0; j < combatSkills.Count; j++ )
                        {
                            // For TimeBreak, a skill_icon_21 skill counts only while it is active,
                            // but a skill_icon_45 skill counts in any state. The first skill that
                            // matches wins.
                            if ( (combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_21") ||  combatSkills[j].GetIconSpriteName() == "skill_icon_45" )
                            {
                                timeSpeedMultiplier = 2.0f - (float)combatSkills[j].combatSkill.buffEffectStat;
                                break;
                            }
                        }
                        break;
                    }
                }

                // time
                combatResult.AddRealCombatTime(Time.deltaTime * timeSpeedMultiplier);
                // Pad touches are enabled on every combat-phase frame until time runs out, and the
                // time-out branch below turns them off again.
                padTouchPossible = true;
                CheckDailyMission();

                // Both clocks freeze while cheatTime or timeStop is set. Otherwise combatTime
                // drains first, and bonusTime drains only once combatTime is at or below zero, so
                // an overshoot such as -0.02 is not carried into the bonus.
                if (!cheatTime && !timeStop) {
                    if (combatTime > 0f) {
                        combatTime -= Time.deltaTime * timeSpeedMultiplier;
                    }
                    else {
                        bonusTime -= Time.deltaTime * timeSpeedMultiplier;
                    }

                    // Auto Combat
                    if (autoCombat && autoCombatTime > 0f) {
                        // Auto combat acts only while its own budget lasts. On the first frame
                        // after autoCombatTime reaches zero, it is switched off.
                        autoCombatTime -= Time.deltaTime * timeSpeedMultiplier;
                        AutoCombatUpdate();
                    }
                    else if (autoCombat) {
                        AutoCombatOff();
                    }
                }
                
                // The label and the warnings react only when the rounded-up second changes. For
                // example, 7.3 seconds shows 8, and the display changes to 7 once combatTime drops
                // to 7.0.
                if (Mathf.CeilToInt(combatTime) != combatTimeInt) {
                    combatTimeInt = Mathf.CeilToInt(combatTime);
                    combatTimeLabel.text = combatTimeInt.ToString();
                    // When the main clock reaches 0 while bonus seconds remain, the label switches
                    // to the bonus count and the bonus display is turned on.
                    if (combatTimeInt == 0 && bonusTimeInt > 0) {
                        combatTimeLabel.text = bonusTimeInt.ToString();
                        TimeBonusSetting(true, true);
                    }
                    // Below 8 seconds the warning sound plays once per whole-second change,
                    // provided SFX is enabled in the stage settings.
                    if (combatTimeInt < 8) {
                        if (ingamePanel.stageParam.configSFX) {
                            timeWarnSound.Play();
                        }

                        if (combatTimeInt <= 7) {
              timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5f);
                        }
                    }
                }
                // The bonus countdown advances only after the main clock shows 0. The slider shows
                // bonus seconds out of 5, so 3 seconds gives 0.6.
                if (combatTimeInt == 0 && Mathf.CeilToInt(bonusTime) != bonusTimeInt) {
                    bonusTimeInt = Mathf.CeilToInt(bonusTime);
                    timeBonusSlider.sliderValue = (float)(bonusTimeInt / 5f);
                    combatTimeLabel.text = bonusTimeInt.ToString();
                    // The scale tween is reset before it plays, so the label pulses again on every
                    // bonus second.
                    combatTimeLabel.gameObject.GetComponent<TweenScale>().Reset();
                    combatTimeLabel.gameObject.GetComponent<TweenScale>().Play(true);
                    
                    if (ingamePanel.stageParam.configSFX) {
                        AudioSource.PlayClipAtPoint(timeBonusSound, transform.position);
                    }

                    if (combatTimeInt <= 7) {
            timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5f);
          }
                }
                // time out
                if (combatTimeInt == 0 && bonusTimeInt == 0) {
                    //전투 종료. 스테이터스 넘기고 스테이터스 창 닫혔을 때 StageFinish. 
                    combatStat.EndCombat();

                    //스킬 초기화 
                    ResetSkill(false);
                    // Buttons and pad touches are disabled before the Revive check. They stay off
                    // even when Revive returns early.
                    SetButtonsEnable(false);
                    padTouchPossible = false;

                    //시간 초과되면 부활
                    for (int i = 0; i < skillOpt.Count; i++) {
                        // Only the first Revive option is used: it is released, its buff icon is
                        // cleared, and the method returns. The status is not changed, no result
                        // coroutine starts and TouchCheck is skipped for that frame.
                        if (skillOpt[i] == "Revive") {
                            ReleaseSkillOption("Revive");
                            playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");
                            return;
                        }
                    }

          timeWarningSprite.GetComponent<WarningScript>().StopWarning();
                    // NONE has no case in the switch, so no state handler runs on later frames.
                    stageStatus = StageStatus.NONE;
                    
                    if (configSFX) {
                        AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
                    }

                    fadePanel3D.SetActive(true);
                    ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner ("TIME OVER", true);

                    // Setting this flag stops the combat-clock block from running on later frames,
                    // so ProcessStageResult is started only once.
                    wasCallCoroutineStageResult = true;
                    // The coroutine is started by its name string, so renaming ProcessStageResult
                    // requires changing this string too.
                    StartCoroutine("ProcessStageResult");
                }
            }
            //Time buff
            if (IsCombatPhase()) {
                // Buff icon timers use unscaled deltaTime, not timeSpeedMultiplier, so time skills
                // do not change buff durations.
                playerBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
                playerDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
                enemyBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
                enemyDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);

                ProcessPassiveActiveTimer();
                
                // Skill cooldowns also use raw deltaTime, and they tick in every combat phase,
                // including after time over.
                for (int i = 0; i < skillButtons.Count; i++) {
                    skillButtons[i].GetComponent<SkillButtonScript>().DecreaseCoolTime(Time.deltaTime);
                }
            }
            else {
                // Outside a combat phase every skill button is disabled again on each frame.
                for (int i = 0; i < skillButtons.Count; i++) {
                    skillButtons[i].GetComponent<SkillButtonScript>().DisableButton();
                }
            }
            // 배경 움직이기
            if (!pausePanel.activeSelf && !resumeWaitCountDown.activeSelf && !firstCombatHelperPanel.activeSelf) {
                // The background scrolls down at bgSpeed units per second. Once the total distance
                // passes 10.25, it jumps back up by that total so the scroll loops. With a bgSpeed
                // of 2, that happens about every 5.1 seconds.
                bgMoveAmount += bgSpeed * Time.deltaTime;
                bgSet.transform.Translate(new Vector3(0f, -bgSpeed * Time.deltaTime, 0f));
                if (bgMoveAmount > 10.25f) {
                    bgSet.transform.Translate(new Vector3(0f, bgMoveAmount, 0f));
                    bgMoveAmount = 0f;
                }
            }
            
            // Debug data is shown only after stage setup has finished and when logging is turned
            // on.
            if (!needStageInit && showLog) {
                ShowDebugData();
            }
        }

        //터치 상태 확인
		TouchCheck();
    }
    
	// 튜토리얼 전투 진행
    protected override void ProcessTutorial() 
    {
        
        // A tutorialStep outside 1 to 7 runs no step, and only the background keeps moving.
        switch (tutorialStep) {
        	case 1:		
				tutorialObject.GetComponent<CombatTutorial>().Step1();
        		break;
			case 2:
				tutorialObject.GetComponent<CombatTutorial>().Step2();
				break;
			case 3:
				tutorialObject.GetComponent<CombatTutorial>().Step3();
				break;
			case 4:
				tutorialObject.GetComponent<CombatTutorial>().Step4();
				break;
			case 5:
				tutorialObject.GetComponent<CombatTutorial>().Step5();
				break;
			case 6:
				tutorialObject.GetComponent<CombatTutorial>().Step6();
				break;
			case 7:
				tutorialObject.GetComponent<CombatTutorial>().Step7();
				break;
        }
		
        // This background scroll uses the same 10.25 loop as Update, but it does not check the
        // pause or countdown panels.
        bgMoveAmount += bgSpeed * Time.deltaTime;
        bgSet.transform.Translate(new Vector3(0f, -bgSpeed * Time.deltaTime, 0f));
        if (bgMoveAmount > 10.25f) {
            bgSet.transform.Translate(new Vector3(0f, bgMoveAmount, 0f));
            bgMoveAmount = 0f;
        }
    }

    /*
     * 튜토리얼에서 사용할 함수들
     */
    public void SetTutorialStep (int val) {
        // The new step takes effect on the next frame, through ProcessTutorial.
        tutorialStep = val;
    }

    /*
     * 튜토리얼용 스킬 세팅
     */
    public void InitTutorialSkill ()
    {
        // Three empty placeholder skills take slots 0 to 2, so the tutorial buttons have something
        // to bind to before the real skills are set.
        combatSkills.Add(new NoneSkill());
        combatSkills[0].Init(this, new CombatSkill(), 0);
        
        combatSkills.Add(new NoneSkill());
        combatSkills[1].Init(this, new CombatSkill(), 1);
        
        combatSkills.Add(new NoneSkill());
        combatSkills[2].Init(this, new CombatSkill(), 2);
        
        // Each button i is bound to combatSkills[i], so skillButtons must not hold more entries
        // than the three skills added here.
        for ( int i = 0; i < skillButtons.Count; i++ )
        {
            skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
                        
            skillButtons[i].GetComponent<SkillButtonScript>().target = gameObject;
            // A button click calls the method named TutorialSkillUsed plus its index on this
            // object. Buttons 0, 1 and 2 therefore map to the three methods below, and those
            // method names must stay as they are.
            skillButtons[i].GetComponent<SkillButtonScript>().functionName = "TutorialSkillUsed" + i;
        }
    }
    
    /*
     * 튜토리얼 종료 시점 세팅 
     */
    public void SetTutorialSkill ()
    {
        // The list is cleared first so that the replacement skills take indices 0 to 2 again.
        combatSkills.Clear();
        
        combatSkills.Add(new ChainExplosionHorizon());
        var tmpSkill0 = new CombatSkill();
        tmpSkill0.skillUsablePhase = "ALL";
        // A cooldown and buff duration of 99 and a combo cost of 50 are the values the two active
        // tutorial skills are given.
        tmpSkill0.coolTime = 99;
        tmpSkill0.buffEffectDuration = 99;
        tmpSkill0.skillType = "ACTIVE";
        tmpSkill0.requireComboCount = 50;
        combatSkills[0].Init(this, tmpSkill0, 0);
        
        combatSkills.Add(new PadLightning());
        var tmpSkill1 = new CombatSkill();
        tmpSkill1.skillUsablePhase = "ALL";
        tmpSkill1.coolTime = 99;
        tmpSkill1.buffEffectDuration = 99;
        tmpSkill1.skillType = "ACTIVE";
        tmpSkill1.requireComboCount = 50;
        combatSkills[1].Init(this, tmpSkill1, 1);

        combatSkills.Add(new HealCombination());
        var tmpSkill2 = new CombatSkill();
        tmpSkill2.skillUsablePhase = "ALL";
        // The third skill is passive, which fits with TutorialSkillUsed2 doing nothing.
        tmpSkill2.skillType = "PASSIVE";
        combatSkills[2].Init(this, tmpSkill2, 2);

        for ( int i = 0; i < skillButtons.Count; i++ )
        {
            skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
                        
            skillButtons[i].GetComponent<SkillButtonScript>().target = gameObject;
            skillButtons[i].GetComponent<SkillButtonScript>().functionName = "TutorialSkillUsed" + i;
        }
    }
    
    /*
     * 튜토리얼 스킬 사용 시 
     */
    public void TutorialSkillUsed0()
    {
        // The skill's combo cost is deducted before the skill is activated.
        DecreaseSkillCount(combatSkills[0].GetRequireComboCount());
        combatSkills[0].Activate();
        
        // Every step-6 tutorial pad is tagged with the chain explosion delete option, so those
        // pads react to this skill.
        foreach (TutorialPad pad in tutorialObject.GetComponent<CombatTutorial>().step6Pads)
        {
            pad.DeleteOption = "ChainExplosion";
        }
        
        // The tutorial is told that a skill was used, and its step objects are deactivated.
        tutorialObject.GetComponent<CombatTutorial>().skillUsed = true;
        tutorialObject.GetComponent<CombatTutorial>().DeactiveObjects();
    }
    public void TutorialSkillUsed1()
    {
        DecreaseSkillCount(combatSkills[1].GetRequireComboCount());
        combatSkills[1].Activate();
        
        foreach (TutorialPad pad in tutorialObject.GetComponent<CombatTutorial>().step6Pads)
        {
            // Same as skill 0, but the step-6 pads are tagged for PadLightning.
            pad.DeleteOption = "PadLightning";
        }
        
        tutorialObject.GetComponent<CombatTutorial>().skillUsed = true;
        tutorialObject.GetComponent<CombatTutorial>().DeactiveObjects();
    }
    /// <summary>
    /// The passive tutorial skill's button has no click action.
    /// </summary>
    public void TutorialSkillUsed2()
    {
    }
    
    /*
     * 튜토리얼 몬스터한테 데미지 줌 
     */
    public override void TutorialDamageToEnemy (int val) {
        // Tutorial enemy HP is clamped at 0, so the bar and the label never show a negative value.
        tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp -= val;

        if (tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp < 0) {
            tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp = 0;
        }
        
        enemyHpBarHighLight.Warning();
        // The break animation is selected, and playback then restarts from frame 1.
        monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
        monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
        monsterMoveManager.Shaking();
        if (configSFX) {
          AudioSource.PlayClipAtPoint(audioClipMonsterHit, gameObject.transform.position);
        }
        // The HP fraction is computed in floating point because the max HP is cast to float. For
        // example, 30 out of 120 gives 0.25.
        enemyHpBar.sliderValue = (float)(tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp/ (float)tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyMaxHp);
        enemyHpLabel.text = tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp.ToString() + " / " + tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyMaxHp.ToString();
        enemyHpLabel.gameObject.SetActive(true);

        CreateMonsterDamageLabel(val, false, false);

        // Damage dealt to the enemy is added to the per-step damage total that CombatTutorial
        // reads.
        tutorialObject.GetComponent<CombatTutorial>().stepTotalDamage += val;
    }

    /*
     * 튜토리얼 유저한테 데미지 줌 
     */
    public override void TutorialDamageToPlayer(int val) {
        // Player damage is added to the same stepTotalDamage counter as enemy damage, and player
        // HP is not clamped.
        tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp -= val;
        tutorialObject.GetComponent<CombatTutorial>().stepTotalDamage += val;

        playerHpBar.sliderValue = (float)(tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp / (float)tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerMaxHp);
        playerHpLabel.text = tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp.ToString() + " / " + tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerMaxHp.ToString();
        playerHpLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits for the tutorial-status call to finish, waits one more frame, and then loads the
    /// cutscene scene.
    /// </summary>
    public IEnumerator TutorialEnd ()
    {
        yield return StartCoroutine("CallTutorialEndApi");
        
        yield return null;
        
        ingamePanel.SceneManager.GoToScene("cutScene0",null);
    }
    

    /*
     * Coroutine과 연관된 것들 
     */
    IEnumerator CallRewardCommentEventApi ()
    {
        // These helpers return the request enumerator without starting it, so the caller must run
        // it with StartCoroutine.
        return ApiRequestFactory.RewardCommentEvent().Send<object>(null, null, null);
    }
    
    IEnumerator CallDamageTutorialEndApi () 
    {
        return ApiRequestFactory.DamageTutorialEnd(stageStartResult.damageTurotialAdviceNum).Send<object>(null, null, null);
    }

    IEnumerator CallTutorialEndApi () 
    {
        // Reports the tutorial status as GATCHAR to the server.
        return ApiRequestFactory.TutorialStatus(TutorialStatus.GATCHAR).Send<object>(null, null, null);
    }

    private IEnumerator CallStageBeginApi()
    {
        StageStartParameter param = new StageStartParameter();
        // Stage parameters are cast to short to fit the request fields.
        param.themeNum = (short)ingamePanel.stageParam.ThemeNum;
        param.stageNum = (short)ingamePanel.stageParam.StageNum;
        // BaitNum is read through Value, which throws if it holds no value.
        param.baitNum = (short)ingamePanel.stageParam.BaitNum.Value;
        param.combatDeckNum = (short)ingamePanel.stageParam.CombatDeckNum;
        param.hard = ingamePanel.stageParam.hard;
        param.power = ingamePanel.stageParam.elixirPower;
        param.hp = ingamePanel.stageParam.elixirHp;
        param.shield = ingamePanel.stageParam.elixirShield;
        param.time = ingamePanel.stageParam.elixirTime;
        param.vip = (int)ingamePanel.stageParam.vipFreeChance;
        param.autoCombat = ingamePanel.stageParam.autoCombat;

        // stageStartResult is set only by the success callback, and no error handler is passed.
        yield return StartCoroutine(ApiRequestFactory.BeginStage(param).Send<StageStartResult>(delegate(StageStartResult r) {
            stageStartResult = r;
        }, null, null));

        // The free VIP counts are refreshed only when a VIP chance or auto combat was used.
        if (param.vip > 0 || param.autoCombat > 0) 
        {
            yield return StartCoroutine(ClientVIPInformation.UpdateFree(true));
        }

        // Uncached enemy cards are queued for download here, but the coroutine does not wait for
        // the downloads. The loop expects stageStartResult to have been set by the call above.
        for (int i = 0 ; i < stageStartResult.enemies.Count ; i++) 
        {
            if ( !MonsterCardCacheManager.IsCached(stageStartResult.enemies[i].monsterNum, MonsterCardCache.CardType.NORMAL) )
            {
                MonsterCardCacheManager.DownloadMonsterCard(stageStartResult.enemies[i].monsterNum, MonsterCardCache.CardType.NORMAL, null);
            }
        }
    }

    private IEnumerator CallTowerStageBeginApi()
    {
        StageStartParameter param = new StageStartParameter();
        param.themeNum = (short)ingamePanel.stageParam.ThemeNum;
        param.stageNum = (short)ingamePanel.stageParam.StageNum;
        param.baitNum = (short)ingamePanel.stageParam.BaitNum.Value;
        param.combatDeckNum = (short)ingamePanel.stageParam.CombatDeckNum;
        param.hard = ingamePanel.stageParam.hard;
        param.power = ingamePanel.stageParam.elixirPower;
        param.hp = ingamePanel.stageParam.elixirHp;
        param.shield = ingamePanel.stageParam.elixirShield;
        param.time = ingamePanel.stageParam.elixirTime;
        // vip is 10 when the shield elixir is on and 0 otherwise. On a retry with free re-combat
        // uses remaining, it becomes 15.
        param.vip = ingamePanel.stageParam.elixirShield ? 10 : 0;

        if (towerRetryCount >= 1 && stageStartResult != null) {
            // The previous play number is read before the begin call replaces stageStartResult
            // with the new result.
            param.prevStagePlayNum = this.stageStartResult.stagePlayNum;
            if (Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT) > 0) {
                param.vip = 15;
            }
        }

        // Errors are sent to ErrorHandler, and a success replaces the stored start result.
        yield return StartCoroutine(ApiRequestFactory.BeginTowerStage(param).Send<StageStartResult>(delegate(StageStartResult r) {
            this.stageStartResult = r;
            return ;
        }, ErrorHandler, null));

        // Unlike the normal stage begin, the tower begin always refreshes the free VIP counts.
        yield return StartCoroutine(ClientVIPInformation.UpdateFree(true));

        for (int i = 0 ; i < stageStartResult.enemies.Count ; i++) {
            if ( !MonsterCardCacheManager.IsCached(stageStartResult.enemies[i].monsterNum, MonsterCardCache.CardType.NORMAL) )
            {
                MonsterCardCacheManager.DownloadMonsterCard(stageStartResult.enemies[i].monsterNum, MonsterCardCache.CardType.NORMAL, null);
            }
        }
    }

    /// <summary>
    /// Returns true when the error is handled here. Code 7002 shows an OK popup that calls
    /// MoveStage, and every other code returns false.
    /// </summary>
    private bool ErrorHandler(int code, string msg)
    {
        Debug.Log("error : " + code + msg);
        switch(code) {
            case 7002:
                ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, MoveStage, null);
                return true;
        }
        return false;
    }

    private IEnumerator CallStageEndApi(StageResult stageResult)
    {
        StageEndParameter param = new StageEndParameter();
        param.themeNum = (short)ingamePanel.stageParam.ThemeNum;
        param.stageNum = (short)ingamePanel.stageParam.StageNum;
        param.stagePlayNum = stageStartResult.stagePlayNum;
        param.turnResults = this.stageResult.result;


        // The checksum input is the CHECKSUM constant, then the play number, then each turn result
        // as lowercase true or false. For play number 12 with results [true, false], the text ends
        // in 12truefalse.
        string baseStr = Constant.CHECKSUM;
        baseStr += stageStartResult.stagePlayNum.ToString();

        // turn dirty value 
        foreach (bool eachtr in this.stageResult.result)
            baseStr += eachtr.ToString().ToLower();

        System.Security.Cryptography.SHA1 sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        byte[] utfbytes = System.Text.Encoding.UTF8.GetBytes(baseStr);
        byte[] hashbytes = sha.ComputeHash(utfbytes);

        // The SHA-1 digest becomes 40 lowercase hex characters, with BitConverter's dashes
        // removed.
        string historyChksum = System.BitConverter.ToString( hashbytes ).Replace ("-",string.Empty).ToLower();

        param.checkSum = historyChksum;

        return ApiRequestFactory.EndStage(param).Send<StageEndResult>(delegate(StageEndResult r) {
            stageEndResult = r;
        }, null, null);
    }

    

    private IEnumerator CallStageRetryApi(StageResult stageResult)
    {
        // The retry request is awaited first, and the free VIP counts are refreshed only if the
        // result used a VIP chance.
        yield return StartCoroutine(ApiRequestFactory.RetryStage(stageResult).Send<object>(null, null, null));

        if (stageResult.vip != 0) {
            yield return StartCoroutine(ClientVIPInformation.UpdateFree(true));
        }
    }

    private IEnumerator CallCalculateCombatApi()
    {
        CombatCalculateForm parm = new CombatCalculateForm();
        
        parm.themeNum = ingamePanel.stageParam.ThemeNum;
        parm.stageNum = ingamePanel.stageParam.StageNum;
        parm.stagePlayNum = stageStartResult.stagePlayNum;
        // Score, time and pad statistics all come from combatResult, which collected them during
        // combat.
        parm.score = combatResult.GetScoreSum();
        parm.clearTime = combatResult.GetRealCombatTime();
        parm.appearPadCount = combatResult.GetAllPadCount();
        parm.successPadCount = combatResult.GetClearPadCount();

        // When the integrity check reports a changed value, the reported max combo is raised by
        // 100000.
        if (!integrity.isChangedValue) {
            parm.maxCombo = combatResult.GetMaxComboCount();
        }
        else {
            parm.maxCombo = combatResult.GetMaxComboCount() + 100000;
        }

        parm.failCount = combatResult.GetFailCount();
        parm.attackPadCount = combatResult.GetOffencePadClearCount();
        parm.defencePadCount = combatResult.GetDefencePadClearCount();
        parm.multiTouchPadCount = combatResult.GetMultiTouchPadClearCount();
        parm.slicePadCount = combatResult.GetSlicePadClearCount();
        parm.averagePadClearTime = combatResult.GetPadClearTimeAverage();

        // The checksum is built the same way as in CallStageEndApi, from the play number and the
        // turn results.
        string baseStr = Constant.CHECKSUM;
        baseStr += stageStartResult.stagePlayNum.ToString();

        // turn dirty value 
        foreach (bool eachtr in this.stageResult.result)
            baseStr += eachtr.ToString().ToLower();

        System.Security.Cryptography.SHA1 sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        byte[] utfbytes = System.Text.Encoding.UTF8.GetBytes(baseStr);
        byte[] hashbytes = sha.ComputeHash(utfbytes);

        string historyChksum = System.BitConverter.ToString( hashbytes ).Replace ("-",string.Empty).ToLower();

        parm.cs = historyChksum;

        return ApiRequestFactory.CalculateCombat(parm).Send<bool>(null, null, null);
    }

    private IEnumerator CallMissionCountApi()
    { 
        // Mission counts are sent one at a time, each waiting for the previous one. Mission types
        // without a case send nothing.
        foreach (PlayerDailyMission playerDailyMission in combatResult.dailyMission)
        {
            switch (playerDailyMission.combatDailyMissionType.value)
            {
                case CombatDailyMissionType.ATTACK_PAD:
                    // Each count is cast to short before it is sent.
                    yield return StartCoroutine(ApiRequestFactory.DailyMissionCounting(playerDailyMission.missionId, (short)combatResult.GetOffencePadClearCount()).Send<object>(null, null, null));
                    break;
                
                case CombatDailyMissionType.DEFENCE_PAD:
                    yield return StartCoroutine(ApiRequestFactory.DailyMissionCounting(playerDailyMission.missionId, (short)combatResult.GetDefencePadClearCount()).Send<object>(null, null, null));
                    break;

                case CombatDailyMissionType.MAX_COMBO_COUNT:
                    yield return StartCoroutine(ApiRequestFactory.DailyMissionCounting(playerDailyMission.missionId, (short)combatResult.GetMaxComboCount()).Send<object>(null, null, null));
                    break;

                case CombatDailyMissionType.MULTI_TOUCH_PAD:
                    yield return StartCoroutine(ApiRequestFactory.DailyMissionCounting(playerDailyMission.missionId, (short)combatResult.GetMultiTouchPadClearCount()).Send<object>(null, null, null));
                    break;

                case CombatDailyMissionType.SLICE_PAD:
                    yield return StartCoroutine(ApiRequestFactory.DailyMissionCounting(playerDailyMission.missionId, (short)combatResult.GetSlicePadClearCount()).Send<object>(null, null, null));
                    break;
            }

        }
        yield break;
        
    }

    /// <summary>
    /// 로딩중 처리
    /// </summary>
    protected override void ProcessLoading()
    {
        // No timeout  모두 로딩되고 fade 다되면 SetActive(false)
        if (loadEnd) {
            
            // After loading ends, the fade alpha drops by 2 per second, and the panel closes once
            // alpha reaches 0.1 or less. Starting from 1, that takes about 0.45 seconds.
            if (loadingFadeSprite.alpha <= 0.1f) {
                loadingPanel.SetActive(false);
                if (!isTutorial) {
                    topPanel.SetActive(true);
                    bottomPanel.SetActive(true);
    
                    // Each player card's parent is reset to full scale and has its position and
                    // scale tweens reset and re-enabled, so the entrance animation plays again.
                    foreach ( MonsterCard temp in playerMonster )
                    {
                        temp.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().Reset();
                        temp.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().Reset();
                        temp.gameObject.transform.parent.localScale = new Vector3(1f, 1f, 1f);
                        temp.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().enabled = true;
                        temp.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().enabled = true;
                    }
                    // Normal combat continues with stage setup.
                    stageStatus = StageStatus.INIT_STAGE;
                }
                else {
                    stageStatus = StageStatus.TUTORIAL;
                    // The tutorial path skips the top and bottom panels and the card tweens, and
                    // it starts the first tutorial step.
                    tutorialObject.GetComponent<CombatTutorial>().Next();
                }
            }
            // The alpha is reduced after the check, and this stops once the status leaves LOADING,
            // because this handler runs only in that state.
            loadingFadeSprite.alpha -= Time.deltaTime * 2f;
        }
    }
}
