namespace Zenrilin.Model
{
	/// <summary>
	/// 플레이어 지난 라이드 히스토리
	/// </summary>
	public class PlayerRaidHistory
	{
		/// <summary>
		/// 라이드별 상황 번호
		/// </summary>
		public int raidHistoryNum;

		/// <summary>
		/// 진행 상황 번호
		/// </summary>
		public int raidStatusNum;

		/// <summary>
		/// 플레이어 번호(유저번호)
		/// </summary>
		public int playerNum;

		/// <summary>
		/// 전체 피해량
		/// </summary>
		public int raidDamage;

		/// <summary>
		/// 라이드 참여 횟수(누적)
		/// </summary>
		public int joinCount;

		/// <summary>
		/// 라이드 진행 상황
		/// </summary>
		public RaidStatus raidStatus;
	}
}
