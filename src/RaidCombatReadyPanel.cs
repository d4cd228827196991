/*
 * Runs the raid pre-battle screen: it lets the player page through combat decks, shows each deck's
 * monsters, cost and combined stats with friend bonuses, and starts the raid stage. Show creates a
 * fresh StageStartParam, works out the NEP entry cost, and starts Initialize, which loads the
 * inventory if needed, calls Init to build the cards and pick the last used deck, then wires the
 * slots' press handlers. Setting DeckType refills DeckListPanel from the inventory and recomputes
 * stats through UpdateDeckStats. Deck paging is deferred: PrevDeck and NextDeck store a step that
 * the next Update frame applies. OnClickGo checks money and VIP free entry, and MoveIngame fills
 * the param, takes NEP where due and loads the stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class RaidCombatReadyPanel : PanelBase
{
    #region Factory Method

    #endregion


    #region classes

    /// <summary>
    /// Inspector-set widgets for one deck page; Monsters is the fixed set of slots, each matched to
    /// a deck member by its slotNumber.
    /// </summary>
    [System.Serializable]
    public class DeckListPanel
    {
        public Zenrilin.Model.RaidInfo info;
        public UILabel DeckNum;
        public UILabel ExpandDeckNum;
        public StringFormat DeckCount;
        public UILabel Cost;
        public GameObject MonsterList;

        public MonsterItem[] Monsters;

        public GameObject CardPrefab;

        public UIImageButton PrevButton;
        public UIImageButton NextButton;

        public UIImageButton ExpandDeck;

        public void SetDeck(DeckType type, List<Monster> monsters)
        {
            foreach (var mi in Monsters)
            {
                // Find returns the first monster whose slot for this deck type equals the slot's
                // number; a null list leaves every slot empty.
                var m = monsters?.Find(p => p.GetSlotNumber(type) == mi.slotNumber);

                if (m != null)
                    m.newCollected = false;


                // Current and original monster start out equal for every slot after a load.
                mi.OriginalMonster = m;
                mi.Monster = m;

                // Relies on CreateCard having run, since it uses the slot's card; empty slots hide
                // their card.
                mi.UI.Card.gameObject.SetActive(m != null);
            }
        }

        /// <summary>
        /// Collects filled slots in the order of the Monsters array; empty slots are skipped, so
        /// the list can be shorter than the slot count.
        /// </summary>
        public List<Monster> GetDeck()
        {
            var list = new List<Monster>();
            foreach (var m in Monsters)
            {
                if (m.Monster != null)
                    list.Add(m.Monster);
            }
            return list;
        }

        /// <summary>
        /// Same walk as GetDeck, but keeps each monster keyed by its slot number in a
        /// CombatDeckSettingPanel cache entry.
        /// </summary>
        public CombatDeckSettingPanel.CacheOriginalCombatDeck GetDeckEntry()
        {
            var entry = new CombatDeckSettingPanel.CacheOriginalCombatDeck();

            foreach (var m in Monsters)
            {
                if (m.Monster != null)
                    entry.AddMonster(m.slotNumber, m.Monster);
            }
            return entry;
        }

        /// <summary>
        /// The enum's integer value doubles as the displayed deck number. Decks above
        /// player.usableCombatDeckCount are shown as locked: the plain number and the monster list
        /// are hidden and ExpandDeckNum is shown instead. With 3 usable decks, deck 3 keeps its
        /// list, disables Next and shows ExpandDeck; deck 4 hides its list and, being under 5,
        /// still shows ExpandDeck.
        /// </summary>
        public void SetDeckType(Inventory inventory, DeckType deckType)
        {
            var deckNumber = (int)deckType;

            SetDeck(deckType, inventory.GetDeck(deckType));

            var player = SessionUtil.FindPlayer();
            DeckNum.text = deckNumber.ToString();

            DeckCount.Format(player.usableCombatDeckCount);
            if (ExpandDeckNum != null)
            {
                DeckNum.gameObject.SetActive(deckNumber <= player.usableCombatDeckCount);
                ExpandDeckNum.text = deckNumber.ToString();
                ExpandDeckNum.gameObject.SetActive(deckNumber > player.usableCombatDeckCount);
            }

            // Prev is off only on the first deck; Next is off once the last usable deck is
            // reached.
            PrevButton.isEnabled = (deckType != DeckType.COMBAT1);
            NextButton.isEnabled = (deckNumber < player.usableCombatDeckCount);
            if (ExpandDeck != null)
            {
                ExpandDeck.gameObject.SetActive(deckNumber >= player.usableCombatDeckCount && deckNumber < 5);
            }
            MonsterList.SetActive(deckNumber <= player.usableCombatDeckCount);
        }

        /// <summary>
        /// Sums deckCost over the given monsters and shows it against the player's max, with the
        /// max part after the NGUI [ffffff] color tag: cost 45 and max 60 give 45[ffffff]/60. A
        /// missing player shows a max of 0; the list itself must not be null.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            var cost = 0;

            var player = SessionUtil.FindPlayer();

            monsters.ForEach(m => cost += m.deckCost);

            Cost.text = string.Format("{0}[ffffff]/{1}", cost, (player == null ? 0 : player.maxDeckCost));
        }

        /// <summary>
        /// Instantiates CardPrefab under each slot's Card child only where the slot has no card
        /// yet, so calling it again adds nothing; each new card gets the slot number and the slot's
        /// card actions.
        /// </summary>
        public void CreateCard(bool enableCardSkillIcon = true)
        {
            foreach (var m in Monsters)
            {
                if (m.UI.Card == null)
                {
                    m.UI.Card = NGUITools.AddChild(m.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    m.UI.Card.EnableSkillIcon = enableCardSkillIcon;
                    m.UI.Card.SlotNumber = m.slotNumber;
                    m.AttachCardAction();
                }
            }
        }

        /// <summary>
        /// Rewinds the cost label's TweenScale and plays it forward again; does nothing if the
        /// label or its tween is absent.
        /// </summary>
        public void HighlightCost()
        {
            if (Cost != null)
            {
                var ts = Cost.gameObject.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.Reset();
                    ts.Play(true);
                }
            }
        }
    }

    /// <summary>
    /// hp and ap persist from Update to SetBonusLabel, so Update must run first or the HP and
    /// attack labels show stale totals.
    /// </summary>
    [System.Serializable]
    public class DeckInfoPanel
    {
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;

        private int hp;
        private int ap;

        /// <summary>
        /// Starts from the player's base HP and attack (0 without a player) and adds each monster's
        /// stats; critical rate and factor are plain sums, and a summed rate of 0.125 shows as
        /// 12.50. The Hp and AttackPower labels are not written here.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            var player = SessionUtil.FindPlayer();
            hp = player != null ? player.baseHp : 0;
            ap = player != null ? player.baseAttackPower : 0;

            var rate = 0d;
            var factor = 0d;

            foreach (var m in monsters)
            {
                var ms = m.monsterStat;

                hp += ms.hp;
                ap += ms.attackPower;

                rate += ms.criticalAttackRate;
                factor += ms.criticalAttackFactor;
            }

            CriticalAttackRate.text = string.Format("{0:0.00}", rate * 100);
            CriticalAttackFactor.text = string.Format("{0:0.00}", factor);
        }

        public void SetBonusLabel(RaidInfo info)
        {
            // Negative bonuses count as 0, and the float cast keeps the percentage from
            // truncating: hp 1234 with addHp 15 gives 185.1, shown as a green (+185) after the
            // total.
            Hp.text = hp.ToString("N0") + "[8edb12](+" + ((float)( info.friendBonus.addHp>0?info.friendBonus.addHp:0) / 100 * hp).ToString("N0") + ")";
            AttackPower.text = ap.ToString("N0") + "[8edb12](+" + ((float)( info.friendBonus.addAttackPower>0?info.friendBonus.addAttackPower:0) / 100 * ap).ToString("N0") + ")";
        }
    }

    #endregion


    #region Variables
    public RaidReadyManager raidReadyManager;
    public DeckListPanel DeckList;
    public DeckInfoPanel DeckInfo;

    public UIImageButton PlayButton;

    /// <summary>
    /// Stays null until Initialize fills it; the DeckType setter only refreshes the view once it is
    /// set.
    /// </summary>
    Inventory inventory;

    DeckType deckType;

    /// <summary>
    /// Replaced with a new object on each Show and filled in by MoveIngame.
    /// </summary>
    StageStartParam param;

    public UILabel nepCostLabel;

    /// <summary>
    /// Set in Show; 0 when the LeftTimeCounter on nepPrice has no seconds left.
    /// </summary>
    public int nepCost;
    #endregion

    #region Properties

    public DeckType DeckType
    {
        get { return deckType; }
        set
        {
            // Values outside COMBAT1..COMBAT5 are ignored and the current deck is kept.
            if (value >= DeckType.COMBAT1 && value <= DeckType.COMBAT5)
            {
                deckType = value;

                // Before the inventory is loaded only the field changes; afterwards the deck list
                // and stats are refreshed as well.
                if (this.inventory != null)
                {
                    DeckList.SetDeckType(this.inventory, value);
                    UpdateDeckStats();
                }
            }
        }
    }

    public List<Monster> Deck
    {
        // Rebuilt from the slots on every read.
        get { return DeckList.GetDeck(); }
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Waits, one frame at a time, until both SceneManager and the raid info are available.
    /// </summary>
    private IEnumerator Start()
    {
        while (this.SceneManager == null)
        {
            yield return null;
        }

        while (raidReadyManager.raidInfo == null)
        {
            yield return null;
        }
    }

	/// <summary>
	/// CreateCard must come before setting DeckType, because filling the deck turns the slots'
	/// cards on and off. A lastUseCombatDeckNum below 1 falls back to the first deck.
	/// </summary>
	void Init()
	{
        DeckList.CreateCard();

        var player = SessionUtil.FindPlayer();
        if (player != null)
        {
            DeckType = player.lastUseCombatDeckNum < 1 ? DeckType.COMBAT1 : (DeckType)player.lastUseCombatDeckNum;
        }

        if (this.nepCostLabel != null)
        {
            // The price index is paidTryCount capped at the list's last entry: with 3 prices and
            // paidTryCount 5 the third price is shown.
            nepCostLabel.text = raidReadyManager.raidInfo.payNepList[raidReadyManager.raidInfo.paidTryCount < raidReadyManager.raidInfo.payNepList.Count ? raidReadyManager.raidInfo.paidTryCount : raidReadyManager.raidInfo.payNepList.Count - 1].ToString();
        }
    }

    void UpdateDeckStats()
    {        
        // Deck is read once and the same list goes to both panels; SetBonusLabel follows
        // DeckInfo.Update because it uses the totals that call stored.
        var monsters = Deck;
        DeckList.Update(monsters);
        DeckInfo.Update(monsters);
        DeckInfo.SetBonusLabel(raidReadyManager.raidInfo);
    }

    void ChangeDeck(int delta)
    {
        // Clamping keeps paging at the ends: Prev on the first deck or Next on the fifth leaves
        // the deck unchanged.
        DeckType = (DeckType)Mathf.Clamp((int)deckType + delta, (int)DeckType.COMBAT1, (int)DeckType.COMBAT5);
    }
    // 몬스터 카드 롱프레스
    void OnLongPressCard(MonsterCard card)
    {
        var m = card.Monster;

        if (m != null)
        {
            this.SceneManager.ShowPanel("MonsterInfoPanel", new object[] { m });
        }
    }

    /// <summary>
    /// Pending page step; several presses within one frame collapse into the last one.
    /// </summary>
    int combatDeckDelta = 0;
    
    void Update()
    {
        // Applied and cleared in the next frame, so the page change happens outside the button
        // handler.
        if (this.combatDeckDelta != 0)
        {
            this.ChangeDeck(combatDeckDelta);
            this.combatDeckDelta = 0;
        }
    }

    void PrevDeck()
    {
        combatDeckDelta = -1;
    }

    void NextDeck()
    {
        combatDeckDelta = 1;
    }

    void OnClickGo()
    {           
        var player = SessionUtil.FindPlayer();
        if (player == null)
        {
            this.SceneManager.Popup<CommonPopup>("CommonPopup").Show
            (
                CommonPopup.ButtonType.OK,
                 "DEBUG_MSG_2441",
                 null
            );
            return;
        }

        // While the counter on nepPrice still has seconds left, entry is paid: a short balance
        // opens the charge popup, a VIP free join starts at once, and otherwise a confirmation
        // popup shows the cost and calls MoveIngame on OK. The balance check comes first, so it
        // applies whether or not a free join is available.
        if (nepPrice.GetComponent<LeftTimeCounter>().leftSeconds > 0)
        {
            if (nepCost > 0 && player.HasMoney(MoneyType.NEP, nepCost) == false)
            {
                this.SceneManager.PopupChargeMoney(MoneyType.NEP);
                return;
            }

            if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.raidFreeJoin > 0)
            {
                MoveIngame();
            }
            else
            {
                this.SceneManager.Popup<CommonPopup>("CommonPopup").Show
                (
                CommonPopup.ButtonType.OK_CANCEL,
                string.Format(Localization.Localize("RAID_NEP_START_WARN"), nepCost),
                MoveIngame
                );
            }
            return;
        }

        // With no seconds left the stage starts without any cost check.
        this.MoveIngame();
    }

    void MoveIngame()
    {
        var player = SessionUtil.FindPlayer();

        param.dungeonType = StageStartParam.DungeonType.RAID;
        param.deckType = DeckType;
        param.configBGM = Constant.Configuration("bgm");
        param.configSFX = Constant.Configuration("sfx");
        param.configVibrate = Constant.Configuration("vibrate");
        param.raidInfo = raidReadyManager.raidInfo;

        // A VIP free join only sets vipFreeChance and takes no NEP; otherwise, with a positive
        // cost while seconds remain, TakTakMoney gets the negated cost and the header shows the
        // new player.nep.
        if (nepPrice.GetComponent<LeftTimeCounter>().leftSeconds > 0 && Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.raidFreeJoin > 0)
        {
            param.vipFreeChance = VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID;
        }
        else
        {
            if (nepPrice.GetComponent<LeftTimeCounter>().leftSeconds > 0 && nepCost > 0)
            {
                player.TakTakMoney(MoneyType.NEP, -nepCost);
                SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
            }    

            this.SceneManager.HeaderPanel.AnimateLastChange();
        }

        // The remaining-time timer stops before leaving, even when SmartAdviceOnLeave then keeps
        // the player on this screen.
        raidReadyManager.raidReadyRemainTimer.Stop();

        // A true result ends here with param already filled but no stage loaded.
        if (this.SceneManager.SmartAdviceOnLeave(param) == true)
        {
            return;
        }

        this.StartCoroutine(this.StartStage(param));
    }


    /// <summary>
    /// Waits one second, then loads the loading scene with the param.
    /// </summary>
    IEnumerator StartStage(StageStartParam param)
    {
        yield return new WaitForSeconds(1f);       
        this.SceneManager.GoToScene("loading", param);
    }

    public StageStartParam GetParam()
    {
        return param;
    }

    void OnPressSkill(Monster monster, bool pressed)
    {
        if (monster != null)
        {
            if (pressed)
            {
                this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(monster.combatSkill);
            }
        }
    }

    #endregion

    #region Entry Point

    public override void Show(params object[] param)
    {
        // The passed param is not forwarded; base.Show gets an empty array.
        this.param = new StageStartParam();
        if (raidReadyManager.raidInfo.playerRaidHistory != null)
        {
            // Recomputed only when playerRaidHistory exists, with the same capped index as Init;
            // otherwise nepCost keeps its earlier value.
            nepCost = nepPrice.GetComponent<LeftTimeCounter>().leftSeconds > 0 ? raidReadyManager.raidInfo.payNepList[raidReadyManager.raidInfo.paidTryCount < raidReadyManager.raidInfo.payNepList.Count ? raidReadyManager.raidInfo.paidTryCount : raidReadyManager.raidInfo.payNepList.Count - 1] : 0;
        }
        raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(true);
        base.Show(new object[] { });

        this.StartCoroutine(Initialize());
    }

    public override void Restore(object param)
    {
        // Turns the remaining-time timer back on, since a slot long press hides it before opening
        // the monster info panel.
        raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(true);
        base.Restore(param);
    }

    #endregion

    #region Coroutine Implement

    private IEnumerator Initialize()
    {
        // Loads the inventory through SceneManager only when none is cached, and waits for it so
        // that Init's DeckType assignment fills the deck.
        inventory = this.SceneManager.Inventory;
        if (inventory == null)
        {
            yield return this.StartCoroutine(this.SceneManager.LoadInventory());
            inventory = this.SceneManager.Inventory;
        }
        
        Init();

        foreach (var m in this.DeckList.Monsters)
        {
            // A long press on the slot hides the remaining-time timer before opening the info
            // panel; a long press on the card itself, wired below, skips that step.
            m.LongPressAction = (obj) =>
            {
                if (obj != null && obj.UI != null && obj.UI.Card != null)
                {
                    raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(false);
                    OnLongPressCard(obj.UI.Card);
                }
            };

            if (m.UI != null && m.UI.Card != null)
            {
                m.UI.Card.LongPressAction = OnLongPressCard;
            }

            // Opens the skill popup only on press, not release, and only when the slot's monster
            // has a combat skill.
            m.PressSkillAction = (arg1, arg2) =>
            {
                if (arg1.Monster.combatSkill != null && arg2==true)
                {
                    this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(arg1.Monster.combatSkill);
                }
            };
        }
    }
    #endregion

    public GameObject nepPrice;
    public GameObject noNepPrice;
    public UILabel nepPriceLabel;

    public VipBenefitCounter vipBenefitCounter;

    bool toggleButton = false;

    void OnClickStatInfo()
    {
        this.SceneManager.Popup("PopupIconInfo").Show(null, null);
    }

    public UILabel friendHpBonusLabel;
    public UILabel friendApBonusLabel;

    /// <summary>
    /// Shows the raw friend bonus percentages, so addAttackPower 20 reads +20%.
    /// </summary>
    public void SetFriendBonus(RaidInfo info)
    {        
        friendApBonusLabel.text = "+" + info.friendBonus.addAttackPower + "%";
        friendHpBonusLabel.text = "+" + info.friendBonus.addHp + "%";
    }
}
