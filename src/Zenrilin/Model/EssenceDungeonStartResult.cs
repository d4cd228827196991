using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// The server's answer when an essence dungeon starts. playNum is sent back with the combat
	/// result.
	/// </summary>
	public class EssenceDungeonStartResult
	{
		/// <summary>
		/// 플레이번호
		/// </summary>
		public long playNum;
		
		/// <summary>
		/// 등장몬스터들 번호
		/// </summary>
		public List<Enemy> enemies;
	}
}
