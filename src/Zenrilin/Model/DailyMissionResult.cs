using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Server state for the daily mission screen.
	/// </summary>
	public class DailyMissionResult
	{
		/// <summary>
		/// 현재 시도하고 있는 일일 미션 정보
		/// </summary>
		public List<PlayerDailyMission> playerDailyMissions;

		/// <summary>
		/// 달성한 미션 포인트 등급
		/// </summary>
		public DailyMissionReward currentReward;

		/// <summary>
		/// 다음 미션 포인트 등급
		/// </summary>
		public DailyMissionReward nextReward;

		/// <summary>
		/// 보상 리스트 현재 미션 등급에 대한 리스트
		/// </summary>
		public List<DailyMissionReward> currentGradeRewards;	

		/// <summary>
		/// 등급업 했는지 여부
		/// </summary>
		public bool dailyMissionGradeUp;	
		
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
		/// 일일 미션 수
		/// </summary>
		public short missionCount;
		
		/// <summary>
		/// 일일 미션 남은 수
		/// </summary>
		public short remainMissionCount;
		
		/// <summary>
		/// 일일 미션 갱신 가격(현재 미션 등급에 대해서)
		/// </summary>
		public int refreshPrice;
	}
}
