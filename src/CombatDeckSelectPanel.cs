/*
 * A Unity panel where the player picks one of five combat decks, optional elixirs and an
 * auto-combat time boost before entering a stage or the tower, then pays and starts the stage.
 * Show stores or builds a StageStartParam and starts Initialize, which waits for the inventory and
 * then runs Init to build the cards, select the last used deck and set up the labels, buttons and
 * prices. Deck paging goes through combatDeckDelta, which Update applies once per frame through
 * the DeckType setter; that setter reloads the slot cards and the cost and stat totals. Elixir
 * clicks toggle selection and call CalculateElixirPrice, which keeps elixirNepPrice and
 * elixirTunePrice. OnClickGo checks those totals against the player's money, writes them into
 * param, deducts them and moves to the loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;
using Zenrilin.Model.SmartAdvice;
using LitJson;

[AddComponentMenu("Zeus/Panel/CombatDeckSelectPanel")]
public class CombatDeckSelectPanel : PanelBase
{
    /// <summary>
    /// Slot widgets of the chosen deck; Monsters holds one MonsterItem per slot, and each slot is
    /// matched to a monster by its slotNumber.
    /// </summary>
    [System.Serializable]
    public class DeckListPanel
    {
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

        /// <summary>
        /// For each slot, stores the monster whose slot number in this deck type equals the slot's
        /// number as both the original and the current monster, and shows the card only when one is
        /// found. A null list empties every slot. CreateCard must have run first, because each
        /// slot's card object is switched on or off here.
        /// </summary>
        public void SetDeck(DeckType type, List<Monster> monsters)
        {
            foreach (MonsterItem mi in Monsters)
            {
                // Find returns the first match, so when two monsters report the same slot number
                // only the first one is placed.
                var mon = monsters != null ? monsters.Find(p => p.GetSlotNumber(type) == mi.slotNumber) : null;
                if (mon != null)
                    mon.newCollected = false;

                mi.OriginalMonster = mon;
                mi.Monster = mon;
                mi.UI.Card.gameObject.SetActive(mon != null);
            }
        }

        /// <summary>
        /// Returns the filled slots' monsters in slot array order; an all-empty deck gives an empty
        /// list, not null.
        /// </summary>
        public List<Monster> GetDeck()
        {
            List<Monster> deck = new List<Monster>();
            foreach (MonsterItem m in Monsters)
            {
                if (m.Monster != null)
                    deck.Add(m.Monster);
            }
            return deck;
        }

        /// <summary>
        /// Holds the same monsters as GetDeck but keyed by each slot's number, so empty slots leave
        /// gaps rather than shifting the others.
        /// </summary>
        public CombatDeckSettingPanel.CacheOriginalCombatDeck GetDeckEntry()
        {
            CombatDeckSettingPanel.CacheOriginalCombatDeck deck = new CombatDeckSettingPanel.CacheOriginalCombatDeck();
            foreach (MonsterItem m in Monsters)
            {
                if (m.Monster != null)
                    deck.AddMonster(m.slotNumber, m.Monster);
            }

            return deck;
        }

        /// <summary>
        /// Loads the deck for deckType and sets the number labels and buttons against
        /// usableCombatDeckCount. Example with 3 usable decks: on deck 3, Next is disabled (3 &lt;
        /// 3 is false), Expand is shown and the list is visible; on deck 4, the plain number and
        /// the monster list are hidden and the expand number is shown.
        /// </summary>
        public void SetDeckType(Inventory inventory, DeckType deckType)
        {
            int n = (int)deckType;
            SetDeck(deckType, inventory.GetDeck(deckType));

            Player player = SessionUtil.FindPlayer();
            DeckNum.text = n.ToString();
            DeckCount.Format(player.usableCombatDeckCount);

            if (ExpandDeckNum != null)
            {
                // When the expand label exists, the plain number shows only for unlocked decks and
                // the expand number only for locked ones.
                DeckNum.gameObject.SetActive(n <= player.usableCombatDeckCount);
                ExpandDeckNum.text = n.ToString();
                ExpandDeckNum.gameObject.SetActive(n > player.usableCombatDeckCount);
            }

            PrevButton.isEnabled = deckType != DeckType.COMBAT1;
            NextButton.isEnabled = n < player.usableCombatDeckCount;

            // Expand shows on the last unlocked deck and on any locked deck, but never on deck 5,
            // the highest value the DeckType setter accepts.
            if(ExpandDeck != null) ExpandDeck.gameObject.SetActive(n >= player.usableCombatDeckCount && n < 5);
            MonsterList.SetActive(n <= player.usableCombatDeckCount);
        }

        /// <summary>
        /// Sums deckCost over the given monsters and writes "cost[ffffff]/max". [ffffff] is an NGUI
        /// colour tag, so the max part is drawn white; with no player the max is 0. Example: costs
        /// 12 and 15 with max 40 give "27[ffffff]/40".
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            int cost = 0;
            Player player = SessionUtil.FindPlayer();
            monsters.ForEach(delegate(Monster m) {
                cost += m.deckCost;
            });
            Cost.text = string.Format("{0}[ffffff]/{1}", cost, player == null ? 0 : player.maxDeckCost);
        }

        /// <summary>
        /// Instantiates CardPrefab under each slot's child "Card" only where no card exists yet, so
        /// a repeated call leaves existing cards as they are. Each new card gets the slot number,
        /// and AttachCardAction connects the slot's handlers.
        /// </summary>
        public void CreateCard(bool enableCardSkillIcon = true)
        {
            foreach (MonsterItem item in Monsters)
            {
                if(item.UI.Card == null)
                {
                    item.UI.Card = NGUITools.AddChild(item.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    item.UI.Card.EnableSkillIcon = enableCardSkillIcon;
                    item.UI.Card.showCardLock = false;
                    item.UI.Card.SlotNumber = item.slotNumber;
                    item.AttachCardAction();
                }
            }
        }

        /// <summary>
        /// Restarts the cost label's TweenScale from its beginning; it does nothing when there is
        /// no label or no tween.
        /// </summary>
        public void HighlightCost()
        {
            if(Cost != null)
            {
                TweenScale ts = Cost.gameObject.GetComponent<TweenScale>();
                if(ts != null)
                {
                    ts.Reset();
                    ts.Play(true);
                }
            }
        }
    }

    [System.Serializable]
    public class DeckInfoPanel
    {
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;

        /// <summary>
        /// Starts from the player's base hp and attack power (0 without a player), adds each
        /// monster's stats, and sums critical rate and factor from 0. The rate is summed as a
        /// fraction and shown times 100 with two decimals: rates 0.05 and 0.1 show "15.00". Hp and
        /// power use group separators.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            Player player = SessionUtil.FindPlayer();
            int hp = player != null ? player.baseHp : 0;
            int power = player != null ? player.baseAttackPower : 0;
            double rate = 0;
            double factor = 0;

            foreach (Monster m in monsters)
            {
                MonsterStat stat = m.monsterStat;
                hp += stat.hp;
                power += stat.attackPower;
                rate += stat.criticalAttackRate;
                factor += stat.criticalAttackFactor;
            }

            Hp.text = string.Format("{0:#,0}", hp);
            AttackPower.text = string.Format("{0:#,0}", power);
            CriticalAttackRate.text = string.Format("{0:0.00}", rate * 100);
            CriticalAttackFactor.text = string.Format("{0:0.00}", factor);
        }
    }

    /// <summary>
    /// A purchasable boost toggle. It holds the price, the money type that CalculateElixirPrice
    /// uses to add the price to a total, and the localization keys for its name and description.
    /// </summary>
    [System.Serializable]
    public class Elixir
    {
        public GameObject layer;
        public GameObject border;
        public UILabel priceLabel;
        public UILabel useLabel;
        public string name;
        public string desc;
        public int price;
        public MoneyType type;
        public VipBenefitCounter vipBenefitCounter;
        protected bool selected;

        /// <summary>
        /// A free elixir stores price 0, but the label is written from the price argument, so it
        /// still displays the normal amount. The VIP counter shows only for the free case. selected
        /// is reset through the field, so the border and use label are hidden explicitly here.
        /// </summary>
        public virtual void Init(MoneyType type, int price, string name, string desc, bool free)
        {
            this.type = type;
            this.price = free ? 0 : price;
            this.name = name;
            this.desc = desc;

            if (free)
            {
                vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD, Constant.clientVIPInformation, 0);
            }
            else
            {
                vipBenefitCounter.gameObject.SetActive(false);
            }

            border.SetActive(false);
            useLabel.gameObject.SetActive(false);
            selected = false;
            priceLabel.text = price.ToString("N0");
        }

        /// <summary>
        /// The setter keeps the border and use label in step with the flag. Each is skipped when
        /// its reference is null.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;

                if (border != null)
                    border.SetActive(selected);

                if (useLabel != null)
                    useLabel.gameObject.SetActive(selected);
            }
        }

    }

    /// <summary>
    /// Auto-combat boost that cycles through steps 0 to 3, each step adding 10 seconds of auto
    /// combat and priced in NEP.
    /// </summary>
    [System.Serializable]
    public class AutoCombatElixir : Elixir
    {
        public UILabel timeLabel;
        private AutoCombatPrice autoCombatPrice;
        private int _step = 0;

        /// <summary>
        /// Values of 4 or more wrap to 0, so incrementing cycles 0→1→2→3→0; other values are stored
        /// as given. Step 0 shows price "0" and deselects, and Selected tells CalculateElixirPrice
        /// whether to add this price.
        /// </summary>
        public int step
        {
            get { return _step; }
            set
            {
                _step = value < 4 ? value : 0;

                // 가격표시
                if(_step != 0)
                {
                    priceLabel.text = GetPriceByStep().ToString();
                }
                else
                {
                    priceLabel.text = "0";
                }
                
                // 자동전투 추가시간 표시
                timeLabel.text = GetAddTimeByStep().ToString() + Localization.Localize("SECOND");

                // 선택
                Selected = _step > 0;
            }
        }

        /// <summary>
        /// autoCombatPrice is assigned before step is set, because the step setter and
        /// GetPriceByStep read it. At step 0 the stored price comes out as 0, since no step below 1
        /// has a price.
        /// </summary>
        public void Init(string name, string desc, bool free, AutoCombatPrice priceInfo)
        {
            this.autoCombatPrice = priceInfo;
            this.step = 0;

            this.price = GetPriceByStep();
            this.name = name;
            this.desc = desc;

            vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO, Constant.clientVIPInformation, 0);

            border.SetActive(false);
            
            selected = false;
            priceLabel.text = GetPriceByStep().ToString("N0");
        }

        /// <summary>
        /// Shifts the step down by freeAutoCombat / 10 (integer division) before the lookup.
        /// Example: step 2 with freeAutoCombat 10 uses price1; freeAutoCombat 25 shifts by 2,
        /// giving step 0 and price 0; values under 10 shift nothing.
        /// </summary>
        public int GetPriceByStep()
        {
            int s = step;
            if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree.freeAutoCombat > 0)
            {
                int d = Constant.clientVIPInformation.vipFree.freeAutoCombat;
                s -= d / 10;
            }
            return GetOriginalPriceByStep(s);
        }

        /// <summary>
        /// Steps 1 to 3 map to price1 to price3. Every other step, including 0 and negative ones,
        /// and a missing price table give 0.
        /// </summary>
        public int GetOriginalPriceByStep(int step)
        {
            if (autoCombatPrice == null) return 0;
            switch (step)
            {
                case 1:
                    return autoCombatPrice.price1;
                case 2:
                    return autoCombatPrice.price2;
                case 3:
                    return autoCombatPrice.price3;
            }
            return 0;
        }

        /// <summary>
        /// Ten seconds per step, up to 30; any other step gives 0. OnClickGo stores this value in
        /// param.autoCombat.
        /// </summary>
        public int GetAddTimeByStep()
        {
            switch (step)
            {
                case 0:
                    return 0;
                case 1:
                    return 10;
                case 2:
                    return 20;
                case 3:
                    return 30;
            }
            return 0;
        }
    }

    /// <summary>
    /// Written as JSON by SaveStageInformation; the public fields are what LitJson serializes.
    /// </summary>
    public class StageLastPlayed
    {
        public int themeNumber;
        public int stageNumber;
        public int baitNumber;
    }

    public DeckListPanel DeckList;
    public DeckInfoPanel DeckInfo;

    public UIImageButton PlayButton;

    public UILabel PlayFeeLabel;
    public UISprite PlayFeeSprite;

    public UILabel elixirName;
    public UILabel elixirDesc;

    public GameObject eventStageDescription;

    private Inventory inventory;
    /// <summary>
    /// Only values 1 to 5 are ever stored here; the value stays at its default until Init assigns
    /// DeckType.
    /// </summary>
    private DeckType deckType;
    private StageStartParam param;

    public Elixir[] elixirs;
    public AutoCombatElixir autoCombatElixir;
    public GameObject buttonCombatNormal;
    public GameObject buttonCombatNep;
    public GameObject buttonCombatCostAndEntCount;
    public UILabel buttonEnterCountLabel;
    public GameObject costAndEntCountNep;
    public UILabel costAndEntCountNepLabel;
    public GameObject costAndEntCountFee;
    public UILabel costAndEntCountFeeLabel;
    public UILabel PlayFeeLabel2;
    public UILabel playFeeNep;

    public GameObject hardmodeTag;

    public UILabel stageLabel;
    public UISprite stageSprite;

    public GameObject towerTimerObject;
    public UILabel towerRemainTimeLabel;

    public VipBenefitCounter vipTowerMaxBenefitCounter;
    public VipBenefitCounter vipTowerFreeJoinBenefitCounter;

    /// <summary>
    /// Set only for a tower stage that has timer information; UpdateTowerLeftTime polls it.
    /// </summary>
    private TowerInTheSkyInformation towerInformation;
    
    public GameObject autoCombatButton;

    /// <summary>
    /// Prev and Next store -1 or +1 here, and Update applies the value and resets it, so at most
    /// one deck change happens per frame.
    /// </summary>
    private int combatDeckDelta = 0;

    private bool toggleButton;
    
    /// <summary>
    /// Rebuilt by CalculateElixirPrice. The NEP total includes the stage's NEP fee, while the Tune
    /// total holds only elixir prices; the stage's Tune fee is added to it when money is checked
    /// and charged.
    /// </summary>
    public int elixirNepPrice;
    public int elixirTunePrice;

    /// <summary>
    /// Yields each frame until SceneManager is set; initialization itself starts from Show.
    /// </summary>
    IEnumerator Start()
    {
        while (this.SceneManager == null)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Runs once from Initialize after the inventory is ready. CreateCard comes first because the
    /// DeckType setter shows and hides cards. A last used deck below 1 becomes deck 1, and one
    /// above 5 is ignored by the setter. The raw fees written here are later replaced with totals
    /// that include elixirs.
    /// </summary>
    void Init()
    {
        DeckList.CreateCard();

        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            DeckType = (DeckType)(player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum);
        }
        if(PlayFeeLabel != null)
        {
            PlayFeeLabel.text = param.stage == null ? "0" : param.stage.playFee.ToString("N0");

            PlayFeeLabel2.text = param.stage == null ? "0" : param.stage.playFee.ToString("N0");
            playFeeNep.text = param.stage == null ? "0" : param.stage.playFeeNep.ToString("N0");

            // The tower panel shows its own cost labels and has no auto-combat button.
            if (param.dungeonType == StageStartParam.DungeonType.TOWER)
            {
                costAndEntCountFeeLabel.text = param.stage == null ? "0" : param.stage.playFee.ToString("N0");
                costAndEntCountNepLabel.text = param.stage == null ? "0" : param.stage.playFeeNep.ToString("N0");
                autoCombatButton.SetActive(false);
            }
        }

        if (param != null && param.stage != null)
        {
            elixirs[0].Init(param.stage.powerElixirMoneyType, param.stage.powerElixirPrice, "ELIXIR1", "ELIXIR1_DESC", false);
            elixirs[1].Init(param.stage.hpElixirMoneyType, param.stage.hpElixirPrice, "ELIXIR2", "ELIXIR2_DESC", false);

            // The shield elixir is free only when VIP information reports freeShield above 0.
            elixirs[2].Init(param.stage.shieldMasterMoneyType, param.stage.shieldMasterPrice, "ELIXIR3", "ELIXIR3_DESC", Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.freeShield > 0);
            elixirs[3].Init(param.stage.timeElixirMoneyType, param.stage.timeElixirPrice, "ELIXIR4", "ELIXIR4_DESC", false);
            
            autoCombatElixir.Init("AUTO_COMBAT", "AUTO_COMBAT_DESC", false, param.stage.autoCombatPrice);

            hardmodeTag.SetActive(param.hard && param.dungeonType != StageStartParam.DungeonType.TOWER);

            CalculateElixirPrice();
        }
        else
        {
            // Without a stage, every elixir layer is hidden; the auto-combat control is left as it
            // is.
            foreach (var elixir in elixirs)
                elixir.layer.SetActive(false);
        }
        
        eventStageDescription.SetActive(param.stage.dailyEvent == true && Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.EVENT_STAGE);

        if (param.dungeonType != StageStartParam.DungeonType.TOWER)
        {
            // Example: theme 3, stage 7 shows "3-7" with sprite "theme3". Only one of the NEP and
            // normal buttons is visible, chosen by the stage's NEP fee.
            stageLabel.text = string.Format("{0}-{1}", param.stage.themeNum, param.stage.stageNum);
            stageSprite.spriteName = string.Format("theme{0}", param.stage.themeNum);

            buttonCombatNep.SetActive(param.stage.playFeeNep > 0);
            buttonCombatNormal.SetActive(param.stage.playFeeNep <= 0);

            buttonCombatCostAndEntCount.SetActive(false);
        }
        else
        {
            if(param.stage.playFeeNep > 0)
            {
                vipTowerFreeJoinBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT, Constant.clientVIPInformation, 0);
            }
            else
            {
                vipTowerFreeJoinBenefitCounter.gameObject.SetActive(false);
            }
            // The entry cap is 5 plus the VIP remaining count above 5, floored at 0. Example: 7
            // remaining gives 2 extra and a cap of 7; joinCount 3 shows "4[aaaaaa]/7", where
            // [aaaaaa] is an NGUI grey colour tag. The button turns off once joinCount exceeds 4 +
            // extra, which means it reaches the cap.
            var remainTowerMax = Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX) - 5;
            remainTowerMax = remainTowerMax < 0 ? 0 : remainTowerMax;  
            vipTowerMaxBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX, Constant.clientVIPInformation, 0);

            // Button
            buttonEnterCountLabel.text = (5 + remainTowerMax - param.joinCount).ToString() + "[aaaaaa]/" + (5 + remainTowerMax).ToString();
            buttonCombatCostAndEntCount.SetActive(true);
            if(param.joinCount > 4 + remainTowerMax)
            {
                buttonCombatCostAndEntCount.GetComponent<UIImageButton>().isEnabled = false;
            }

            // Stage
            stageLabel.text = Localization.Localize("TOWER_TITLE");
            stageLabel.gameObject.transform.localScale = new Vector3(26, 26, 1);
            stageLabel.gameObject.transform.localPosition = new Vector3(50, stageLabel.gameObject.transform.localPosition.y, stageLabel.gameObject.transform.localPosition.z);
            stageSprite.gameObject.SetActive(false);

            // free setting
            if (param.stage != null && param.stage.playFeeNep == 0)
            {
                costAndEntCountNep.SetActive(false);
                costAndEntCountFee.transform.localPosition = new Vector3(88, 0, 0);
                costAndEntCountFee.SetActive(true);
            }
            else if (param.stage != null)
            {
                costAndEntCountNep.SetActive(true);
                if (param.stage.playFee > 0)
                {
                    costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                    costAndEntCountFee.SetActive(true);
                }
                else
                {
                    costAndEntCountFee.SetActive(false);
                }
            }
            else
            {
                costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                costAndEntCountFee.SetActive(true);
                costAndEntCountNep.SetActive(true);
            }

            // Tower Timer
            if (param.towerInformation != null)
            {
                towerInformation = param.towerInformation;
                towerTimerObject.SetActive(true);

                // Polls every 0.2 seconds, starting immediately, until the timer runs out.
                InvokeRepeating("UpdateTowerLeftTime", 0, 0.2f);
            }
            CalculateElixirPrice();
        }
    }

    /// <summary>
    /// Rewrites the label only when UpdateLeftSeconds reports a change. At zero it disables the
    /// tower entry button, writes the final time and stops the repeating call.
    /// </summary>
    private void UpdateTowerLeftTime()
    {
        if (towerInformation.UpdateLeftSeconds())
        {
            towerRemainTimeLabel.text = towerInformation.GetTimeString();
        }

        if (towerInformation.leftSeconds <= 0)
        {
            buttonCombatCostAndEntCount.GetComponent<UIImageButton>().isEnabled = false;
            towerRemainTimeLabel.text = towerInformation.GetTimeString();
            CancelInvoke("UpdateTowerLeftTime");
        }
    }

    public DeckType DeckType
    {
        get
        {
            return deckType;
        }

        // Values outside 1 to 5 are ignored without effect. With no inventory yet, the value is
        // stored but the slots and stats are not refreshed, which is why Init runs only after
        // Initialize has the inventory.
        set
        {
            if ((int)value >= 1 && (int)value <= 5)
            {
                deckType = value;
                if (inventory != null)
                {
                    DeckList.SetDeckType(inventory, value);
                    UpdateDeckStats();
                }
            }
        }
    }

    public List<Monster> Deck
    {
        get
        {
            return DeckList.GetDeck();
        }
    }

    /// <summary>
    /// Reads the slots once and feeds the same list to the cost line and the stat totals.
    /// </summary>
    private void UpdateDeckStats()
    {
        List<Monster> deck = Deck;
        DeckList.Update(deck);
        DeckInfo.Update(deck);
    }


    /// <summary>
    /// The clamp keeps paging inside 1 to 5; Prev on deck 1 reassigns deck 1, which reloads the
    /// same deck.
    /// </summary>
    private void ChangeDeck(int delta)
    {
        DeckType = (DeckType)Mathf.Clamp((int)deckType + delta, 1, 5);
    }

    void OnLongPressCard(MonsterCard card)
    {
        Monster mon = card.Monster;
        if(mon != null)
            SceneManager.ShowPanel("MonsterInfoPanel", mon);
    }

    /// <summary>
    /// Applies a change requested by PrevDeck or NextDeck, so it takes effect on the frame after
    /// the click handler runs.
    /// </summary>
    void Update()
    {
        if (combatDeckDelta != 0)
        {
            ChangeDeck(combatDeckDelta);
            combatDeckDelta = 0;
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

    /// <summary>
    /// Checks run in this order: player and stage present, NEP, Tune (stage fee plus elixirs), gem
    /// inventory, monster inventory, possibleCombat. Each failure shows a popup or redirect and
    /// returns before anything is written or charged.
    /// </summary>
    void OnClickGo()
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null || param.stage == null)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DEBUG_MSG_2441");
            return;
        }

        // The NEP check is skipped when the NEP total is 0; the Tune check always runs, and a
        // total of 0 is passed to HasMoney.
        if (elixirNepPrice > 0 && player.HasMoney(MoneyType.NEP, elixirNepPrice) == false)
        {
            SceneManager.PopupChargeMoney(MoneyType.NEP);
            return;
        }

        if (player.HasMoney(MoneyType.TUNE, param.stage.playFee + elixirTunePrice) == false)
        {
            SceneManager.PopupChargeMoney(MoneyType.TUNE);
            return;
        }

        if (InventoryData.CheckGemInventoryFull(true, () => { SceneManager.GoToScene("gem", null); }))
        {
            return;
        }

        if (InventoryData.CheckMonsterInventoryFull(() => { SceneManager.GoToScene("inventory", null); }))
        {
            return;
        }

        if (param.stage.possibleCombat == false)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "COULDNT_START_STAGE");
            return;
        }

        param.deckType = DeckType;

        param.costNep = elixirNepPrice;
        param.costTune = param.stage.playFee + elixirTunePrice;
        
        param.configBGM = Constant.Configuration("bgm");
        param.configSFX = Constant.Configuration("sfx");
        param.configVibrate = Constant.Configuration("vibrate");

        param.elixirPower = elixirs[0].Selected;
        param.elixirHp = elixirs[1].Selected;
        param.elixirShield = elixirs[2].Selected;
        param.elixirTime = elixirs[3].Selected;

        // Depends only on whether the shield elixir is selected.
        param.vipFreeChance = (VIP_GIFT_TYPE)(elixirs[2].Selected ? 10 : 0);

        param.autoCombat = autoCombatElixir.GetAddTimeByStep();

        SaveStageInformation(player);

        // Set before SmartAdviceOnLeave, so that closing the advice continues to the loading
        // scene.
        SceneManager.onCloseSmartAdviceGameObject = ( advice ) => {
            SceneManager.GoToScene("loading", param);
        };
        
        if (elixirNepPrice > 0)
        {
            // Amounts are passed negated to TakTakMoney, and the header panels are refreshed from
            // the player afterwards.
            player.TakTakMoney(MoneyType.NEP, -elixirNepPrice);
            SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
        }

        player.TakTakMoney(MoneyType.TUNE, -param.stage.playFee - elixirTunePrice);
        SceneManager.Instance.HeaderPanel.TunePanel.SetValue(player.tune, player.maxTune);
        SceneManager.HeaderPanel.AnimateLastChange();

        // When the advice takes over, its close callback starts loading; otherwise clicks are
        // disabled and loading follows after two seconds.
        if (SceneManager.SmartAdviceOnLeave(param)) return;

        SceneManager.EnableClick(false);
        StartCoroutine(StartStage(param));
    }
    
    private IEnumerator StartStage(StageStartParam param)
    {
        yield return new WaitForSeconds(2);
        SceneManager.GoToScene("loading", param);
    }

    public StageStartParam GetParam()
    {
        return param;
    }

    /// <summary>
    /// Stores one record per player under "stageLastPlayed-&lt;playerNum&gt;", for example
    /// "stageLastPlayed-42": the theme, the stage and the bait number (0 with no bait). Save writes
    /// PlayerPrefs to storage immediately.
    /// </summary>
    public void SaveStageInformation(Player player)
    {
        string key = string.Format("stageLastPlayed-{0}", player.playerNum);
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);

        StageLastPlayed lastPlayed = new StageLastPlayed();
        lastPlayed.themeNumber = param.ThemeNum;
        lastPlayed.stageNumber = param.StageNum;
        lastPlayed.baitNumber = param.bait == null ? 0 : param.bait.baitNum;
        PlayerPrefs.SetString(key, JsonMapper.ToJson(lastPlayed));
        PlayerPrefs.Save();
    }


    void OnPressSkill(Monster monster, bool pressed)
    {
        if (monster != null && pressed)
        {
            SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(monster.combatSkill);
        }
    }

    public override void Show(params object[] param)
    {
        // The fight's re-hunt opens it with the stage and its hard flag. Any other first argument
        // that is not a StageStartParam, or none, leaves param null, which Init then dereferences.
        this.param = param.Length < 1 ? null : param[0] as StageStartParam;
        // param[1] is cast to bool, so it must be a bool when the first argument is a Stage.
        if (param.Length > 1 && param[0] is Stage)
            this.param = new StageStartParam { stage = (Stage)param[0], hard = (bool)param[1] };
        base.Show();
        // Initialize is a coroutine, so Init can run frames later when the inventory has to be
        // loaded first.
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// The bait chosen there comes back through Restore.
    /// </summary>
    void OnClickBait()
    {
        SceneManager.ShowPanel("baitSelect", this.param.stage);
    }

    public override void Restore(object param)
    {
        // The bait select screen hands back the bait chosen.
        if (param is Bait)
            this.param.bait = (Bait)param;
        // In the tower, the header's back action leads to the theme scene instead of its default.
        if (this.param.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            SceneManager.HeaderPanel.BackAction = () => {
                SceneManager.GoToScene("theme", null);
            };
        }
        base.Restore(null);
    }

    /// <summary>
    /// Loads the inventory through SceneManager when it is missing, then runs Init, then connects
    /// each slot's long-press and skill-press handlers. The long-press handler re-checks that the
    /// slot still has a card. The skill popup opens only on press-down and only for a monster that
    /// has a combat skill.
    /// </summary>
    IEnumerator Initialize()
    {
        inventory = SceneManager.Inventory;
        if (inventory == null)
        {
            yield return StartCoroutine(SceneManager.LoadInventory());
            inventory = SceneManager.Inventory;
        }
        Init();

        foreach (MonsterItem m in DeckList.Monsters)
        {
            m.LongPressAction = delegate(MonsterItem obj)
            {
                if (obj != null && obj.UI != null && obj.UI.Card != null)
                {
                    OnLongPressCard(obj.UI.Card);
                }
            };

            if (m.UI != null && m.UI.Card != null)
            {
                m.UI.Card.LongPressAction = OnLongPressCard;
            }

            m.PressSkillAction = delegate(MonsterItem arg1, bool arg2)
            {
                if (arg1.Monster.combatSkill != null && arg2)
                {
                    SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(arg1.Monster.combatSkill);
                }
            };
        }
    }

    /// <summary>
    /// Toggles the elixir and shows its name and description whether it was turned on or off, then
    /// recomputes the totals.
    /// </summary>
    private void OnClickElixir(int no)
    {
        elixirs[no].Selected = !elixirs[no].Selected;
        elixirName.text = Localization.Localize(elixirs[no].name);
        elixirDesc.text = Localization.Localize(elixirs[no].desc);
        CalculateElixirPrice();
    }

    /// <summary>
    /// NEP starts at the stage's NEP fee and Tune at 0. Each selected elixir's price is added to
    /// the total of its money type, and any other money type is ignored. The auto-combat step price
    /// is added to NEP. Example: NEP fee 0, a 300 Tune power elixir, a 5 NEP shield and auto step
    /// price 8 give NEP 13 and Tune 300.
    /// </summary>
    private void CalculateElixirPrice()
    {
        elixirNepPrice = param.stage == null ? 0 : param.stage.playFeeNep;
        elixirTunePrice = 0;

        foreach (var elixir in elixirs)
        {
            if (elixir.Selected)
            {
                switch(elixir.type)
                {
                    case MoneyType.NEP:
                        elixirNepPrice += elixir.price;
                        break;
                    case MoneyType.TUNE:
                        elixirTunePrice += elixir.price;
                        break;
                }
            }
        }

        if (autoCombatElixir.Selected)
        {
            elixirNepPrice += autoCombatElixir.GetPriceByStep();
        }
        
        PlayFeeLabel.text = param.stage == null ? "0" : (param.stage.playFee + elixirTunePrice).ToString("N0");
        PlayFeeLabel2.text = param.stage == null ? "0" : (param.stage.playFee + elixirTunePrice).ToString("N0");
        playFeeNep.text = elixirNepPrice.ToString("N0");

        // In the tower, a remaining VIP free tower entry removes the stage's NEP fee from both the
        // label and the charged total. Example: fee 10 plus a 5 NEP shield gives 15, and with a
        // free entry it becomes 5.
        if (param.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            costAndEntCountFeeLabel.text = param.stage == null ? "0" : (param.stage.playFee + elixirTunePrice).ToString("N0");
            costAndEntCountNepLabel.text = param.stage == null ? "0" : Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT) < 1 ? elixirNepPrice.ToString("N0") : (elixirNepPrice - param.stage.playFeeNep).ToString("N0");

            if (Constant.clientVIPInformation.GetRemainCount(VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT) > 0 && param.stage.playFeeNep > 0)
            {
                elixirNepPrice -= param.stage.playFeeNep;
            }

            Debug.Log(param.stage.playFeeNep + " " + elixirNepPrice);

            // free setting
            if (param.stage != null && elixirNepPrice == 0 && param.stage.playFeeNep == 0)
            {
                costAndEntCountNep.SetActive(false);
                costAndEntCountFee.transform.localPosition = new Vector3(88, 0, 0);
                costAndEntCountFee.SetActive(true);
            }
            else if (param.stage != null)
            {
                costAndEntCountNep.SetActive(true);
                if (param.stage.playFee + elixirTunePrice > 0)
                {
                    costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                    costAndEntCountFee.SetActive(true);
                }
                else
                {
                    costAndEntCountFee.SetActive(false);
                }
            }
            else
            {
                costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                costAndEntCountNep.SetActive(true);
                costAndEntCountFee.SetActive(true);
            }

            // The tower uses the cost-and-entry button, so both ordinary buttons are hidden.
            buttonCombatNormal.SetActive(false);
            buttonCombatNep.SetActive(false);
        }
        else
        {
            // Selecting any NEP elixir switches to the NEP button.
            buttonCombatNormal.SetActive(elixirNepPrice <= 0);
            buttonCombatNep.SetActive(elixirNepPrice > 0);
        }
    }

    /// <summary>
    /// Handlers 1 to 4 map to indices 0 to 3, in the order Init sets them: power, hp, shield, time.
    /// </summary>
    void OnClickElixir1()
    {
        OnClickElixir(0);
    }

    void OnClickElixir2()
    {
        OnClickElixir(1);
    }

    void OnClickElixir3()
    {
        OnClickElixir(2);
    }

    void OnClickElixir4()
    {
        OnClickElixir(3);
    }

    void OnClickStatInfo()
    {
        SceneManager.Popup("PopupIconInfo").Show();
    }

    /// <summary>
    /// The fourth click after step 3 wraps to step 0, which cancels the boost.
    /// </summary>
    void OnClickAutoCombat()
    {
        autoCombatElixir.step++;
        elixirName.text = Localization.Localize(autoCombatElixir.name);
        elixirDesc.text = Localization.Localize(autoCombatElixir.desc);
        CalculateElixirPrice();
    }
}
