// Stand-in for the game's server: the monster book. Its collection is every monster data.json
// names (the starting ones, the stages' enemies, the gacha's and the mix's), each marked captured
// when the player holds one of its kind; a stage's enemies also tell where they appear, and
// data.json's book names the awakened monsters and each one's lures.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public class BookData
	{
		public List<int> awaken;
		public Dictionary<string, List<BaitCollectionData>> baits;	// by monster number
	}

	public partial class Data
	{
		public BookData book;
	}

	public partial class World
	{
		void AddCollectionRoutes()
		{
			routes["/api/collection/list"] = c =>
			{
				CollectionInfo book = Collection(c.Player);
				book.monsters.ForEach(m => m.fighterStat = m.workerStat = null);
				return book;
			};
			routes["/api/collection/monster"] = c => Collection(c.Player).monsters.Find(m => m.monsterNum == c.Int("monsterNum")) ?? throw new ApiError(4401, "NO_MONSTER");
		}

		/// <summary>The book (its list leaves the stats out: the book asks for one monster's).</summary>
		CollectionInfo Collection(Account account)
		{
			var book = new List<MonsterCollectionData>();
			foreach (Monster m in data.monsters)
				Entry(book, m.monsterNum, m.monsterName, m.monsterStory, m.monsterRarity, m.monsterGrade, m.deckCost, m.monsterStat, m.combatSkill);
			foreach (var stage in data.enemies)
				foreach (Enemy e in stage.Value)
				{
					MonsterCollectionData entry = Entry(book, e.monsterNum, e.monsterName, e.monsterStory, e.monsterRarity.ToString(), e.monsterGrade, e.deckCost,
						new MonsterStat { hp = e.hp, attackPower = e.attackPower, criticalAttackRate = e.criticalAttackRate, criticalAttackFactor = e.criticalAttackFactor }, null);
					string[] at = stage.Key.Split('-');
					entry.appearThemes = entry.appearThemes ?? new List<ThemeStageInfo>();
					entry.appearThemes.Add(new ThemeStageInfo { themeNum = short.Parse(at[0]), stageNums = new List<short> { short.Parse(at[1]) } });
				}
			foreach (Monster m in data.gacha.monsters)
				Entry(book, m.monsterNum, m.monsterName, m.monsterStory, m.monsterRarity, m.monsterGrade, m.deckCost, m.monsterStat, m.combatSkill);
			foreach (Monster m in data.mixMonsters)
				Entry(book, m.monsterNum, m.monsterName, m.monsterStory, m.monsterRarity, m.monsterGrade, m.deckCost, m.monsterStat, m.combatSkill);

			int captured = 0;
			foreach (MonsterCollectionData entry in book)
			{
				// data.json's book: the awakened monsters and each monster's lures.
				List<BaitCollectionData> lures;
				entry.awaken = data.book.awaken.Contains(entry.monsterNum);
				if (data.book.baits.TryGetValue(entry.monsterNum.ToString(), out lures))
					entry.baits = Copy(lures);
				entry.owned = entry.captureFighterType = account.inventory.monsters.Exists(m => m.monsterNum == entry.monsterNum);
				if (entry.owned)
					captured++;
			}
			return new CollectionInfo { monsterCount = book.Count, captureMonsterCount = captured, monsters = book };
		}

		static MonsterCollectionData Entry(List<MonsterCollectionData> book, int num, string name, string story, string rarity, MonsterGrade grade, int cost, MonsterStat stat, CombatSkill skill)
		{
			MonsterCollectionData entry = book.Find(e => e.monsterNum == num);
			if (entry != null)
				return entry;
			entry = new MonsterCollectionData
			{
				monsterNum = (short)num, monsterName = name, monsterStory = story, monsterRarity = rarity, monsterGrade = grade, deckCost = (short)cost,
				fighterStat = stat, workerStat = stat, maxLevelFightStat = stat, maxLevelWorkerStat = stat,
				combatSkills = skill == null ? null : new List<CombatSkill> { skill }, baits = new List<BaitCollectionData>(),
			};
			book.Add(entry);
			return entry;
		}
	}
}
