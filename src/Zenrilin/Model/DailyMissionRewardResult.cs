using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Result of claiming daily mission rewards.
	/// </summary>
	public class DailyMissionRewardResult
	{
		public List<DailyMissionReward> dailyMissionRewards;
		
		/// <summary>
		/// 일일 미션 등급
		/// </summary>
		public short missionGrade;
		
		/// <summary>
		/// 해당 등급 최대 미션 포인트
		/// </summary>
		public short maxRewardPoint;
		
		/// <summary>
		/// 미션 포인트
		/// </summary>
		public short rewardPoint;
		
		/// <summary>
		/// 대기 보상이 있는지 여부
		/// </summary>
		public bool prevGradeMission;

		/// <summary>
		/// 다음 단계 보상이 있는지 여부
		/// </summary>
		public bool nextGradeMission;
	}
}
