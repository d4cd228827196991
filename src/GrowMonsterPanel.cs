/*
 * Runs a screen where one target monster card absorbs the monsters placed in the source slots.
 * Picks come back from an inventory panel through Restore. Refresh then recomputes the sacrificed
 * experience, level-up bar, cost and grow button, and Update eases the shown number and effect bar
 * toward the targets that Refresh and the animations set. A confirmed grow runs PlayAnimation,
 * which plays the fill and drain effects and sends the grow request. The result arrives in
 * OnSyncInventoryData, which starts AnimateGrow to count up the levels and show stat gains. A
 * background tap sets skipped, which cuts every waiting loop short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zeus/Panel/GrowMonsterPanel")]
public class GrowMonsterPanel : PanelBase
{

    /// <summary>
    /// One card position: a card made on first use, a touch button shown only while the slot is
    /// empty and enabled, and fill and drain animators whose completion raises onCompleteFill and
    /// onCompleteDrain.
    /// </summary>
    [System.Serializable]
    public class CardSlot
    {
        public GameObject Panel;
        public GameObject TouchButton;
        /// <summary>
        /// Made by CreateCard. Monster and Enabled dereference it, so CreateCard must run before
        /// either is used.
        /// </summary>
        private MonsterCard card;

        public tk2dSpriteAnimator fillAnimation;
        public tk2dSpriteAnimator drainAnimation;
        
        /// <summary>
        /// HideMonster clears this during the grow effect, and AnimateGrow sets it back once the
        /// result is shown.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// PlayAnimation subscribes counting handlers here with += on each grow run.
        /// </summary>
        public System.EventHandler onCompleteFill;
        public System.EventHandler onCompleteDrain;

        /// <summary>
        /// Hides both animators and assigns, rather than adds, their completion callbacks, so the
        /// repeated calls from Init and CleanEffect do not stack callbacks.
        /// </summary>
        public void Init()
        {
            if (fillAnimation != null)
            {
                fillAnimation.gameObject.SetActive(false);            
                fillAnimation.AnimationCompleted = OnCompleteFillAnimation;
            }
            
            if (drainAnimation != null)
            {
                drainAnimation.gameObject.SetActive(false);
                drainAnimation.AnimationCompleted = OnCompleteDrainAnimation;
            }
        }

        /// <summary>
        /// Does nothing when no fill animator is assigned.
        /// </summary>
        public void StartFillAnimation()
        {
            if (fillAnimation == null) return;

            fillAnimation.gameObject.SetActive(true);
            fillAnimation.Play();            
        }

        public void StartDrainAnimation()
        {
            // Hides the fill sprite first so the drain clip replaces it on screen.
            fillAnimation.gameObject.SetActive(false);

            if (drainAnimation == null) return;

            drainAnimation.gameObject.SetActive(true);
            drainAnimation.Play();
        }

        void OnCompleteFillAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            if (onCompleteFill != null)
            {
                onCompleteFill(this, System.EventArgs.Empty);
            }
        }

        void OnCompleteDrainAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            // Hides the drain sprite before notifying, so the slot looks empty when the listeners
            // continue.
            drainAnimation.gameObject.SetActive(false);
                        
            if (onCompleteDrain != null)
            {
                onCompleteDrain(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the card only once per slot, so calling Show again keeps the existing card. The
        /// click and long-press actions pass this slot back to the parent, which uses it to tell
        /// the target from a source. The card stays hidden until a monster is assigned.
        /// </summary>
        public void CreateCard(GrowMonsterPanel parent, GameObject prefab, bool frameVisible = true)
        {
            if (card == null)
            {
                card = NGUITools.AddChild(Panel, prefab).GetComponent<MonsterCard>();
				card.FrameVisible = frameVisible;
                card.ClickAction = (c) => parent.OnClickCardSlot(this);
                card.LongPressAction = (c) => parent.OnLongPressCardSlot(this);
                card.gameObject.SetActive(false);
            }
        }

        public Monster Monster
        {
            get
            {
                return card.Monster;
            }
            // A null value hides the card and shows the touch button; a monster does the reverse.
            // This setter does not look at Enabled.
            set
            {
                card.Monster = value;
                TouchButton.SetActive(value == null);
                card.gameObject.SetActive(value != null);
            }
        }

        /// <summary>
        /// Only hides the card. card.Monster stays set, so SourceMonsters still returns it when
        /// PlayAnimation sends the grow request after the drain.
        /// </summary>
        public void HideMonster()
        {   
            Enabled = false;
            if (card != null)
            {
                card.gameObject.SetActive(false);
            }            
        }

        public void ShowMonster()
        {
            
        }

        /// <summary>
        /// The touch button shows only when the slot has no monster and is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                TouchButton.SetActive(card.Monster == null && enabled);            
            }
        }
    }

    /// <summary>
    /// The central grow effect. StartAnimation steps through "fill", "loop", "success" and "fail";
    /// each stage hides the one before it and routes its completion to onCompleteAnimation. Any
    /// other key does nothing.
    /// </summary>
    [System.Serializable]
    public class EffectInformation
    {
        /// <summary>
        /// Enabled only from the start of PlayAnimation until CleanEffect.
        /// </summary>
        public BoxCollider bgBox;
        public UISlider slider;

        public tk2dSpriteAnimator aniFill;
        public tk2dSpriteAnimator aniLoop;
        public tk2dSpriteAnimator aniFail;
        public tk2dSpriteAnimator aniSuccess;

        /// <summary>
        /// A single listener that each run of PlayAnimation and AnimateGrow replaces by assignment.
        /// </summary>
        public System.EventHandler onCompleteAnimation;

        /// <summary>
        /// Hides all four stage animators and leaves their callbacks in place; CleanEffect calls
        /// this to reset.
        /// </summary>
        public void Init()
        {
            aniFill.gameObject.SetActive(false);
            aniLoop.gameObject.SetActive(false);
            aniFail.gameObject.SetActive(false);
            aniSuccess.gameObject.SetActive(false);
        }

        public void StartAnimation(string tmp)
        {
            switch (tmp)
            {
                case "fill":
                    // The callback is reassigned on every start, so it always reports to the
                    // current onCompleteAnimation.
                    aniFill.AnimationCompleted = (arg1, arg2) =>
                    {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniFill.gameObject.SetActive(true);
                    aniFill.Play();
                    break;

                case "loop":
                    aniFill.gameObject.SetActive(false);
                    aniLoop.AnimationCompleted = (arg1, arg2) =>
                    {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniLoop.gameObject.SetActive(true);
                    aniLoop.Play();
                    break;

                case "success":
                    // The loop stage is stopped explicitly here, because it otherwise keeps
                    // playing until success replaces it.
                    aniLoop.Stop();
                    aniLoop.gameObject.SetActive(false);
                    aniSuccess.AnimationCompleted = (arg1, arg2) =>
                    {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniSuccess.gameObject.SetActive(true);
                    aniSuccess.Play();
                    break;

                case "fail":
                    // Hides the success sprite so that fail follows it on screen.
                    aniSuccess.gameObject.SetActive(false);
                    aniFail.AnimationCompleted = (arg1, arg2) =>
                    {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniFail.gameObject.SetActive(true);
                    aniFail.Play();
                    break;
            }
        }
    }

    /// <summary>
    /// toilet1 plays when the slots start filling, toilet2 when they drain, expUp loops during the
    /// level count, levelUp plays for each whole level crossed, and complete plays at the end.
    /// </summary>
    [System.Serializable]
    public class SoundInformation
    {
        public AudioClip toilet1;
        public AudioClip toilet2;

        public AudioClip expUp;
        public AudioClip levelUp;

        public AudioClip complete;
    }

    public SoundInformation soundInfo;

    public GameObject TargetCardPrefab;
    public GameObject SourceCardPrefab;

    public CardSlot TargetCardSlot;
    public CardSlot[] SourceCardSlot;

    public EffectInformation effectInformation;

    public UILabel CostLabel;
    public UILabel ExpLabel;
    public UISprite ExpSprite;

    public Color ExpFromColor;
    public Color ExpToColor;

    public MonsterItem MonsterStat;
    public GameObject LevelUpProgressLabels;
    public UISlider LevelProgressSlider;
    public UISlider LevelUpSlider;
    /// <summary>
    /// AnimateGrow evaluates this on the fraction of levels still left and never lets the result go
    /// below 0.5, so the count eases without stalling.
    /// </summary>
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0.0f, 0.5f), new Keyframe(1F, 1, 1, 0));
    public UIImageButton GrowButton;
    public UIImageButton MultiSelectButton;

    public GameObject LevelUp;
    public GameObject HpUp;
    public GameObject ApUp;
    public GameObject CriticalRateUp;
    public GameObject CriticalFactorUp;
    public GameObject DiligencyUp;

    public UILabel HpUpLabel;
    public UILabel ApUpLabel;
    public UILabel CriticalRateUpLabel;
    public UILabel CriticalFactorUpLabel;
    public UILabel DiligencyUpLabel;

    public GameObject EventObject;
    /// <summary>
    /// The slot that a single pick from the inventory is written to. ShowTargetInventory and
    /// ShowSourceInventory set it, and Restore clears it.
    /// </summary>
    private CardSlot selectedSlot;

    /// <summary>
    /// Loaded by InitPanel; Cost stays 0 until it arrives.
    /// </summary>
    private InventoryFee inventoryFee;

    /// <summary>
    /// animating blocks the back button and the target picker during the level count. animatingUp
    /// records that the stat banners are visible, so StopUpAnimation knows to hide them.
    /// </summary>
    private bool animating = false, animatingUp = false;
    /// <summary>
    /// The shown bar value; Update moves it toward xpBar by xpBarSpeed per second.
    /// </summary>
    private float prevXpBar = 0.5f;
    private float xpBar = 0.5f;
    /// <summary>
    /// sacrificeXp is the target total and prevSacrificeXp the number on the label, which Update
    /// steps toward the target.
    /// </summary>
    private int sacrificeXp;
    private int prevSacrificeXp;
    /// <summary>
    /// Signed and in points per second. StartSacrificeXpAnimation sets it to the gap, so the count
    /// takes about one second.
    /// </summary>
    private float xpAnimationSpeed;
    private float xpBarSpeed;
    /// <summary>
    /// Set by OnClickBG and reset by CleanEffect.
    /// </summary>
    private bool skipped;

    public VipBenefitCounter vipBenefitCounter;

    private void Awake()
    {
        // The grow button stays off until Refresh finds a positive cost.
        GrowButton.isEnabled = false;
        EventObject.SetActive(false);
    }

    public Monster TargetMonster
    {
        get
        {
            return TargetCardSlot.Monster;
        }
    }

    /// <summary>
    /// Builds a new list on every call from the occupied source slots, in slot order. The list is
    /// empty when no source is set.
    /// </summary>
    public List<Monster> SourceMonsters
    {
        get
        {
            List<Monster> monsters = new List<Monster>();
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    monsters.Add(slot.Monster);
                }
            }
            return monsters;
        }
    }

    private void Init()
    {
		// The target card is built without a frame. Only the source slots get Init, because only
		// their fill and drain animators are used.
		TargetCardSlot.CreateCard(this, TargetCardPrefab, false);
		foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Init();
            slot.CreateCard(this, SourceCardPrefab, true);
        }
    }

    private int Cost
    {
        get
        {
            Monster target = TargetMonster;
            // Returns zero when there is no target, the target cannot grow, or the fee has not
            // loaded. Refresh uses zero to keep the grow button off.
            return (target == null || !target.growable || inventoryFee == null) ? 0 : inventoryFee.CalcGrowCost(target, SourceMonsters);
        }
    }

    private void Start()
    {
        // The stat gain labels start hidden; AnimateGrow shows them after a level up.
        HpUpLabel.gameObject.SetActive(false);
        ApUpLabel.gameObject.SetActive(false);
        CriticalRateUpLabel.gameObject.SetActive(false);
        CriticalFactorUpLabel.gameObject.SetActive(false);
        DiligencyUpLabel.gameObject.SetActive(false);

        EventObject.SetActive(false);
    }

    private IEnumerator InitPanel()
    {
        // Waits on the loading popup until the fee arrives, so the first Refresh already has a
        // cost. The target picker opens only when Show received no monster.
        yield return SceneManager.Popup("LoadingPopup").ShowProgress<InventoryFee>(ApiRequestFactory.GetInventoryFee(), SetInventoryFee);
        Refresh();
        if (TargetCardSlot.Monster == null)
            ShowTargetInventory();
    }

    private void SetInventoryFee(InventoryFee inventoryFee)
    {
        this.inventoryFee = inventoryFee;
    }

    /// <summary>
    /// Recomputes everything that depends on the slots. Callers run it after any change to the
    /// target or sources.
    /// </summary>
    private void Refresh()
    {
        // The stat view is reassigned only when the target has changed.
        if (TargetCardSlot.Monster != MonsterStat.Monster)
        {
            MonsterStat.Monster = TargetCardSlot.Monster;
            MonsterStat.gameObject.SetActive(MonsterStat.Monster != null);
        }

        int tmpSacrificeXp = 0;

        foreach (CardSlot slot in SourceCardSlot)
        {
            // Empty slots add 0, so with no sources the total is 0.
            tmpSacrificeXp += slot.Monster == null ? 0 : slot.Monster.sacrificeXp;
        }

        // Keeps the unboosted total, so the counter below gets only the bonus part.
        int noEventXp = tmpSacrificeXp;
        // 일일 이벤트 체크 (경험치 획득량 * 1.5)
        if (Constant.dailyEvent != null && Constant.dailyEvent.isInTime && Constant.dailyEvent.eventType == DailyEvent.EventType.MONSTER_GROW_XP_BONUS)
        {
            // For example, 101 becomes 151.5, which is rounded up to 152.
            tmpSacrificeXp = Mathf.CeilToInt(tmpSacrificeXp * 1.5f);
        }

        if (Constant.clientVIPInformation != null)
        {
            vipBenefitCounter.gameObject.SetActive(true);
            
            if (Constant.clientVIPInformation.vipDaily != null && Constant.clientVIPInformation.vipDaily.growBonus > 0)
            {
                // The doubling applies after the event bonus: 101 becomes 152 and then 304, and
                // the counter receives 304 - 101 = 203.
                tmpSacrificeXp *= 2;
            }

			vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS, Constant.clientVIPInformation, tmpSacrificeXp - noEventXp);
        }
        else
        {
            vipBenefitCounter.gameObject.SetActive(false);
        }

        // Only sets a new target; Update animates the label toward it.
        StartSacrificeXpAnimation(tmpSacrificeXp);

        Monster target = TargetMonster;

        // levelupProgressRate is a percentage, so 40 becomes 0.4.
        LevelProgressSlider.sliderValue = target == null ? 0 : (float)target.levelupProgressRate / 100;

		if (target == null || !target.growable)
		{
			LevelUpSlider.sliderValue = 0;
		}
		else
		{
			// The float cast keeps the division from truncating. For example, levelXp 300, remain
			// 200 and sacrifice 250 give 550/500 = 1.1, which is clamped to a full bar.
			LevelUpSlider.sliderValue = Mathf.Min((target.levelXp + tmpSacrificeXp)/(float)(target.levelXp + target.levelupRemainXp), 1);
		}

		LevelUpProgressLabels.SetActive(target != null && target.growable);

        CostLabel.text = Cost.ToString("N0");
        GrowButton.isEnabled = Cost > 0;
    }

    private void OnLongPressCardSlot(CardSlot slot)
    {
        // Long presses on an empty slot are ignored.
        if (slot.Monster != null)
            SceneManager.ShowPanel("MonsterInfoPanel", new object[] { slot.Monster, new MonsterInfoPanel.Options() });
    }

    private void OnClickCardSlot(CardSlot slot)
    {
        // A tap on the target card reopens the target picker; a tap on a source card removes that
        // monster.
        if (slot == TargetCardSlot)
        {
            ShowTargetInventory();
        }
        else
        {
            slot.Monster = null;
            Refresh();
        }
    }

    private void OnSingleSelect(Monster monster)
    {
        // Does nothing when no picker set selectedSlot first.
        if (selectedSlot != null)
        {
            selectedSlot.Monster = monster;
            Refresh();
        }
    }

    private void OnMultiSelect(List<Monster> monsters)
    {
        int num = 0;
        foreach (CardSlot slot in SourceCardSlot)
        {
            // Fills the slots in list order. With 3 monsters and 5 slots, slots 0 to 2 are filled
            // and slots 3 and 4 are cleared; any monsters beyond the slot count are ignored.
            slot.Monster = monsters.Count > num ? monsters[num++] : null;
        }
        Refresh();
    }

    /// <summary>
    /// Closing the max-growth popup drops the target and sends the player back to choose a new one.
    /// </summary>
    private void OnCloseMonsterPopup()
    {
        TargetCardSlot.Monster = null;
        ShowTargetInventory();
    }

    private void ShowNoMoreGrowth(Zenrilin.Model.Monster monster)
    {
        SceneManager.RemoveHistory();
        // Opened as a popup whose close action restarts target selection.
        SceneManager.ShowPanel("MonsterInfoPanel", new object[] { monster, new MonsterInfoPanel.Options
        {
            PopupMode = true,
            parameter = "grow",
            CloseAction = () => OnCloseMonsterPopup()
        } });
    }

    public override void OnBackButtonPressed()
    {
        // The back button is ignored while AnimateGrow is counting levels.
        if (animating)
            return;

        base.OnBackButtonPressed();
    }

    /// <summary>
    /// Hides the banners only when AnimateGrow marked them as shown, so repeated calls are
    /// harmless.
    /// </summary>
    private void StopUpAnimation()
    {
        if (animatingUp)
        {
            animatingUp = false;
            LevelUp.SetActive(false);
            HpUp.SetActive(false);
            ApUp.SetActive(false);
            CriticalRateUp.SetActive(false);
            CriticalFactorUp.SetActive(false);
            DiligencyUp.SetActive(false);
            EventObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the server result of the grow request. It re-enables the clicks that PlayAnimation
    /// disabled and removes consumed sources. When the target appears among the modified monsters,
    /// it starts AnimateGrow with the old and the new copy; otherwise it only resumes achievement
    /// popups.
    /// </summary>
    public override void OnSyncInventoryData(ResultModifyContainer data)
    {
        SceneManager.EnableClick(true, 0);

        if (data.deleteMonsterNums != null)
        {
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null && data.deleteMonsterNums.Contains(slot.Monster.playerMonsterNum))
                {
                    slot.Monster = null;
                }
            }
            Refresh();
        }

        if (data.modifyMonsters != null && TargetMonster != null)
        {
            // Clears the target number that PlayAnimation saved, so a later Show does not reload
            // the inventory for it.
            MonsterSaver.Clear();
            Monster target = data.modifyMonsters.Find(m => m.playerMonsterNum == TargetMonster.playerMonsterNum);
            if (target != null)
            {
                // Started by name, passing { old target, new target } as the single argument.
                StartCoroutine("AnimateGrow", new Monster[] { TargetMonster, target });
            }
            else
            {
                SceneManager.AchievementPopup.Unpause();
            }
        }
    }

    private void GrowMonster()
    {
        // Needs a target and at least one source; otherwise it returns without changing any
        // buttons.
        if (TargetMonster == null || SourceMonsters.Count <= 0)
            return;

        // Both buttons stay off until AnimateGrow or Refresh turns them back on, which prevents a
        // second request during the effect.
        GrowButton.isEnabled = false;
        MultiSelectButton.isEnabled = false;
        
        StartCoroutine(this.PlayAnimation());
    }

    private void OnClickAutoFill()
    {
        autoFillSourceSlots();
    }

    /// <summary>
    /// Checks for a player, then for enough essence; without enough it opens the charge popup
    /// instead. Both confirmation paths end in GrowMonster.
    /// </summary>
    private void OnClickGrow()
    {
        Player player = SessionUtil.FindPlayer();

        if (player == null)
            return;

        if (!player.HasMoney(MoneyType.ESSENCE, Cost))
        {
            SceneManager.PopupChargeMoney(MoneyType.ESSENCE, null, null);
            return;
        }

        // Compares enum ordinals. Any source that is RareSilver rarity or above, Silver grade or
        // above, or level 30 or higher gets the stronger warning.
        if (SourceMonsters.Find(m => (int)m.rarity >= (int)Monster.RarityType.RareSilver || (int)m.monsterGrade >= (int)Monster.EnhanceGradeType.Silver || m.level >= 30) != null)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW", () => GrowMonster());
            return;
        }

        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW_NORMAL", () => GrowMonster());
    }

    /// <summary>
    /// Returns null when the inventory is not loaded. excludeTarget removes the target from the
    /// list; otherwise the list focuses on it. disableSource greys the current sources and tags
    /// each one with its slot number, and selectSource preselects them instead.
    /// </summary>
    private MonsterInventoryParams CreateMonsterInventoryParams(bool excludeTarget, bool disableSource, bool selectSource)
    {
        if (SceneManager == null || SceneManager.Inventory == null || SceneManager.Inventory.monsters == null)
            return null;

        Monster focus = null;
        List<Monster> excluded = null;
        List<Monster> disabled = null;
        List<Monster> selected = null;
        Dictionary<long, string> tags = null;

        if (TargetMonster != null)
        {
            if (excludeTarget)
            {
                excluded = new List<Monster>();
                excluded.Add(TargetMonster);
            }
            else
            {
                focus = TargetMonster;
            }
        }

        if (disableSource)
        {
            string fmt = Localization.instance.Get("BAND_SELECTED_FMT");

            disabled = SourceMonsters;
            tags = new Dictionary<long, string>();

            for (int i = 0; i < SourceCardSlot.Length; i++)
            {
                Monster m = SourceCardSlot[i].Monster;
                if (m != null)
                {
                    // Slot index i + 1, so the first slot is shown as 1.
                    tags.Add(m.playerMonsterNum, string.Format(fmt, i + 1));
                }
            }

            // In target mode, monsters that cannot grow are also tagged with the max-growth label,
            // unless they already carry a slot tag.
            if (!excludeTarget)
            {
                string maxGrow = Localization.Localize("GROW_MAX_BAND");
                foreach (Monster m in SceneManager.Inventory.monsters)
                {
                     if (!m.growable && !tags.ContainsKey(m.playerMonsterNum))
                     {
                         tags.Add(m.playerMonsterNum, maxGrow);
                     }
                }
            }
        }
        else if (selectSource)
        {
            selected = SourceMonsters;
        }

        return new MonsterInventoryParams
        {
            focus = focus,
            disabled = disabled,
            excluded = excluded,
            selected = selected,
            tags = tags,            
        };
    }

    private void ShowTargetInventory()
    {
        // Ignored during the level count, so the target cannot change mid-animation.
        if (animating)
            return;

        selectedSlot = TargetCardSlot;
        SceneManager.ShowPanel("MonsterInventoryPanel", new object[] { MonsterInventoryMode.GROW_TARGET_SELECT, CreateMonsterInventoryParams(false, true, false) });
    }

    private void ShowSourceInventory(CardSlot slot)
    {
        selectedSlot = slot;        
        // Single source pick: the target is hidden and the current sources are disabled, so no
        // monster can be chosen twice.
        SceneManager.ShowPanel("MonsterInventoryPanel", new object[] { MonsterInventoryMode.GROW_SOURCE_SINGLE_SELECT, CreateMonsterInventoryParams(true, true, false) });
    }

    private void OnClickMultiSelect()
    {
        // selectedSlot is not set here. The chosen list comes back to Restore and goes through
        // OnMultiSelect.
        SceneManager.ShowPanel("MonsterInventoryPanel", new object[] { MonsterInventoryMode.GROW_SOURCE_MULTI_SELECT, CreateMonsterInventoryParams(true, false, true) });
    }

    private void OnClickSourceSlot1()
    {
        // Each of these handlers assumes SourceCardSlot has an entry at its fixed index.
        ShowSourceInventory(SourceCardSlot[0]);
    }

    private void OnClickSourceSlot2()
    {
        ShowSourceInventory(SourceCardSlot[1]);
    }

    private void OnClickSourceSlot3()
    {
        ShowSourceInventory(SourceCardSlot[2]);
    }

    private void OnClickSourceSlot4()
    {
        ShowSourceInventory(SourceCardSlot[3]);
    }

    private void OnClickSourceSlot5()
    {
        ShowSourceInventory(SourceCardSlot[4]);
    }

    private void OnClickTargetSlot()
    {
        ShowTargetInventory();
    }

    public override void Show(params object[] param)
    {
        // Init must run before the Monster setter below, because that setter uses the slot's card.
        Init();
        base.Show();
        
        // Takes the first parameter as the target when it is a Monster; otherwise the target is
        // null.
        TargetCardSlot.Monster = param.Length == 0 ? null : param[0] as Monster;

        long saved = MonsterSaver.Get();

        // A positive value means PlayAnimation saved a target number that no sync has cleared. The
        // inventory is reloaded and the mark dropped.
        if (saved > 0)
        {
            SceneManager.LoadInventoryObject();
            MonsterSaver.Clear();
        }

        if (SceneManager.Inventory != null)
        {
            // With no combat monster the panel shows a notice, goes back, and skips the rest of
            // setup.
            if (SceneManager.Inventory.monsters.FindAll(m => m.isCombatMonster).Count <= 0)
            {
                this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", () => { this.SceneManager.GoBack(); });
                return;
            }
        }

        if (SceneManager.HeaderPanel != null)
        {
            SceneManager.HeaderPanel.BackAction = () =>
            {
                if (this.SceneManager.GetCurrentPanel() == null)
                {
                    bool grow = true;

                    foreach (CardSlot slot in SourceCardSlot)
                    {
                        if (slot.Monster != null)
                        {
                            grow = false;
                            break;
                        }
                    }

                    // grow means there is nothing to lose. For example, with a target and slot 2
                    // filled, grow is false and the exit needs confirmation; with no target it is
                    // true whatever the sources.
                    grow = grow || TargetCardSlot.Monster == null;

                    if (!grow)
                    {
                        this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW_EXIT", () => this.SceneManager.GoBack());
                    }
                    else
                    {
                        this.SceneManager.GoBack();
                    }
                }
                else
                {
                    this.SceneManager.GoBack();
                }
            };
        }

        StartCoroutine(InitPanel());
    }

    public override void Hide(bool onGoBack)
    {
        // Hides any stat banners so they are not visible when the panel is shown again.
        StopUpAnimation();
        base.Hide(onGoBack);
    }

    /// <summary>
    /// Runs on return from the picker. A Monster means a single pick and a list means a multi pick;
    /// a null parameter keeps the current selection.
    /// </summary>
    public override void Restore(object param)
    {
        this.HpUpLabel.gameObject.SetActive(false);
        this.ApUpLabel.gameObject.SetActive(false);
        this.CriticalRateUpLabel.gameObject.SetActive(false);
        this.CriticalFactorUpLabel.gameObject.SetActive(false);
        this.DiligencyUpLabel.gameObject.SetActive(false);
        EventObject.SetActive(false);

        if (param != null)
        {
            StopUpAnimation();
            if (param is Monster)
            {
                OnSingleSelect(param as Monster);
            }
            else if (param is List<Monster>)
            {
                // from multi-select
                OnMultiSelect(param as List<Monster>);
            }
        }

        selectedSlot = null;

        // Leaves the panel if the player came back without ever choosing a target.
        if (TargetMonster == null)
        {
            SceneManager.GoBack();
        }
        else
        {
            base.Restore(null);
        }
    }

    /// <summary>
    /// Eases two values every frame. The label moves toward sacrificeXp and the effect bar toward
    /// xpBar, and each snaps to its target once within two frame steps.
    /// </summary>
    private void Update()
    {
        if (prevSacrificeXp != sacrificeXp)
        {
            float step  = xpAnimationSpeed * Time.deltaTime;

            // The step is at least 1 point, so slow speeds still progress. At 30 points per second
            // and 60 fps the step is 0.5, which moves 1 point per frame.
            prevSacrificeXp += (sacrificeXp > prevSacrificeXp ? 1 : -1) * Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(step)));

            // For example, a target of 300 at speed 300 and dt 0.016 gives a step of 4.8. The
            // label moves 4 per frame and snaps once within 9.6.
            if ( Mathf.Abs(prevSacrificeXp - sacrificeXp) <= Mathf.Abs(step * 2.0f) )
            {
                prevSacrificeXp = sacrificeXp;
            }
            this.ExpLabel.text = prevSacrificeXp == 0 ? "0" :  string.Format("+{0:N0}", prevSacrificeXp);
        }

        if (prevXpBar != xpBar)
        {
            float step = xpBarSpeed * Time.deltaTime * (prevXpBar > xpBar ? -1 : 1);
            prevXpBar += step;
            // At speed 0.4, going from 0.5 to 1 takes about 1.25 seconds.
            if (Mathf.Abs(xpBar - prevXpBar) <= (Time.deltaTime * xpBarSpeed) * 2.0f)
            {
                prevXpBar = xpBar;
            }

            this.effectInformation.slider.sliderValue = prevXpBar;
        }
    }

    private void StartSacrificeXpAnimation(int xp)
    {
        // An unchanged target keeps the current speed, so an ongoing count is not disturbed.
        if (this.sacrificeXp == xp)
            return;

        this.sacrificeXp = xp;
        // For example, shown 100 and new target 400 give 300 points per second, which covers the
        // gap in about one second.
        this.xpAnimationSpeed = (this.sacrificeXp - this.prevSacrificeXp);
    }

    /// <summary>
    /// Restores the idle state after AnimateGrow. The bar returns to half at speed 2, which takes
    /// about a quarter second from either end.
    /// </summary>
    private void CleanEffect()
    {
        this.skipped = false;
        this.effectInformation.Init();
        foreach (var slot in this.SourceCardSlot)
        {
            slot.Init();
        }

        this.xpBarSpeed = 2.0f;
        this.xpBar = 0.5f;         

        this.effectInformation.bgBox.enabled = false;            
    }

    private IEnumerator PlayAnimation()
    {
        // Input and achievement popups stay blocked until OnSyncInventoryData and AnimateGrow
        // release them.
        SceneManager.EnableClick(false, 0);
		SceneManager.AchievementPopup.Pause();
		this.effectInformation.bgBox.enabled = true;

        this.xpBarSpeed = 0.4f;
        this.xpBar = 1.0f;

        // Counts the callbacks still pending. Each handler decrements it, and the wait loops end
        // at zero or on skip.
        int slotCount = 0;            

        {
            if (this.skipped == false)
            {                
                foreach (var slot in this.SourceCardSlot)
                {
                    if (slot.Monster != null)
                    {
                        slotCount++;
                        slot.onCompleteFill += (sender, e2) =>
                        {
                            slotCount--;
                        };
                        slot.StartFillAnimation();
                    }
                }

                NGUITools.PlaySound(this.soundInfo.toilet1);

                while (slotCount > 0 && this.skipped == false) { yield return null; }
            }

            if (this.skipped == false)
            {
                // Drain stage: the bar empties at one unit per second, and the label counts from
                // the sacrificed total down to 0 over about a second.
                this.xpBarSpeed = 1.0f;
                this.xpBar = 0.0f;
                this.xpAnimationSpeed = -(float)this.sacrificeXp;
                this.sacrificeXp = 0;
                
                slotCount = 0;
                foreach (var slot in this.SourceCardSlot)
                {
                    if (slot.Monster != null)
                    {
                        // Hides the card but keeps its monster, so SourceMonsters still lists it
                        // for the request at the end.
                        slot.HideMonster();

                        slotCount++;
                        slot.onCompleteDrain += (sender, e2) =>
                        {
                            slotCount--;
                        };
                        slot.StartDrainAnimation();
                    }
                }

                // One extra count for the central fill effect, so the wait also covers it.
                slotCount++;
                this.effectInformation.onCompleteAnimation = (sender, e2) => 
                {
                    slotCount--;
                };
                this.effectInformation.StartAnimation("fill");

                NGUITools.PlaySound(this.soundInfo.toilet2);

                while (slotCount > 0 && this.skipped == false) { yield return null; }
            }

            if (this.skipped == false)
            {
                // The loop stage keeps running until AnimateGrow starts success.
                this.effectInformation.StartAnimation("loop");
            }
        }

        if (Constant.dailyEvent != null && Constant.dailyEvent.isInTime && Constant.dailyEvent.eventType == DailyEvent.EventType.MONSTER_GROW_XP_BONUS)
        {
            EventObject.SetActive(true);
            // The event banner is hidden again by HideObjects after two seconds.
            Invoke("HideObjects", 2.0f);
        }

        if (TargetMonster != null && TargetMonster.playerMonsterNum > 0)
        {
            // Show reloads the inventory if this mark is still set; OnSyncInventoryData clears it.
            MonsterSaver.Save(TargetMonster.playerMonsterNum);
        }

        // The result comes back through OnSyncInventoryData.
        SceneManager.InventoryData.GrowMonster(TargetMonster, SourceMonsters, null);

        yield return null;
    }

    private void HideObjects()
    {
        EventObject.SetActive(false);
    }

    /// <summary>
    /// Expects { old, new } copies of the target. It refreshes VIP daily data when a grow bonus
    /// applies, then plays success. Fail starts with playing set to true again; the final wait
    /// before cleanup is for its completion.
    /// </summary>
    private IEnumerator AnimateGrow(Monster[] monsters)
    {
        if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipDaily != null && Constant.clientVIPInformation.vipDaily.growBonus > 0)
        {
            yield return StartCoroutine(ClientVIPInformation.UpdateDaily(true));
        }

        bool playing = true;

        if (this.skipped == false)
        {
            this.effectInformation.onCompleteAnimation = (sender, e) => playing = false;
            this.effectInformation.StartAnimation("success");
        }

        while (playing == true && this.skipped == false) { yield return null; }

        if (this.skipped == false)
        {
            playing = true;
            this.effectInformation.StartAnimation("fail");
        }

        Monster m0 = monsters[0]; // 기존 몬스터
        Monster m1 = monsters[1]; // 진화된 몬스터

        animating = true;
        animatingUp = m0.level < m1.level;
        MultiSelectButton.isEnabled = false;

        // Level plus fraction: level 5 at 40% is 5.4 and level 7 at 10% is 7.1, so initXp is 1.7.
        float xp0 = m0.levelupProgressRate / 100f + m0.level;
        float xp1 = m1.levelupProgressRate / 100f + m1.level;
        float initXp = xp1 - xp0;

        float levelXp = xp0;

        LevelUpSlider.sliderValue = 0;
        LevelUpProgressLabels.SetActive(false);

        AudioSource audioSource = this.GetComponent<AudioSource>();

        if (audioSource != null)
        {
            if (this.skipped == false)
            {
                // The loop sound plays only when the "sfx" setting reads true.
                bool sfx = Constant.Configuration("sfx", (bool?)null);

                if (sfx)
                {
                    audioSource.loop = true;
                    audioSource.clip = this.soundInfo.expUp;
                    audioSource.Play();
                }
            }
        }

        while (xp0 < xp1)
        {
            yield return null;

            // (xp1 - xp0) / initXp is the fraction still left, from 1 down to 0. It feeds
            // animationCurve, and the result is floored at 0.5.
            float factor = Mathf.Max(0.5f, animationCurve.Evaluate((xp1 - xp0) / initXp));

            // The base speed is three levels per second, scaled by the curve factor.
            xp0 += (Time.deltaTime * 3.0f) * factor;

            LevelProgressSlider.sliderValue = xp0 - Mathf.Floor(xp0);
            MonsterStat.UI.Level.text = Mathf.Floor(xp0).ToString("N0");
            // Plays the level sound each time the count has moved more than one level past the
            // last sound point.
            if (xp0 - levelXp > 1)
            {
                levelXp = xp0;
                NGUITools.PlaySound(this.soundInfo.levelUp, 0.6f);
            }

            if (this.skipped == true)
            {
                // A skip jumps straight to the final value, which ends the loop on this pass.
                xp0 = xp1;
            }
        }

        MonsterStat.UI.Level.text = xp1.ToString("N0");

        if (audioSource != null)
        {
            audioSource.Stop();
        }

        // Setting the new copy lets Refresh update the stats, bars and cost. Consumed sources were
        // already cleared by the sync.
        TargetCardSlot.Monster = m1;

        Refresh();
            
        foreach (CardSlot slot in SourceCardSlot)
            slot.Enabled = true;

        animating = false;

        NGUITools.PlaySound(this.soundInfo.complete);

        if (animatingUp && this.skipped == false)
        {
            // Banners show only the stats that rose. The numeric labels appear only when the level
            // itself increased.
            LevelUp.SetActive(m0.level < m1.level);
            HpUp.SetActive(m0.monsterStat.hp < m1.monsterStat.hp);
            ApUp.SetActive(m0.monsterStat.attackPower < m1.monsterStat.attackPower);
            CriticalRateUp.SetActive(m0.monsterStat.criticalAttackRate < m1.monsterStat.criticalAttackRate); 
            CriticalFactorUp.SetActive(m0.monsterStat.criticalAttackFactor < m1.monsterStat.criticalAttackFactor);
            DiligencyUp.SetActive(m0.monsterStat.diligency < m1.monsterStat.diligency);

            if (m0.level < m1.level)
            {
                HpUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.hp - m0.monsterStat.hp);
                ApUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.attackPower - m0.monsterStat.attackPower);
                CriticalRateUpLabel.text = string.Format("+{0:N2}", m1.monsterStat.criticalAttackRate - m0.monsterStat.criticalAttackRate);
                CriticalFactorUpLabel.text = string.Format("+{0:N2}", m1.monsterStat.criticalAttackFactor - m0.monsterStat.criticalAttackFactor);
                DiligencyUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.diligency - m0.monsterStat.diligency);
                this.HpUpLabel.gameObject.SetActive( (m0.monsterStat.hp < m1.monsterStat.hp) );
                this.ApUpLabel.gameObject.SetActive( (m0.monsterStat.attackPower < m1.monsterStat.attackPower) );
                this.CriticalRateUpLabel.gameObject.SetActive( (m0.monsterStat.criticalAttackRate < m1.monsterStat.criticalAttackRate) ); 
                this.CriticalFactorUpLabel.gameObject.SetActive( (m0.monsterStat.criticalAttackFactor < m1.monsterStat.criticalAttackFactor) );
                this.DiligencyUpLabel.gameObject.SetActive( (m0.monsterStat.diligency < m1.monsterStat.diligency) );
            }

            var time = 1.5f;

            // Shows the banners for up to 1.5 seconds. The wait ends early on skip or when
            // StopUpAnimation clears animatingUp.
            while (animatingUp && time > 0 && this.skipped == false)
            {
                yield return null;
                time -= Time.deltaTime;
            }

            StopUpAnimation();
        }

        while (playing == true && this.skipped == false) { yield return null; }

        MultiSelectButton.isEnabled = true;

        this.CleanEffect();

        SceneManager.AchievementPopup.Unpause();
	
	    // A monster that can no longer grow opens the max-growth popup, which leads back to target
	    // selection.
	    if (m1.growable == false)
            ShowNoMoreGrowth(m1);
    }

    private void OnClickBG()
    {
        // Every wait loop in PlayAnimation and AnimateGrow checks this flag and stops waiting once
        // it is set.
        this.skipped = true;
    }

    /**
     * source slots를 자동으로 채운다.
     * sort: rarity > grade > level (낮은 순)
     * 전투 몬스터, 야드 몬스터 제거
     * target monster 제거
     * lockSell == 1 (잠김) 제거
     * deckCost 90 미만
     */
    private void autoFillSourceSlots()
    {
        // Sorts the inventory list in place, lowest value first, so the weakest candidates come
        // first. Slots that already hold a monster are kept.
        quickSort(SceneManager.Inventory.monsters);

        int i = 0;
        foreach (CardSlot slot in SourceCardSlot)
        {
            if (slot.Monster != null)
            {
                continue;
            }
            else if (SceneManager.Inventory.monsters.Count <= i)
            {
                slot.Monster = null;
                continue;
            }
            else
            {
                // Each call sees the slots filled so far, so the same monster is not chosen twice.
                slot.Monster = getNextNotOverlappingMonster();
                continue;
            }
        }

        Refresh();
    }

    /// <summary>
    /// Returns the first monster in list order that passes every filter, or null when none does or
    /// when a null entry is reached. TargetMonster must be set, since its number is read for every
    /// candidate.
    /// </summary>
    private Monster getNextNotOverlappingMonster()
    {
        Monster outputMonster = null;

        for (int i = 0; i < SceneManager.Inventory.monsters.Count; i++)
        {
            bool isOverlap = false;
            outputMonster = SceneManager.Inventory.monsters[i];

            if (outputMonster == null)
            {
                return null;
            }

            if (outputMonster.lockSell == 1)
            {
                continue;
            }

            if (TargetMonster.playerMonsterNum == outputMonster.playerMonsterNum)
            {
                continue;
            }

            if (outputMonster.deckCost >= 90)
            {
                continue;
            }

            for (int j = 0; j < SourceCardSlot.Length; j++)
            {
                if (SourceCardSlot[j].Monster != null && outputMonster.playerMonsterNum == SourceCardSlot[j].Monster.playerMonsterNum)
                {
                    isOverlap = true;
                }
            }

            if (!isOverlap && outputMonster.isCombatMonster == false && outputMonster.isYardMonster == false)
            {
                return outputMonster;
            }
        }

        return null;
    }

    private int getValueForSorting(Monster monster)
    {
        // Rarity outweighs grade, which outweighs level. For example, rarity 2, grade 1 and level
        // 15 give 201015; the order holds while grade stays below 100 and level below 1000.
        return 100000 * (int)monster.rarity + 1000 * (int)monster.monsterGrade + monster.level;
    }

    private void quickSort(List<Monster> monsters)
    {
        doQuickSort(monsters, 0, monsters.Count - 1);
    }

    /// <summary>
    /// Sorts in place, ascending by getValueForSorting. The first element is the pivot, which
    /// leaves a hole at left. The right scan moves a smaller value into that hole, and the left
    /// scan moves a larger value into the hole at right. The pivot then drops into the last hole.
    /// </summary>
    private void doQuickSort(List<Monster> monsters, int left, int right)
    {
        int pl = left; // partition left 
        int pr = right; // partition right 
        Monster pivot = null; // pivot used for partition

        pivot = monsters[left];

        while (left < right)
        {
            // Equal values stay where they are on either side. For example, for 5, 3, 8 with pivot
            // 5, right stops at 3 and moves it to index 0, and the left scan meets right at index
            // 1.
            while ((getValueForSorting(monsters[right]) >= getValueForSorting(pivot)) == true && left < right)
            {
                right--;
            }

            if (left != right)
            {
                monsters[left] = monsters[right];
            }

            while ((getValueForSorting(monsters[left]) <= getValueForSorting(pivot)) == true && left < right)
            {
                left++;
            }

            if (left != right)
            {
                monsters[right] = monsters[left];
                right--;
            }
        }

        // The pivot is now in its final place: everything before it is not greater and everything
        // after it is not smaller. In the example the result is 3, 5, 8.
        monsters[left] = pivot;
        int p = left;
        left = pl;
        right = pr;

        // Recurses only into sides that still have two or more elements, which ends the recursion.
        if (left < p)
        {
            doQuickSort(monsters, left, p - 1);
        }
        if (right > p)
        {
            doQuickSort(monsters, p + 1, right);
        }
    }
}
