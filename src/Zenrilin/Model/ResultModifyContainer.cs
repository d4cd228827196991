using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// The changes to the inventory that an answer carries (modifyData); Inventory.Sync applies
	/// them.
	/// </summary>
	public class ResultModifyContainer
	{
		public List<Monster> insertMonsters;
		public List<Monster> modifyMonsters;
		public List<long> deleteMonsterNums;
		public List<Bait> insertBaits;
		public List<Bait> modifyBaits;
		public List<int> deleteBaitNums;
		public List<Gem> insertGems;
		public List<Gem> modifyGems;
		public List<long> deleteGemNums;
	}
}
