using System;
using System.Collections.Generic;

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
		public double phaseInterval;			// seconds before the next phase
		public double ticInterval;				// seconds between two tics (new pads)
		public double padTime;					// seconds a pad can be touched
		public int minConcurrentPad;
		public int maxConcurrentPad;
		public int maxShowPad;					// pads a pattern shows at once
		public List<int> specialPads;			// special pad ids that may come up (PadType values)
		public double specialPadRate;			// chance that a new pad is one of them
		public int maxSpecialPad3PopCount;		// amoebas in the phase
		public int maxSpecialPad5PopCount;		// moving pads in the phase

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
