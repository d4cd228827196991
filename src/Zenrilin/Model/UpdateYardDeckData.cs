using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// A yard deck to save, posted as JSON: the yard, its monsters and, for the bait yard, the
	/// lure it produces.
	/// </summary>
	public class UpdateYardDeckData
	{
		public YardType yardType;
		public List<long> playerMonsterNums;
		public int baitNum;
	}
}
