namespace Zenrilin.Model
{
	/// <summary>
	/// One reward tier of the daily mission grade.
	/// </summary>
	public class DailyMissionReward
	{
		/// <summary>
		/// 일일 미선 등급
		/// </summary>
		public short missionGrade;
		
		/// <summary>
		/// 필요한 미션 포인트
		/// </summary>
		public short requiredPoint;
		
		/// <summary>
		/// 몬스터 수량
		/// </summary>
		public short amount;
		
		/// <summary>
		/// 몬스터
		/// </summary>
		public MonsterCollectionData monster;
		
		/// <summary>
		/// 보상 지급 여부
		/// </summary>
		public bool reward;
	}
}
