/*
 * Shows the top-ranked player's summary: nickname, revive stars, combat power and deck. Initialize
 * hides the child content, fills everything from the FriendSearch result, then shows the content
 * again. The nested MonsterDeckInfo builds a card view in each fixed slot, puts each deck monster
 * in the slot that matches its slot number, and adds the deck's stats to the player's base HP and
 * attack. Pressing a card opens the monster info panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class PlayerScoreBestScore : MonoBehaviour
{
    public UISprite starSprite;
    public UILabel playerScoreLabel;
    public UILabel nicknameLabel;
    public GameObject childGameobject;

    Zenrilin.Model.FriendSearch friendSearch = null;
    PlayerScore playerScore = null;

    public MonsterDeckInfo monsterDeckInfo;

    /// <summary>
    /// Marked Serializable so that its labels and slots can be assigned in the inspector as part of
    /// the parent component.
    /// </summary>
    [Serializable]
    public class MonsterDeckInfo
    {
        public UILabel deckNumber;
        public UILabel costCounter;
        public UILabel hp;
        public UILabel attack;
        public UILabel critFactor;
        public UILabel critRate;
        public UILabel dels;

        /// <summary>
        /// The fixed slots. Each MonsterItem carries its slotNumber and the card view that
        /// CreateCard creates for it.
        /// </summary>
        public MonsterItem[] monsters;

        /// <summary>
        /// Sums the stats of the monsters that the Deck setter placed, so it must run after Deck is
        /// assigned. Example: base HP 1000 plus monsters with 200 and 300 shows 1500 with group
        /// separators. Crit rate is summed as a fraction, so rates of 0.05 and 0.10 display as 15%.
        /// A null fs leaves all labels unchanged.
        /// </summary>
        public void Initialize(Zenrilin.Model.FriendSearch fs)
        {
            if (fs != null)
            {
                int hp = fs.baseHP;
                int attack = fs.baseAttackPower;
                int cost = 0;
                int del = 0;
                double critFactor = 0;
                double critRate = 0;

                Deck.ForEach((m) =>
                {
                    cost += m.deckCost;
                    hp += m.monsterStat.hp;
                    attack += m.monsterStat.attackPower;
                    critFactor += m.monsterStat.criticalAttackFactor;
                    critRate += m.monsterStat.criticalAttackRate;
                    del += m.monsterStat.diligency;
                });
                costCounter.text = cost.ToString("N0");
                this.hp.text = hp.ToString("N0");
                this.attack.text = attack.ToString("N0");
                this.critFactor.text = critFactor.ToString("N2");
                this.critRate.text = string.Format("{0:N0}%", critRate * 100);
                dels.text = del.ToString("N0");
            }
        }

        /// <summary>
        /// The list is rebuilt from the slots on each read and skips empty slots; changing the
        /// returned list does not change the slots.
        /// </summary>
        public List<Monster> Deck
        {
            get
            {
                List<Monster> list = new List<Monster>();
                foreach (var m in monsters)
                {
                    if (m.Monster != null)
                    {
                        list.Add(m.Monster);
                    }
                }
                return list;
            }
            // Slots are matched using the deck type of the first monster. Each slot takes the
            // monster whose slot number in that deck equals its own, or null, and its card is
            // shown only when it is filled. A null or empty list, or a first monster without a
            // deck type, clears every slot. The setter uses item.UI.Card, so CreateCard must run
            // first.
            set
            {
                if (value != null && value.Count > 0)
                {
                    var deckType = value[0].FirstDeckType();
                    if (deckType.HasValue)
                    {
                        deckType = value[0].FirstDeckType();
                        foreach (var item in monsters)
                        {
                            var monster = value.Find(m => m.GetSlotNumber(deckType.Value) == item.slotNumber);
                            item.Monster = monster;
                            item.UI.Card.gameObject.SetActive(monster != null);
                            // The handlers read onPressMonsterCard when they fire, not when they
                            // are attached, so a delegate assigned after this setter still takes
                            // effect.
                            item.UI.Card.LongPressAction = (i) =>
                            {
                                if (onPressMonsterCard != null)
                                {
                                    onPressMonsterCard(i.Monster); 
                                }
                            };
                            item.LongPressAction = (i) =>
                            {
                                if (onPressMonsterCard != null)
                                {
                                    onPressMonsterCard(i.Monster); ;
                                }
                            };
                            item.ClickAction = (i) =>
                            {
                                if (onPressMonsterCard != null)
                                {
                                    onPressMonsterCard(i.Monster); 
                                }
                            };
                        }
                    }
                    else
                    {
                        foreach (var item in monsters)
                        {
                            item.Monster = null;
                            item.UI.Card.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    foreach (var item in monsters)
                    {
                        item.Monster = null;
                        item.UI.Card.gameObject.SetActive(false);
                    }
                }
            }
        }

        public GameObject CardPrefab;

        /// <summary>
        /// Creates a card under each slot's child named Card only when the slot has none yet, so
        /// repeated calls reuse the existing cards.
        /// </summary>
        public void CreateCard()
        {
            foreach (var item in monsters)
            {
                if (item.UI.Card == null)
                {
                    item.UI.Card = NGUITools.AddChild(item.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    item.UI.Card.EnableSkillIcon = true;
                    item.AttachCardAction();
                    item.UI.Card.LongPressAction = (item2) =>
                    {
                        if (onPressMonsterCard != null)
                        {
                            onPressMonsterCard(item2.Monster); 
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Receives the pressed monster; while it is null, presses do nothing.
        /// </summary>
        public System.Action<Monster> onPressMonsterCard;
    }

    /// <summary>
    /// The order matters: cards must exist before Deck is assigned, and Deck must be set before the
    /// stat totals are computed. With a null fs only the power label is filled; score is read
    /// unconditionally, so it must not be null.
    /// </summary>
    public void Initialize(FriendSearch fs, PlayerScore score)
    {
        childGameobject.SetActive(false);
        gameObject.SetActive(true);

        friendSearch = fs;
        playerScore = score;

        if (friendSearch != null)
        {
            if (friendSearch.deckInfo != null)
            {
                // 강제락 //
                foreach (Zenrilin.Model.Monster m in friendSearch.deckInfo)
                {
                    // Sets myMonster to false on every deck monster before the cards are built
                    // from them.
                    m.myMonster = false;
                }
            }

            nicknameLabel.text = friendSearch.nickname;
            // Stars appear only for revive counts from 1 to 5; for example, 3 selects
            // icon_card_s_star_3. A count of 0, or of 6 and above, hides the sprite.
            if (friendSearch.reviveCount > 0 && friendSearch.reviveCount < 6)
            {
                starSprite.spriteName = "icon_card_s_star_" + friendSearch.reviveCount;
                starSprite.gameObject.SetActive(true);
            }
            else
            {
                starSprite.gameObject.SetActive(false);
            }

            monsterDeckInfo.CreateCard();
            monsterDeckInfo.Deck = friendSearch.deckInfo;
            monsterDeckInfo.Initialize(friendSearch);
            monsterDeckInfo.onPressMonsterCard = onPressMonsterCard;
        }
        
        playerScoreLabel.text = score.power.ToString("N0");

        childGameobject.SetActive(true);

    }


    /// <summary>
    /// Opens the monster info panel for the pressed card with default options.
    /// </summary>
    void onPressMonsterCard(Zenrilin.Model.Monster m)
    {
		SceneManager.Instance.ShowPanel("MonsterInfoPanel", m, new MonsterInfoPanel.Options());
    }

}
