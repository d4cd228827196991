using System;

namespace Zenrilin.Model
{
	/// <summary>
	/// One phase of an enemy's fight: attack or defence, how its pads come, for how long.
	/// </summary>
	public class MonsterPhaseData
	{
		public string phaseType;
		public string combatType;
		public double phaseTime;				// seconds
		public double phaseInterval;			// seconds between pads

		public Phase GetPhaseType()
		{
			return (Phase)Enum.Parse(typeof(Phase), phaseType, true);
		}

		public CombatType GetCombatType()
		{
			return (CombatType)Enum.Parse(typeof(CombatType), combatType, true);
		}
	}
}
