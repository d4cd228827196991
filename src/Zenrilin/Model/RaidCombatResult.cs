/*
 * Bundles a raid combat's CombatResultForApi with a checkSum string and integer fields.
 */
namespace Zenrilin.Model
{
	public class RaidCombatResult
	{
		public int last;
		public int num;
		public int id;
		public int width;
		public string checkSum;
		public CombatResultForApi combatResult;
	}
}
