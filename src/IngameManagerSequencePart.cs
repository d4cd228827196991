/*
 * Runs a stage's lifecycle for IngameManager: resetting and loading a stage, handling defeat and
 * paid or VIP retries, and showing the result and fail screens. ReStageStartSetting puts per-stage
 * fields and UI back to their start values, waits for a stage-begin API coroutine and then loads
 * the player's deck. After a defeat, RetrySetting opens the fail panel with a ten-count countdown.
 * Retry then either calls RetryPlay or opens a NEP charge popup whose callbacks, NepPopupOk and
 * NepPopupCancel, come back here. ExpShowEnd and FailExpShowEnd play the result sequences with
 * fixed waits. Most methods share combatResult, integrity, stageStartResult, stageEndResult, turn
 * and stageStatus.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Ingame;

public partial class IngameManager
{
    /// <summary>
    /// A coroutine that resets all per-stage state before its only await, so nothing from the last
    /// stage is read once loading starts. loadEnd stays false until the deck is loaded at the very
    /// end, so code polling loadEnd sees true only after the stage is fully set up.
    /// </summary>
    private System.Collections.IEnumerator ReStageStartSetting()
    {
        //로딩시작

        InitComboCount();

        levelUpShowTime = 4f;
        startTime = 1f;
        // turn is 1-based. RetryPlay reads stageStartResult.enemies[turn - 1], so turn 1 selects
        // the first enemy.
        turn = 1;
        reviveUsed = false;

        combatTime = 0;
        combatTimeInt = 0;
        // The combat time label is reset together with its counters, so it shows "0" while
        // loading.
        combatTimeLabel.text = combatTimeInt.ToString();

        bonusTime = 0f;
        bonusTimeInt = 0;
        timeBonusSlider.sliderValue = 0f;

        TimeBonusSetting(false, true);

        HpBarSlidingWait = true;
        winning = false;
        wasCallCoroutineStageResult = false;

        roundLabel.text = turn.ToString();

        newLabelShowed = false;
        resultPaperPanel.SetActive(false);
        captureMonsterDragPanel.enabled = false;

        bestScoreFlag.SetActive(false);
        bestScoreHighLigt.SetActive(false);

        mapPieces.SetActive(false);

        forceShowLevelup = false;
        levelUpPanel.SetActive(false);

        isMonsterPop = false;
        monsterPoped = false;

        isDeadMonster = false;
        needStageInit = true;

        isNextEnemyInit = false;
        hardSprite.SetActive(false);

        // The loading panel goes fully opaque over the reset. Only the tower branch below hides it
        // again in this method.
        loadingPanel.SetActive(true);
        loadingFadeSprite.alpha = 1;


        startMessage.SetActive(false);
        // The result and re-hunt buttons are disabled and pad touch is blocked, so no input
        // reaches the stage while it loads.
        combatEndConfirmButton.isEnabled = false;
        combatEndReStageButton.isEnabled = false; //ReHunt
        reHuntingButton.isEnabled = false; //ReHunt
        padTouchPossible = false;

        combatResult = null;
        // A new CombatResult and CombatIntegrity are made for each stage. integrity.Init runs
        // first because combatResult.Init takes the integrity object it will be bound to.
        combatResult = new CombatResult();
        integrity = null;
        integrity = new CombatIntegrity();
        //EncryptionKey 가 갱신될 시점
        integrity.Init();
        combatResult.Init(integrity);

        foreach (MonsterCard mc in captureMonsterCard)
        {
            // Each capture card goes back to the world origin and its tween is rewound, so a later
            // capture animation starts from the same place.
            mc.gameObject.transform.position = new Vector3(0f, 0f, 0f);
            mc.gameObject.GetComponent<TweenPosition>().Reset();
        }
        gemAniPassed = false;
        monsterMoveManager.followingGem.SetActive(false);
        captureMonsterGem.SetActive(false);

        championshipRecord.gameObject.SetActive(false);
        captuerMonsterBottom.transform.localPosition = new Vector3(0f, 0f, 0f);

        bestCombatRecordLabel.text = "0";
        bestPlayerCombatRecordLabel.text = "0";
        clearBonusScoreLabel.text = "0";
        clearPadCountLabel.text = "0";
        clearTimeLabel.text = "00.00s";
        comboBonusScoreLabel.text = "0";
        failCountLabel.text = string.Empty;
        maxComboCountLabel.text = "0";
        maxPadCountLabel.text = "0";
        padClearPercentLabel.text = string.Empty;
        padClearTimeAverageLabel.text = string.Empty;
        sumScoreLabel.text = "0";
        timeBonusScoreLabel.text = "0";
        expLabel.text = "0";
        expProgressLabel.text = "0%";
        levelLabel.text = "0";
        expProgressBar.sliderValue = 0f;

        // Exactly three target marks are hidden, so targetMark must hold at least three entries.
        // The rage flags are cleared in place, which keeps the list's length.
        for (int i = 0; newLabel.Count > i; i++) newLabel[i].SetActive(false);
        for (int i = 0; i < 3; i++) targetMark[i].SetActive(false);
        for (int i = 0; i < enemyRageCheck.Count; i++) enemyRageCheck[i] = false;


        // Each equipped skill is undone the way it was applied: passive skills have their passive
        // removed, and all others are deactivated.
        foreach (ISkill sk in combatSkills)
        {
            if (sk.IsPassiveSkill())
                sk.RemovePassive();
            else
                sk.DeActivate();
        }

        for (int i = 0; i < 3; i++)
        {
            skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
            skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOff();
        }

        // The list is refilled with three null slots, so indices 0 to 2 stay valid for slot
        // assignment. RetryPlay calls methods on all three slots, so they must be filled with
        // skills before a retry.
        combatSkills.Clear();
        combatSkills.Add(null);
        combatSkills.Add(null);
        combatSkills.Add(null);
        skillOpt.Clear();

        // Item passives are removed before the list is cleared, since the item references are lost
        // after Clear.
        foreach (ISkill sk in itemList)
            sk.RemovePassive();
        itemList.Clear();
        itemOpt.Clear();

        foreach (MonsterCard mc in pauseMonsterCard)
            mc.gameObject.SetActive(false);
        foreach (MonsterCard mc in failMonsterCard)
            mc.gameObject.SetActive(false);

        pauseGem.SetActive(false);
        // Only x is reset to 0 and y and z are kept. repositionNow makes the NGUI grid lay out its
        // children again on its next update.
        pausePanelMonsterGrid.transform.localPosition = new Vector3(0f, pausePanelMonsterGrid.transform.localPosition.y, pausePanelMonsterGrid.transform.localPosition.z);
        pausePanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;

        failGem.SetActive(false);
        failPanelMonsterGrid.transform.localPosition = new Vector3(0f, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);
        failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;

        topPanel.SetActive(false);
        bottomPanel.SetActive(false);

        AutoCombatOff();

        // The bait panel is turned on here, and the bait-count check below can turn it off again.
        baitPanel.SetActive(true);

        //먹이 하이라이트 설정
        baitHighlight.GetComponent<TweenScale>().Reset();
        // All three highlight tweens are rewound and the scale is forced to 1, so a tween that
        // stopped mid-way leaves no leftover size.
        baitHighlight.GetComponent<TweenRotation>().Reset();
        baitHighlight.GetComponent<TweenAlpha>().Reset();
        baitHighlight.transform.localScale = new Vector3(1f, 1f, 1f);

        //먹이 펌핑
        baitPumping.GetComponent<TweenPosition>().Reset();
        // The pumping object goes back to the position stored in originBaitPumpingPosition.
        baitPumping.gameObject.transform.localPosition = originBaitPumpingPosition;

        // 먹이 버튼
        baitPanel.GetComponent<TweenPosition>().Reset();

        //먹이 보유 수량에 따른 처리
        if (ingamePanel.stageParam.BaitNum > 0)
        {
            // The bait count is zero-padded to two digits in the sprite name: 3 gives
            // "bait_icon_03" and 12 gives "bait_icon_12". With no bait, both the panel and the
            // object are hidden.
            string baitSpriteName;
            if (ingamePanel.stageParam.BaitNum < 10)
                baitSpriteName = "bait_icon_0" + ingamePanel.stageParam.BaitNum.ToString();
            else
                baitSpriteName = "bait_icon_" + ingamePanel.stageParam.BaitNum.ToString();

            baitObject.GetComponent<UISprite>().spriteName = baitSpriteName;
            baitObject.SetActive(true);
        }
        else
        {
            baitPanel.SetActive(false);
            baitObject.SetActive(false);
        }

        player = SessionUtil.FindPlayer();
        // oldPlayer keeps the player as fetched at stage start. SetResultLabel shows its level and
        // progress, and FailExpShowEnd compares its level with a newly fetched player.
        oldPlayer = player;

        comboBonusSlider.sliderValue = 0f;

        monsterRage = new Zenrilin.Ingame.MonsterRage();
        // Init runs before this stage's begin call, so it depends on a start result left by an
        // earlier begin call. When there is none, monsterRage is created but not initialised.
        if (stageStartResult != null)
        {
            monsterRage.Init(this, player.tier);
        }

        // The monster is brought back to its normal look: active, opaque white tint on the sprite
        // and damage effect, and its stored original scale and rotation.
        monsterMoveManager.ReStart();
        monster2D.SetActive(true);
        monsterMoveManager.monsterShadow.SetActive(true);
        monster2D.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
        monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
        monster2D.transform.localScale = monsterOriginScale;
        monster2D.transform.localRotation = monsterOriginRotation;
        monsterMoveManager.damageEffectAnimator.transform.localScale = originMonsterDamageEffectScale;
        ingamePanel.SceneManager.ResetPanelHistory();

        loadEnd = false;
        // stageStatus stays LOADING until code outside this method changes it.
        stageStatus = StageStatus.LOADING;

        // call stage begin
        if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            // The yield makes everything below wait until the begin API coroutine finishes, so
            // stageStartResult is read only after that call. Only the tower path marks all enemies
            // unique, hides the loading panel and sets rouletteShowEnd here.
            yield return StartCoroutine("CallTowerStageBeginApi");
            SetAllUniqueEnemy();
            loadingPanel.SetActive(false);
            rouletteShowEnd = true;
        }
        else
            yield return StartCoroutine("CallStageBeginApi");





        //combatResult

        stageResult = new StageResult(ingamePanel.stageParam.ThemeNum, ingamePanel.stageParam.StageNum, stageStartResult.stagePlayNum);

        // combatResult is initialised a second time with the same integrity, after the begin call,
        // and then stamped with this stage's identity. baitUsed is true for any bait count other
        // than zero.
        combatResult.Init(integrity);
        combatResult.themeNum = ingamePanel.stageParam.ThemeNum;
        combatResult.stageNum = ingamePanel.stageParam.StageNum;
        combatResult.hard = ingamePanel.stageParam.hard;
        combatResult.baitUsed = ingamePanel.stageParam.BaitNum == 0 ? false : true;
        combatResult.giveUp = false;

        // Player monster slot j takes the deck monster whose slot number for this deck type is j +
        // 1, so slot numbers are 1-based. Find returns the first match. A slot with no match keeps
        // its earlier Monster and active state.
        playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);

        for (int j = 0; j < playerMonster.Count; j++)
        {
            Monster m = playerDecks.Find(dm => dm.GetSlotNumber(ingamePanel.stageParam.deckType) == j + 1);
            if (m != null)
            {
                playerMonster[j].Monster = m;
                playerMonster[j].gameObject.SetActive(true);
            }
        }

        isCombatEnd = false;
        // loadEnd is set last, after isCombatEnd is cleared, so nothing waiting on it sees a
        // half-loaded stage.
        loadEnd = true;
    }

    public StageStatus GetStageStatus()
    {
        return stageStatus;
    }

    /// <summary>
    /// Builds the defeat screen. It creates the shared header the first time, resets the pads and
    /// the countdown state, picks the VIP retry counter type, and then shows the fail panel with
    /// all buttons disabled.
    /// </summary>
    private void RetrySetting()
    {
        bgSpeed = 2f;

        if (ingamePanel.header == null)
        {
            // The header is added under failPanel only while none exists. Later calls reuse it.
            // Its z of -3 places it in front of the panel's contents.
            ingamePanel.header = NGUITools.AddChild(this.failPanel, ingamePanel.CommonHeaderPrefab).GetComponent<CommonHeader>();
            
            Vector3 pos = ingamePanel.header.transform.localPosition;
            pos.z = -3f;
            ingamePanel.header.transform.localPosition = pos;

            ingamePanel.header.Options = ingamePanel.headerOption;
        }
        timeWarningSprite.GetComponent<WarningScript>().StopWarning();

        retryButton.gameObject.SetActive(true);
        retryButton.gameObject.GetComponent<UIImageButton>().isEnabled = true;

        foreach (GameObject skBtn in skillButtons)
            skBtn.GetComponent<SkillButtonScript>().UsedMarkOff();

        padTouchPossible = false;
        // Every pad is re-initialised and touch stays blocked, so no pad input counts during the
        // countdown.
        foreach (Pad p in padsList)
            p.Init();
        player = SessionUtil.FindPlayer();

        // The countdown starts at 10 counts and 10 seconds. NepPopupCancel enables retry again
        // only while retryTime is above zero.
        retryCount = 10;
        retryTime = 10.0f;
        smartAdvicePop = false;
        reviveUsed = false;
        retryCountLabel.text = retryCount.ToString();

        fadePanel.SetActive(true);

        // The previous-stage button is hidden for theme 1 stage 1, for stage 1 in hard mode, and
        // for every tower stage. Nothing in this method turns it back on.
        if (ingamePanel.stageParam.ThemeNum == 1 && ingamePanel.stageParam.StageNum == 1)
            beforeStageButton.SetActive(false);

        if (ingamePanel.stageParam.hard && ingamePanel.stageParam.StageNum == 1)
            beforeStageButton.SetActive(false);

        if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            // With VIP information present, the counter shows the tower free-retry benefit.
            // Without it, the counter is hidden.
            if (Constant.clientVIPInformation != null)
            {
                vipBenefitCounterRetry.gameObject.SetActive(true);
                vipBenefitCounterRetry.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY, Constant.clientVIPInformation, 0);
            }
            else
            {
                vipBenefitCounterRetry.gameObject.SetActive(false);
            }

            beforeStageButton.SetActive(false);
        }
        else
        {
            // Non-tower stages show the normal free-retry benefit type instead.
            if (Constant.clientVIPInformation != null)
            {
                vipBenefitCounterRetry.gameObject.SetActive(true);
                vipBenefitCounterRetry.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY, Constant.clientVIPInformation, 0);
            }
            else
            {
                vipBenefitCounterRetry.gameObject.SetActive(false);
            }
        }   

        failPanel.SetActive(true);
        TimeBonusSetting(false, false);

        // The header shows only NEP on the fail screen, and the back panel and back action are
        // cleared, so there is no back navigation from it.
        ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions() { NepVisible = true };
        ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;

        ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
        ingamePanel.SceneManager.HeaderPanel.BackAction = null;

        SetButtonsEnable(false);

        // The countdown sound starts here. Retry pauses it while the charge popup is open, and
        // NepPopupOk stops it.
        if (configSFX)
            defeatCountDownSound.Play();
    }

    /// <summary>
    /// Called when the NEP charge popup is closed without a charge. The retry button and countdown
    /// sound come back only if countdown time is left. isNepCharging is cleared either way.
    /// </summary>
    public void NepPopupCancel()
    {
        if (retryTime > 0f)
        {
            retryButton.isEnabled = true;
            if (configSFX) defeatCountDownSound.Play();
        }

        isNepCharging = false;
    }

    /// <summary>
    /// Called after a charge. It stops the countdown sound and runs RetrySetting again, which
    /// resets the countdown to 10. It does not call RetryPlay, so retry has to be pressed again.
    /// </summary>
    public void NepPopupOk()
    {
        retryButton.isEnabled = true;
        isNepCharging = false;

        if (configSFX) defeatCountDownSound.Stop();

        RetrySetting();
    }

    public void ReHuntNepPopupCancel()
    {
        isReHuntNepCharging = false;
    }

    /// <summary>
    /// A successful re-hunt charge restores the re-hunt countdown to 10 seconds and a count of 10.
    /// </summary>
    public void ReHuntNepPopupOk()
    {
        isReHuntNepCharging = false;
        reHuntingTime = 10f;
        reHuntingCount = 10;
    }

    /// <summary>
    /// Checks in order: first HasMoney for 10 NEP, then a positive VIP free-retry count for the
    /// dungeon type (freeHoleRetry for tower, retryCount otherwise). If neither passes, it opens
    /// the charge popup, disables retry and pauses the countdown sound.
    /// </summary>
    public void Retry()
    {
        player = SessionUtil.FindPlayer();

        if (player.HasMoney(MoneyType.NEP, 10))
        {
            RetryPlay();
            return;
        }

        if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null)
        {
            if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER ? Constant.clientVIPInformation.vipFree.freeHoleRetry > 0 : Constant.clientVIPInformation.vipFree.retryCount > 0)
            {
                RetryPlay();
                return;
            }
        }

        isNepCharging = true;
        retryButton.isEnabled = false;
        if (configSFX) defeatCountDownSound.Pause();

        ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, () => NepPopupOk(), () => NepPopupCancel());

    }

    /// <summary>
    /// Resumes the current turn after a defeat. For example, if turn is 2 and enemies[1].combatSec
    /// is 30.5, combatTime becomes 30.5 and the label shows "31" through CeilToInt.
    /// forceShowLevelup carries a level-up from the earlier end result so that ExpShowEnd still
    /// shows it.
    /// </summary>
    private void RetryPlay()
    {
        ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
        ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;

        ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
        ingamePanel.SceneManager.HeaderPanel.BackAction = null;
        if (stageEndResult.levelup)
        {
            forceShowLevelup = true;
        }
        combatResult.AddRetryCount();
        combatTime = stageStartResult.enemies[turn - 1].combatSec;
        combatTimeInt = Mathf.CeilToInt(combatTime);

        combatStat.PhaseChange();
        combatTimeLabel.text = combatTimeInt.ToString();

        InitComboCount();

        failPanel.SetActive(false);
        fadePanel.SetActive(false);
        defenceCutScenePanel.SetActive(false);

        SetButtonsEnable(true);

        // All three skill slots are read here. Active skills are deactivated and every slot's
        // cooldown is reset.
        for (int i = 0; i < 3; i++)
        {
            if (combatSkills[i].IsActive())
            {
                combatSkills[i].DeActivate();
            }
            skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
        }

        // stageStatus moves to RETRY_WAIT before the retry API call starts.
        stageStatus = StageStatus.RETRY_WAIT;
        for (int i = 0; i < 3; i++)
        {
            // A slot whose icon name is "skill_icon_32" gets its buff icon shown and the "Revive"
            // skill option set.
            if (combatSkills[i].GetIconSpriteName() == "skill_icon_32")
            {
                playerBuffIconPanel.SendMessage("SetBuffIcon", combatSkills[i]);
                SetSkillOption("Revive");
            }
        }

        if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            // stageResult.vip is set whenever the VIP free count is positive, even when Retry got
            // here through the NEP check.
            if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.freeHoleRetry > 0)
            {
                stageResult.vip = (int)VIP_GIFT_TYPE.VIP_GIFT_TOWER_RETRY;
            }
        }
        else
        {
            if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.retryCount > 0)
            {
                stageResult.vip = (int)VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY;
            }
        }

        // Starting the coroutine by name passes stageResult as its one argument. It is not
        // awaited, so the rest of this method runs at once.
        StartCoroutine("CallStageRetryApi", stageResult);

        defeatCountDownSound.Stop();

        // With BGM on, tower stages loop the raid ready clip at volume 0.5. Other stages load
        // their theme clip by number, so theme 3 gives "Sound/CombatBGM/bgm_theme_3".
        if (ingamePanel.stageParam.configBGM)
        {
            if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
            {
                gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(string.Format("Sound/Raid/raid_ready_bgm"));
                gameObject.GetComponent<AudioSource>().loop = true;
                gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
                gameObject.GetComponent<AudioSource>().Play();
            }
            else
            {
                gameObject.GetComponent<AudioSource>().Stop();
                gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(string.Format("Sound/CombatBGM/bgm_theme_" + ingamePanel.stageParam.ThemeNum.ToString()));
                gameObject.GetComponent<AudioSource>().loop = true;
                gameObject.GetComponent<AudioSource>().Play();
            }
        }

        smartAdvicePop = false;

        fadePanelForSkill.SetActive(true);
        // The revive effect is created at 0.4 scale over the pad display and plays its "Revive"
        // clip. This method does not destroy it.
        GameObject effect = (GameObject)Instantiate(retryReviveEffect);
        effect.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        effect.transform.position = padDisplayPanel.transform.position;
        effect.GetComponent<SkillAnimator>().PlayAnimationClip("Revive");

        if (configSFX)
            AudioSource.PlayClipAtPoint((AudioClip)Resources.Load(string.Format("Sound/CombatSE/SkillSE/se_skill_32")), transform.position);

        playerHealParticle.Play();

        //몬스터의 공중 상태를 초기화
        monsterMoveManager.ChangeState("NOMAL");
    }

    /// <summary>
    /// Skips Retry's NEP and VIP checks and goes straight to RetryPlay with a newly fetched player.
    /// </summary>
    public void FirstFreeRetry()
    {
        player = SessionUtil.FindPlayer();
        RetryPlay();
    }

    /// <summary>
    /// Builds a multi-line debug text for monsterDataLabel, which CheatShowLog shows or hides. EXP
    /// is shown as current over current plus remaining, so 120 XP with 80 remaining reads "EXP :
    /// 120/200".
    /// </summary>
    public void ShowDebugData()
    {
        string s = stageStatus.ToString() + " / Pads - " + combatStat.GetCombat().GetLivePadCount() + "\n" +
            player.nickname.ToString() + "\nEXP : " + player.levelXp + "/" + (player.levelXp + player.levelupRemainXp).ToString() + "\n" +
            "AttackPower : " + playerCombatStat.GetAttackPower() + "\n" +
            "CritRate : " + playerCombatStat.GetCriticalRate() + "\n\n" +
            combatStat.GetEnemyDebugData().ToString() + "\n" +
            combatStat.GetCombat().GetType().Name.ToString() + " / " +
            combatStat.GetCurrentPhase().ToString() + "\nCombatTime : " + ((int)combatTime).ToString() +
            "\nPhaseTime : " + combatStat.GetPhaseTime().ToString() +
            "\nTicInterval : " + combatStat.GetTicInterval().ToString() +
            "\nPhaseInterval : " + combatStat.GetPhaseInterval().ToString() +
            "\nmax : " + combatStat.GetCombat().GetMonsterPhaseData().maxConcurrentPad +
            " / min : " + combatStat.GetCombat().GetMonsterPhaseData().minConcurrentPad +
            "\nmaxShow : " + combatStat.GetCombat().GetMonsterPhaseData().maxShowPad;
        monsterDataLabel.text = s.ToString();
    }

    public void SetResultLabel()
    {
        // "N2" rounds to two decimals, so 12.345 is shown as about "12.35s"; the separators follow
        // the current culture.
        clearTimeLabel.text = combatResult.GetRealCombatTime().ToString("N2") + "s";
        padClearTimeAverageLabel.text = combatResult.GetPadClearTimeAverage().ToString("N2") + "s";

        maxComboCountLabel.text = combatResult.GetMaxComboCount() + "Combo";
        clearPadCountLabel.text = combatResult.GetClearPadCount().ToString();
        maxPadCountLabel.text = "/" + combatResult.GetAllPadCount().ToString();
        // The int cast truncates: 2 cleared pads out of 3 gives 66.66, shown as "(66%)".
        padClearPercentLabel.text = "(" + (int)(((float)combatResult.GetClearPadCount() / (float)combatResult.GetAllPadCount()) * 100) + "%)";
        failCountLabel.text = combatResult.GetFailCount().ToString();

        levelLabel.text = oldPlayer.level.ToString();
        expProgressLabel.text = oldPlayer.levelupProgressRate.ToString() + "%";
        // The progress rate is a percent, and scaling by 0.01 turns a rate of 40 into a slider
        // value of 0.4.
        expProgressBar.sliderValue = oldPlayer.levelupProgressRate * 0.01f;

        // Each record label is updated only when the end result has that record. Otherwise it
        // keeps the "0" set at stage start.
        if (stageEndResult.bestCombatRecord != null)
        {
            bestCombatRecordLabel.text = stageEndResult.bestCombatRecord.bestScore.ToString() + "[11ffff](" + stageEndResult.bestCombatRecord.nickname + ")";
        }
        if (stageEndResult.playerCombatRecord != null)
        {
            bestPlayerCombatRecordLabel.text = stageEndResult.playerCombatRecord.score.ToString();
        }
    }

    /// <summary>
    /// Works only during the combat phase and outside the tutorial. It deals damage equal to the
    /// enemy's current HP, read through integrity and truncated to an int.
    /// </summary>
    public void CheatKillMonster()
    {
        if (IsCombatPhase() && !isTutorial)
        {
            DamageToEnemy((int)enemyCombatStat.GetCurrentHp(integrity));
        }
    }

    public void CheatKillSelf()
    {
        if (IsCombatPhase() && !isTutorial)
        {
            DamageToPlayer(playerCombatStat.GetCurrentHp(integrity));
        }
    }

    /// <summary>
    /// Toggles the debug label's visibility, which keeps it in step with the showLog flag.
    /// </summary>
    public void CheatShowLog()
    {
        if (!showLog)
        {
            showLog = true;
            monsterDataLabel.gameObject.SetActive(true);
        }
        else
        {
            showLog = false;
            monsterDataLabel.gameObject.SetActive(false);
        }
    }

    public void CheatClick()
    {
        if (!cheatPanel.activeSelf)
        {
            cheatPanel.SetActive(true);
        }
        else
        {
            cheatPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Each cheat toggle flips its flag. The lock object is shown while the cheat is off and hidden
    /// while it is on.
    /// </summary>
    public void CheatEnemyInvincible()
    {
        if (!cheatEnemyInvincible)
        {
            cheatEnemyInvincible = true;
            cheatEnemyInvincibleLock.SetActive(false);
        }
        else
        {
            cheatEnemyInvincible = false;
            cheatEnemyInvincibleLock.SetActive(true);
        }
    }

    public void CheatPlayerInvincible()
    {
        if (!cheatPlayerInvincible)
        {
            cheatPlayerInvincible = true;
            cheatPlayerInvincibleLock.SetActive(false);
        }
        else
        {
            cheatPlayerInvincible = false;
            cheatPlayerInvincibleLock.SetActive(true);
        }
    }
    public void CheatTime()
    {
        if (!cheatTime)
        {
            cheatTime = true;
            cheatTimeLock.SetActive(false);
        }
        else
        {
            cheatTime = false;
            cheatTimeLock.SetActive(true);
        }
    }

    /// <summary>
    /// Adds 100 to the skill count through AddSkillCount.
    /// </summary>
    public void CheatSkillPoint()
    {
        AddSkillCount(100);
    }

    /// <summary>
    /// Fills the given skill with grade "S", the given stats and a fixed "Enemy Skill" description,
    /// then initialises monsterCombatSkills[index] with it. index must be within that list.
    /// </summary>
    private void SetEnemySkillStat(CombatSkill skill, int index, int num, string type, string usablePhase, double cool,
        double instantDamagePercent, double dotDamagePercent, int dotDamageDuration, int dotDamageMultiply, double buffEffectStat, int buffEffectDuration,
        int requireComboCount, string skillName)
    {
        skill.skillNum = num;
        skill.skillGrade = "S";
        skill.skillType = type;
        skill.skillUsablePhase = usablePhase;
        skill.coolTime = cool;

        skill.instantDamagePercent = instantDamagePercent;
        skill.dotDamagePercent = dotDamagePercent;
        skill.dotDamageDuration = dotDamageDuration;
        skill.dotDamageMultiply = dotDamageMultiply;
        skill.buffEffectStat = buffEffectStat;
        skill.buffEffectDuration = buffEffectDuration;

        skill.requireComboCount = requireComboCount;

        skill.skillName = skillName;

        skill.skillDescriptionByS = "Enemy Skill";
        skill.skillDescriptionByA = "Enemy Skill";
        skill.skillDescriptionByB = "Enemy Skill";

        monsterCombatSkills[index].Init(this, skill, index);
    }

    /// <summary>
    /// Fills the skill the same way with an "ITEM" description but initialises nothing, so the
    /// caller decides where the skill goes.
    /// </summary>
    private void SetItemStat(CombatSkill skill, int index, int num, string type, string usablePhase, double cool,
        double instantDamagePercent, double dotDamagePercent, int dotDamageDuration, int dotDamageMultiply, double buffEffectStat, int buffEffectDuration,
        int requireComboCount, string skillName)
    {
        skill.skillNum = num;
        skill.skillGrade = "S";
        skill.skillType = type;
        skill.skillUsablePhase = usablePhase;
        skill.coolTime = cool;

        skill.instantDamagePercent = instantDamagePercent;
        skill.dotDamagePercent = dotDamagePercent;
        skill.dotDamageDuration = dotDamageDuration;
        skill.dotDamageMultiply = dotDamageMultiply;
        skill.buffEffectStat = buffEffectStat;
        skill.buffEffectDuration = buffEffectDuration;

        skill.requireComboCount = requireComboCount;

        skill.skillName = skillName;

        skill.skillDescriptionByS = "ITEM";
        skill.skillDescriptionByA = "ITEM";
        skill.skillDescriptionByB = "ITEM";
    }

    private void CheckDailyMission()
    {
        combatResult.CheckMissionComplete();
    }



    /// <summary>
    /// Non-tower stages reveal new labels from stageEndResult. Tower stages reveal them from
    /// stageStartResult, and only before any tower retry. Each label shown adds a 0.5 s wait, so
    /// three new labels take 1.5 s. newLabelShowed is set only after the loop.
    /// </summary>
    private System.Collections.IEnumerator NewLabelActivate()
    {
        for (int i = 0; i < newLabel.Count; i++)
        {
            if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
            {
                if (stageEndResult.newFlags[i])
                {
                    newLabel[i].SetActive(true);
                    if (configSFX)
                        AudioSource.PlayClipAtPoint(newLabelSound, transform.position);
                    yield return new WaitForSeconds(0.5f);
                }

                // Target marks appear for unique enemies only on an uncleared stage with no
                // qualify type. enemies and newFlags need at least newLabel.Count entries.
                if (stageStartResult.enemies[i].unique && !ingamePanel.stageParam.stage.cleared && ingamePanel.stageParam.stage.stageQualifyType == StageQualifyType.NONE)
                    targetMark[i].SetActive(true);
            }
            else
            {
                if (towerRetryCount < 1 && stageStartResult.newFlags[i])
                {
                    newLabel[i].SetActive(true);
                    if (configSFX)
                        AudioSource.PlayClipAtPoint(newLabelSound, transform.position);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        newLabelShowed = true;
    }

    /// <summary>
    /// Plays the win result sequence: stop the count sound, wait 0.5 s, show any level-up and wait
    /// for it, record the result, wait 0.5 s, show the paper and map piece, slide in the bottom,
    /// wait 1 s, then start the score counts.
    /// </summary>
    private System.Collections.IEnumerator ExpShowEnd()
    {
        if (configSFX)
            expCountSound.Stop();

        yield return new WaitForSeconds(0.5f);

        if (stageEndResult.levelup || forceShowLevelup)
        {
            yield return StartCoroutine("ShowLevelUp", false);
        }

        // On an uncleared stage with no qualify type, the target counts as missed unless at least
        // one enemy is unique.
        if (!ingamePanel.stageParam.stage.cleared && ingamePanel.stageParam.stage.stageQualifyType == StageQualifyType.NONE)
        {
            combatResult.isFailToGetTarget = true;
            foreach (Enemy mon in stageStartResult.enemies)
            {
                if (mon.unique)
                    combatResult.isFailToGetTarget = false;
            }
        }

        Zenrilin.Model.SmartAdvice.DailyCombatHistory.Load().AddHistory(combatResult);

        if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
            smartAdvicePop = ingamePanel.SceneManager.SmartAdviceOnCombatResult(combatResult);

        yield return new WaitForSeconds(0.5f);

        resultPaperPanel.SetActive(true);

        if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER && !ingamePanel.stageParam.stage.cleared && ingamePanel.stageParam.stage.stageQualifyType == StageQualifyType.WIN_COUNT)
        {
            // The map piece name joins the required win count with the next cleared count, so 3
            // wins required and 1 already cleared gives "map3_2". Single-win maps use a fixed 198
            // by 130 scale, and the others use their pixel-perfect size.
            mapPiecesSprite.spriteName = "map" + ingamePanel.stageParam.stage.qualifyWinCount.ToString() + "_" + (ingamePanel.stageParam.stage.clearedCount + 1).ToString();
            if (ingamePanel.stageParam.stage.qualifyWinCount == 1)
            {
                mapPiecesSprite.gameObject.transform.localScale = new Vector3(198f, 130f, 1f);
            }
            else
            {
                mapPiecesSprite.MakePixelPerfect();
            }
            mapPieces.SetActive(true);
            if (configSFX)
                AudioSource.PlayClipAtPoint((AudioClip)Resources.Load(string.Format("Sound/Common/se_icon")), transform.position);
        }

        // The tween is rewound and played forward, and then the object is placed at the world
        // origin.
        resultBottom.GetComponent<TweenPosition>().Reset();
        resultBottom.GetComponent<TweenPosition>().Play(true);
        resultBottom.transform.position = new Vector3(0f, 0f, 0f);

        yield return new WaitForSeconds(1f);

        ResultPaperActive();
    }

    /// <summary>
    /// Plays the defeat result sequence. The mission count API call is started without waiting.
    /// Smart advice is offered only when the level went from 5 to 6 during the stage. The method
    /// then waits frame by frame while any advice flow is open.
    /// </summary>
    private System.Collections.IEnumerator FailExpShowEnd(bool noLoading)
    {
        yield return new WaitForSeconds(1.5f);

        if (stageEndResult.levelup)
        {
            yield return StartCoroutine("ShowLevelUp", true);
        }

        StartCoroutine("CallMissionCountApi");

        if (SessionUtil.FindPlayer().level == 6 && oldPlayer.level == 5)
        {
            smartAdvicePop = ingamePanel.SceneManager.SmartAdviceOnCombatResult(combatResult);
        }

        // reviewSASComback is cleared when no advice popped, so the wait loop below does not hang
        // on an old value.
        if (!smartAdvicePop)
        {
            reviewSASComback = false;
        }

        while (smartAdvicePop || reviewSASComback)
        {
            yield return null;
        }

        // Without noLoading, non-tower stages go back with combatResult and tower stages go to the
        // "theme" scene. With noLoading, it waits 1 s, hides the level-up panel and calls ReStage.
        if (!noLoading)
        {
            ingamePanel.SceneManager.ResetPanelHistory();
            if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
            {
                ingamePanel.SceneManager.GoBack(combatResult);
            }
            else
            {
                ingamePanel.SceneManager.GoToScene("theme");
            }
        }
        else
        {
            yield return new WaitForSeconds(1f);
            levelUpPanel.SetActive(false);
            ReStage();
        }
    }

    /// <summary>
    /// Starts the count sound and the three bonus label counts. The combo rate is multiplied by
    /// 1000, truncated and divided by 10, so 0.12345 is shown as "+12.3%".
    /// </summary>
    private void ResultPaperActive()
    {
        if (configSFX)
            expCountSound.Play();

        timeBonusScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetTimeBonusScore(), 0, 1);
        comboBonusScoreLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", (int)(combatResult.GetComboBonusScoreRate() * 1000) / 10f, "%", 1, 1);
        clearBonusScoreLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", combatResult.GetClearBonusScoreRate(), "%", 1, 1);
    }

    /// <summary>
    /// Stops the count sound, waits 0.2 s, and then restarts it for the final score-sum count.
    /// </summary>
    private System.Collections.IEnumerator ResultRightEnd()
    {
        CountSoundOff();
        yield return new WaitForSeconds(0.2f);

        if (configSFX)
            expCountSound.Play();

        sumScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetScoreSum(), 0, 1);
    }
}
