using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// A bait in the bait shop with the packs it is sold in and the amount the player owns.
	/// </summary>
	public class BaitProduct
	{
		public int baitNum;
		public BaitType BaitType;
		public string baitName;
		public string baitDescription;
		public int amount;
		public bool shopBait;
		public BaitShowType baitShowType;
		public List<Product> products;
		public MonsterCollectionData effectiveMonster;
		public List<ThemeStageInfo> effectiveStages;
	}
}
