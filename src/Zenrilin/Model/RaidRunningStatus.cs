namespace Zenrilin.Model
{
	/// <summary>
	/// damage and healHp are combined with monsterHp in RaidInfo.GetVerticalIndex.
	/// </summary>
	public class RaidRunningStatus
	{
		/// <summary>
		/// 진행상황 번호
		/// </summary>
		public int statusNum;
		
		/// <summary>
		/// 몬스터 번호
		/// </summary>
		public int monsterNum;
		
		/// <summary>
		/// 몬스터 HP
		/// </summary>
		public long monsterHp;
		
		/// <summary>
		/// 몬스터 AP
		/// </summary>
		public int monsterAp;
		
		/// <summary>
		/// 참여 인원
		/// </summary>
		public int joinCount;

		/// <summary>
		/// 유저가 입힌 데미지 합
		/// </summary>
		public int damage;

		/// <summary>
		/// 누적 회복량
		/// </summary>
		public int healHp;

		/// <summary>
		/// 조우 진행 상황
		/// </summary>
		public RaidStatus raidStatus;

		/// <summary>
		/// 전투 결과(몬스터 쓰러짐 여부) 
		/// </summary>
		public RaidResultStatus resultStatus;
	}
}
