using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// A monster the player owns.
	/// </summary>
	public class Monster
	{
		/// <summary>The rarity scale of an older table: RareSilver is MonsterRarity.B.</summary>
		public enum RarityType { RareSilver = MonsterRarity.B }

		/// <summary>The grade scale of an older table: Silver is MonsterGrade.HERO.</summary>
		public enum EnhanceGradeType { Silver = MonsterGrade.HERO }

		/// <summary>The rarity scale of the roulette: EPIC is MonsterRarity.R4.</summary>
		public enum MONSTER_RARITY { EPIC = MonsterRarity.R4 }

		public long playerMonsterNum;
		public int monsterNum;
		public string monsterName;
		public string monsterStory;
		public string monsterRarity;
		public MonsterType monsterType;
		public MonsterGrade monsterGrade;
		public int level;
		public int maxLevelByGrade;
		public int levelXp;
		public int levelupRemainXp;
		public int levelupProgressRate;			// percent of the way to the next level
		public int sacrificeXp;					// experience this monster gives as grow feed
		public int deckCost;
		public bool awaken;
		public bool newCollected;
		public bool myMonster = true;
		public int lockSell;
		public int sellPrice;					// what a sale pays (TUNE)
		public long CreateDtm;
		public string imgUrl;
		public string awakenImgUrl;

		public bool growable;
		public bool upgradable;
		public bool mixable;
		public bool useUpgradeSource;			// may feed an upgrade of a monster of its rarity

		public MonsterStat monsterStat;			// with the installed gems
		public MonsterStat originMonsterStat;	// without gems
		public MonsterStat _gemEquipedStat;		// a screen's cached stat with gems, cleared to read anew

		public int combatSkillNum;
		public CombatSkill combatSkill;
		public List<CombatSkill> combatSkills;
		public int workerSkillNum;
		public WorkerSkill workerSkill;
		public List<WorkerSkill> workerSkills;

		public long gemFirst;					// playerGemNum of the gem in each slot; 0 when empty
		public long gemSecond;
		public long gemSkill;

		public List<MonsterDeck> monsterDecks;

		public MonsterRarity rarity
		{
			get { return string.IsNullOrEmpty(monsterRarity) ? MonsterRarity.UNKNOWN : (MonsterRarity)System.Enum.Parse(typeof(MonsterRarity), monsterRarity); }
		}

		public MonsterStat GetOriginMonsterStat()
		{
			return originMonsterStat ?? monsterStat;
		}

		public bool isBelongTo(DeckType deckType)
		{
			return monsterDecks != null && monsterDecks.Exists(d => d.deckType == deckType);
		}

		/// <summary>
		/// The monster's slot in that deck, counted from 1; 0 when it is not in it.
		/// </summary>
		public int GetSlotNumber(DeckType deckType)
		{
			MonsterDeck deck = monsterDecks == null ? null : monsterDecks.Find(d => d.deckType == deckType);
			return deck == null ? 0 : deck.deckNum;
		}

		public DeckType? FirstDeckType()
		{
			if (monsterDecks == null || monsterDecks.Count == 0)
				return null;
			return monsterDecks[0].deckType;
		}

		/// <summary>In one of the combat decks.</summary>
		public bool isCombatMonster
		{
			get { return monsterDecks != null && monsterDecks.Exists(d => d.deckType != DeckType.MAIN); }
		}

		/// <summary>In the main (yard) deck.</summary>
		public bool isYardMonster
		{
			get { return isBelongTo(DeckType.MAIN); }
		}

		/// <summary>In no deck.</summary>
		public bool isFreeMonster
		{
			get { return monsterDecks == null || monsterDecks.Count == 0; }
		}

		public Gem GetFirstGem() { return FindGem(gemFirst); }
		public Gem GetSecondGem() { return FindGem(gemSecond); }
		public Gem GetSkillGem() { return FindGem(gemSkill); }

		/// <summary>
		/// The gem in the slot of that order (0 first, 1 second, 2 skill), or the slot's kind when
		/// no gem is in it.
		/// </summary>
		public object GetGemByOrder(int order)
		{
			long num = order == 0 ? gemFirst : order == 1 ? gemSecond : gemSkill;
			Gem gem = FindGem(num);
			return gem != null ? (object)gem : GemSlotType.NONE;
		}

		static Gem FindGem(long playerGemNum)
		{
			if (playerGemNum <= 0 || InventoryData.Inventory == null || InventoryData.Inventory.playerGems == null)
				return null;
			return InventoryData.Inventory.playerGems.Find(g => g.playerGemNum == playerGemNum);
		}
	}
}
