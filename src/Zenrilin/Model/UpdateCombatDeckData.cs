using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// A combat deck to save: its number and its monsters, posted as JSON.
	/// </summary>
	public class UpdateCombatDeckData
	{
		public int deckNum;
		public List<long> playerMonsterNums;
	}
}
