/*
 * Holds one bait's yard data as plain public fields with no behavior. It carries an effective
 * monster and three worker monster slots, each paired with collected and owned flags, along with
 * the affected themes, the production settings, the tier rules and the show type.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class YardBait
	{
		public int baitNum;
		public BaitType baitType;
		public string baitName;
		public string baitDescription;
		public int runHour;
		public int productionAmount;
		public int playerOwnedAmount;
		public bool effectiveMonsterCollected;
		public MonsterCollectionData effectiveMonster;
		public bool effectiveMonsterOwned;
		public bool firstWorkerMonsterCollected;
		public Monster firstWorkerMonster;
		public bool firstWorkerMonsterOwned;
		public bool secondWorkerMonsterCollected;
		public Monster secondWorkerMonster;
		public bool secondWorkerMonsterOwned;
		public bool thirdWorkerMonsterCollected;
		public Monster thirdWorkerMonster;
		public bool thirdWorkerMonsterOwned;
		public List<ThemeStageInfo> effectThemes;
		public bool doubleProduct;
		public bool possibleProduct;
		public int minTier;
		public BaitShowType baitShowType;
		public bool unlockTier;
	}
}
