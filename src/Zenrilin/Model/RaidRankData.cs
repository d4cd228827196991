namespace Zenrilin.Model
{
	/// <summary>
	/// One entry in a raid ranking list.
	/// </summary>
	public class RaidRankData
	{
		/// <summary>
		/// 플레이어이름
		/// </summary>
		public string nickname;
		
		/// <summary>
		/// 플레이어 번호
		/// </summary>
		public long playerNum;
		
		/// <summary>
		/// 라이드 진행상황
		/// </summary>
		public int raidStatusNum;
		
		/// <summary>
		/// 입힌 데미지
		/// </summary>
		public long totalDamage;
		
		/// <summary>
		/// 참여횟수
		/// </summary>
		public int joinCount;
	}
}
