/*
 * Holds a clear flag, gained and bonus XP arrays, level-up figures, monsters, new flags and both
 * combat records.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class StageEndResult
	{
		public bool cleared;
		public int[] gainedXp;
		public int[] bonusXp;
		public bool levelup;
		public int levelupRequiredXp;
		public int levelupResultXp;
		public List<Monster> monsters;
		public bool[] newFlags;
		public BestCombatRecord bestCombatRecord;
		public PlayerCombatRecord playerCombatRecord;
	}
}
