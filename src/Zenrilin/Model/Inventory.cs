/*
 * Client-side inventory of monsters, baits and gems, plus gem fee tables. Sync merges a server
 * change set into the three lists and then calls CalculateGemUsedSlot, which rebuilds
 * inventoryGemSummaryObject from unused gems. That summary drives both the gem slot count behind
 * IsGemInventoryFull and the per-level totals that Gem.Upgradable reads through
 * InventoryData.Inventory, so Upgradable reflects the gems as of the last recalculation. The full
 * checks read limits from SessionUtil.FindPlayer and report false when it returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrilin.Model
{
    public class Gem
    {
        public string name;
        public string description;
        /// <summary>
        /// playerGemNum identifies one owned gem and is what Sync and FindAGem's exclude list match
        /// on. gemNum is the kind that Compare, FindGems and the slot summary group by.
        /// </summary>
        public long playerGemNum;
        public int gemNum;
        public int amount = 1;
        public int gemKind;
        //값 레벨
        public int gemStatKind;
        public int gemSlot;
        //속성 색상
        public int gemColor;
        //젬 레벨
        public int gemLevel;
        public int gemStatNum;

        public double gemValue;
        public string gemName;
        public string _gemInfo;
        public int installed;
        public int deltaAmount;
        public Dictionary<string, double> gemLevelValueMap;

        /// <summary>
        /// Removal fees keyed by gem level 1 to 8. Keys 1 to 4 set only essence and keys 5 to 8 set
        /// only nep, so the other field stays 0.
        /// </summary>
        public static readonly Dictionary<int, GemFee> gemRemoveInfo = new Dictionary<int, GemFee>(){
            {1, new GemFee(){essence = 200}},
            {2, new GemFee(){essence = 400}},
            {3, new GemFee(){essence = 1000}},
            {4, new GemFee(){essence = 2000}},
            {5, new GemFee(){nep = 50}},
            {6, new GemFee(){nep = 100}},
            {7, new GemFee(){nep = 170}},
            {8, new GemFee(){nep = 250}},
        };

        /// <summary>
        /// Has keys 2 to 8 only, so indexing with 1 throws KeyNotFoundException. rate falls from 1
        /// at keys 2 to 5 down to 0.5 at key 8, and a nep cost appears from key 6.
        /// </summary>
        public static readonly Dictionary<int, GemFee> gemUpgradeInfo = new Dictionary<int, GemFee>(){
            {2, new GemFee(){rate = 1f, essence = 500}},
            {3, new GemFee(){rate = 1f, essence = 1000}},
            {4, new GemFee(){rate = 1f, essence = 1500}},
            {5, new GemFee(){rate = 1f, essence = 3000}},
            {6, new GemFee(){rate = 0.8f, essence = 5000, nep = 300}},
            {7, new GemFee(){rate = 0.65f, essence = 7500, nep = 500}},
            {8, new GemFee(){rate = 0.5f, essence = 10000, nep = 1000}},
        };

        /// <summary>
        /// The getter replaces every ## in the stored text with gemValue wrapped in the markup
        /// shown, while the setter stores raw text. A null _gemInfo makes the getter throw
        /// NullReferenceException.
        /// </summary>
        public string gemInfo
        {
            get
            {
                return _gemInfo.Replace("##", "[a3ff3a]" + gemValue.ToString() + "[-]");
            }

            set
            {
                _gemInfo = value;
            }
        }

        public bool IsUsing
        {
            get
            {
                return installed > 0;
            }
        }

        public bool IsSkillGem
        {
            get
            {
                return gemSlot >= 3 && gemSlot <= 6;
            }
        }

        public GemSlotType slotType
        {
            get
            {
                return (GemSlotType)gemSlot;
            }
        }

        public GemValueType valueType
        {
            get
            {
                return (GemValueType)gemStatKind;
            }
        }

        public int DisplayAmount
        {
            get{
                return amount + deltaAmount;
            }
        }

        /// <summary>
        /// Reads the per-level entry built by CalculateGemUsedSlot, which counts unused gems of
        /// that level across every gemNum. An installed gem needs 4 of them and a loose one needs
        /// 5. A level-8 gem is never upgradable.
        /// </summary>
        public bool Upgradable
        {
            get
            {
                return gemLevel < 8 &&
                    InventoryData.Inventory.inventoryGemSummaryObject != null && InventoryData.Inventory.inventoryGemSummaryObject.ContainsKey(gemLevel) &&
                    InventoryData.Inventory.inventoryGemSummaryObject[gemLevel].amount >= (IsUsing ? 4 : 5);
            }
        }

        /// <summary>
        /// Places null entries after all gems, then orders by gemNum and then gemLevel, both
        /// ascending, so it can be passed to List.Sort.
        /// </summary>
        public static int Compare(Gem x, Gem y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;

                return 1;
            }
            else
            {
                if (y == null)
                {
                    if (x == null)
                        return 0;

                    return -1;
                }
                else
                {
                    return x.gemNum != y.gemNum ? x.gemNum.CompareTo(y.gemNum) : x.gemLevel.CompareTo(y.gemLevel);
                }
            }
        }

        public int CompareTo(Gem y)
        {
            return Gem.Compare(this, y);
        }
    }

    public class GemFee
    {
        public int essence;
        public int nep;
        public float rate;
    }
	
	public class Inventory
	{
		public int playerNum;
		public List<Monster> monsters;
		public List<Bait> baits;
		public List<Gem> playerGems;
        public Dictionary<string, Gem> gemList;
        public int gemUsedSlot;
        /// <summary>
        /// Rebuilt by CalculateGemUsedSlot and holds two kinds of entries. Per-level totals are
        /// keyed by gemLevel alone and leave baseGem null. Stacks of up to 10 gems are keyed by
        /// gemNum*100000 + gemLevel + stackIndex*100.
        /// </summary>
        public Dictionary<int, InventoryGemSummary> inventoryGemSummaryObject;

        public class InventoryGemSummary
        {
            public int no;
            public int level;
            public int amount;
            public Gem baseGem; //no, level
            public bool istempGem; //temp gem
        }

        public List<Monster> GetDeck(DeckType deckType)
        {
            return monsters.FindAll((m) => m.isBelongTo(deckType));
        }

        /// <summary>
        /// Applies each non-null part of the change set per list, in the order insert, modify,
        /// delete. Inserts are appended without a duplicate check. An item that is both inserted
        /// and listed for deletion in the same call ends up removed.
        /// </summary>
        public void Sync(ResultModifyContainer data)
        {
            if (data.insertMonsters != null)
                monsters.AddRange(data.insertMonsters);

            if (data.modifyMonsters != null)
            {
                foreach (Monster monster in data.modifyMonsters)
                {
                    // A modified entry replaces the stored object with the same id. A modified
                    // entry with no matching id is dropped rather than added.
                    int find = monsters.FindIndex((m) => m.playerMonsterNum == monster.playerMonsterNum);
                    if (find >= 0)
                        monsters[find] = monster;
                }
            }

            if (data.deleteMonsterNums != null)
                monsters.RemoveAll((m) => data.deleteMonsterNums.Contains(m.playerMonsterNum));

            if (data.insertBaits != null)
                baits.AddRange(data.insertBaits);

            if (data.modifyBaits != null)
            {
                foreach (Bait bait in data.modifyBaits)
                {
                    int find = baits.FindIndex((b) => b.baitNum == bait.baitNum);
                    if (find >= 0)
                        baits[find] = bait;
                }
            }

            if (data.deleteBaitNums != null)
                baits.RemoveAll((b) => data.deleteBaitNums.Contains(b.baitNum)); 

            if (data.insertGems != null)
                playerGems.AddRange(data.insertGems);

            if (data.modifyGems != null)
            {
                foreach (Gem gem in data.modifyGems)
                {
                    int find = playerGems.FindIndex((g) => g.playerGemNum == gem.playerGemNum);
                    if (find >= 0)
                        playerGems[find] = gem;
                }
            }

            if (data.deleteGemNums != null)
                playerGems.RemoveAll((g) => data.deleteGemNums.Contains(g.playerGemNum));

            CalculateGemUsedSlot();
        }

        /// <summary>
        /// Recomputes the summary before comparing. It is true only when used slots exceed
        /// gemInventorySlot, so equal counts still report not full.
        /// </summary>
        public bool IsGemInventoryFull
        {
            get
            {
                var player = Zenrilin.Util.SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                CalculateGemUsedSlot();//재계산
                return gemUsedSlot > player.gemInventorySlot;
            }
        }

        /// <summary>
        /// Unlike the gem check, this becomes true as soon as the monster count reaches
        /// inventorySlot.
        /// </summary>
        public bool IsMonsterInventoryFull
        {
            get
            {
                var player = Zenrilin.Util.SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                return monsters.Count >= player.inventorySlot;
            }
        }

        /// <summary>
        /// True when no monster could still be added to the last used combat deck. Example:
        /// maxDeckCost 50 and a deck costing 42 leave 8, so any free monster, or any combat monster
        /// outside this deck, costing at most 8 makes it false.
        /// </summary>
        public bool isFullCombatDeck
        {
            get
            {
                var player = Zenrilin.Util.SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                // A lastUseCombatDeckNum of 0 or less falls back to deck 1.
                DeckType lastUseCombatDeck = (DeckType)(player.lastUseCombatDeckNum > 0 ? player.lastUseCombatDeckNum : 1);
                var currentDeck = GetDeck(lastUseCombatDeck);
                var cost = 0;
                currentDeck.ForEach(m => cost += m.deckCost);

                var remainCost = player.maxDeckCost - cost;
                var freeMonsterList = monsters.FindAll(m => m.deckCost <= remainCost &&
                                                            (m.isFreeMonster ||
                                                             (m.isCombatMonster && !m.isBelongTo(lastUseCombatDeck))));
               
                return freeMonsterList.Count <= 0;
            }
        }

	    /// <summary>
	    /// Returns the first unused gem, in list order, that matches kind and level and whose
	    /// playerGemNum is not in exclude, or null. Calling it repeatedly while adding each result
	    /// to exclude collects distinct gems.
	    /// </summary>
	    public Gem FindAGem(int gemNo, int gemLevel, List<long> exclude = null)
        {
            return playerGems.Find((g) => g.gemNum == gemNo && g.gemLevel == gemLevel && !g.IsUsing && (exclude == null || !exclude.Contains(g.playerGemNum)));
        }

	    /// <summary>
	    /// Keeps the first amount matches in list order and may return fewer. An amount of 0 gives
	    /// an empty list, and a negative amount makes RemoveRange throw
	    /// ArgumentOutOfRangeException.
	    /// </summary>
	    public List<Gem> FindGems(int gemNo, int gemLevel, int amount)
	    {
            List<Gem> lst = playerGems.FindAll((g) => g.gemNum == gemNo && g.gemLevel == gemLevel && !g.IsUsing);

            if (lst.Count > amount)
                lst.RemoveRange(amount, lst.Count - amount);
            
            return lst;
	    }
       
        public void CalculateGemUsedSlot()
        {
            if(inventoryGemSummaryObject == null )
                inventoryGemSummaryObject = new Dictionary<int, InventoryGemSummary>();

            inventoryGemSummaryObject.Clear();

            // gradeColumnNo separates gem kinds in the combined key, and matchColumnNo steps to
            // the next stack of the same kind and level. amount_reminder_temp maps each base key
            // to its current stack index.
            int gemNum_gemLevelo_temp; int gradeColumnNo = 100000; int matchColumnNo = 100;
            Dictionary<int, int> amount_reminder_temp = new Dictionary<int, int>();
           

            if(playerGems != null)
            {
                foreach(Gem playerGem in playerGems)
                {
                    if (playerGem == null)
                    { continue; }
                    if (playerGem.IsUsing)
                    { continue; }

                    // Example: 23 unused gems of gemNum 7 at level 3 share base key 700003 and
                    // fill stacks 700003, 700103 and 700203 with 10, 10 and 3.
                    gemNum_gemLevelo_temp = (playerGem.gemNum * gradeColumnNo) + (playerGem.gemLevel);
                    int matchCount = (amount_reminder_temp.ContainsKey(gemNum_gemLevelo_temp))?  amount_reminder_temp[gemNum_gemLevelo_temp] : 0;
                    int matchMonsterNum = gemNum_gemLevelo_temp + (matchCount * matchColumnNo);

                    if (inventoryGemSummaryObject.ContainsKey(matchMonsterNum) == true)
                    {
                        inventoryGemSummaryObject[matchMonsterNum].amount++;
                        inventoryGemSummaryObject[matchMonsterNum].baseGem = playerGem;

                        // When a stack reaches 10 the stack index advances, so the next gem of
                        // that kind and level opens a new entry.
                        if(inventoryGemSummaryObject[matchMonsterNum].amount >= 10)
                        {
                            if (amount_reminder_temp.ContainsKey(gemNum_gemLevelo_temp))
                                amount_reminder_temp[gemNum_gemLevelo_temp]++;
                            else
                                amount_reminder_temp.Add(gemNum_gemLevelo_temp, 1);
                        }

                    }
                    else
                    {
                        inventoryGemSummaryObject.Add(matchMonsterNum, new InventoryGemSummary() { no = playerGem.gemNum, level = playerGem.gemLevel, amount = 1, baseGem = playerGem });
                        if (!amount_reminder_temp.ContainsKey(gemNum_gemLevelo_temp))
                            amount_reminder_temp.Add(gemNum_gemLevelo_temp, 0);
                    }
                    // Every unused gem is also added to its level-only total, which Upgradable
                    // reads. In the example above, key 3 gains 23.
                    int SortGemLevelNum = playerGem.gemLevel;
                    if (inventoryGemSummaryObject.ContainsKey(SortGemLevelNum) == true)
                    {   
                        inventoryGemSummaryObject[SortGemLevelNum].amount++;
                    }
                    else
                    {
                        inventoryGemSummaryObject.Add(SortGemLevelNum, new InventoryGemSummary() { level = playerGem.gemLevel, amount = 1 });
                    }                          
                   
                }
                //ReCalculate 인벤 전체 잼 사용중인거 빼고 전체 갯수 10개 묶음 몇개나 되는지 체크는 로직
                int tempUsed = 0;
                float valueOfGemsOnAMonsterPortrait = 10;
                foreach (KeyValuePair<int, InventoryGemSummary> iter in inventoryGemSummaryObject)
                {
                    if (iter.Value.baseGem == null)
                    { continue; }

                    // Each stack adds ceil(amount / 10) slots. Since stacks stop at 10, each adds
                    // one, so the example above uses 3 slots.
                    tempUsed += Mathf.CeilToInt(iter.Value.amount / valueOfGemsOnAMonsterPortrait);
                } //foreach invenSummary

                gemUsedSlot = tempUsed;
            }
            else
            {
                gemUsedSlot = 0;

            } // if playerGems != null
        }
	}
}
