using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// 라이드 랭킹 20위 이상 보상
	/// </summary>
	public class RaidRankRewardInfo
	{
		/// <summary>
		/// 마지막 유저 번호
		/// </summary>
		public long lastPlayerNum;
		
		/// <summary>
		/// 라이드 참여 기록
		/// </summary>
		public List<RaidRankData> rankDataList;
	}
}
