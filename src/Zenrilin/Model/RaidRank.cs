using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// 라이드 순위
	/// </summary>
	public class RaidRank
	{
		/// <summary>
		/// 라이드 순위
		/// </summary>
		public long rank;

		/// <summary>
		/// 몬스터에게 입힌 데미지 백분률
		/// </summary>
		public double persent;

		/// <summary>
		/// 최고 데미지, 최소 데미지, 10% 최소치 데미지
		/// </summary>
		public List<int> cutLineDamages;
	}
}
