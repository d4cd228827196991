namespace Zenrilin.Model
{
	/// <summary>
	/// A monster's combat and work stats.
	/// </summary>
	public class MonsterStat
	{
		public int hp;
		public int attackPower;
		public int diligency;
		public double criticalAttackRate;		// 0.05 is 5%
		public double criticalAttackFactor;		// damage multiplier of a critical hit
	}
}
