using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// 라이드 시작 결과
	/// </summary>
	public class RaidStartResult
	{
		/// <summary>
		/// 플레이중인 라이드 결과
		/// </summary>
		public PlayerRaidHistory playerRaidHistory;

		/// <summary>
		/// 라이드 진행상황
		/// </summary>
		public RaidRunningStatus raidRunningStatus;

		/// <summary>
		/// 몬스터 정보
		/// </summary>
		public Enemy raidEnemy;
		
		/// <summary>
		/// 라이드 서포터 이름
		/// </summary>
		public List<string> friendsNames;
		
		/// <summary>
		/// 라이드 서포터 레벨
		/// </summary>
		public List<int> friendsLevel;
	}
}
