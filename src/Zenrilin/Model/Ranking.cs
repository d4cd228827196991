using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Ranking list together with the player's own ranking state.
	/// </summary>
	public class RankingContainer
	{
		/// <summary>
		/// 랭킹 목록
		/// </summary>
		public List<Ranking> rankings;
		
		/// <summary>
		/// 이번 주 잔여 가능 플레이 횟수
		/// </summary>
		public int possiblePlayCount;
		
		/// <summary>
		/// 랭킹 게임 최대 플레이 가능 횟수
		/// </summary>
		public int maxPlayCount;
		
		/// <summary>
		/// 나의 순위
		/// </summary>
		public int myRank;
		
		/// <summary>
		/// 나의 랭크 타입
		/// </summary>
		public RankType myRankType;
		
		/// <summary>
		/// 나의 랭킹 게임 플레이 점수
		/// </summary>
		public int scrore;
		
		/// <summary>
		/// 나의 랭킹 게임 도달 레벨
		/// </summary>
		public short level;
		
		/// <summary>
		/// 예상 획득 에센스량
		/// </summary>
		public int predictRewardEssence;
		
		/// <summary>
		/// 나의 랭킹 게임 플레이시간
		/// </summary>
		public double playTime;
		
		/// <summary>
		/// 전투 가능 플래그
		/// </summary>
		public bool possibleCombat;
	}
	
	/// <summary>
	/// One row in a ranking list.
	/// </summary>
	public class Ranking
	{
		/// <summary>
		/// 플레이어 번호
		/// </summary>
		public int playerNum;
		
		/// <summary>
		/// 플레이어 이름
		/// </summary>
		public string nickname;
		
		/// <summary>
		/// 순위
		/// </summary>
		public int rank;
		
		/// <summary>
		/// 랭킹 게임 플레이 점수
		/// </summary>
		public int score;
		
		/// <summary>
		/// 랭킹 게임 도달 레벨
		/// </summary>
		public short level;
		
		/// <summary>
		/// 랭킹 게임 플레이시간
		/// </summary>
		public double playTime;
		
		/// <summary>
		/// 생성 일시
		/// </summary>
		public long createDtm;
		
		/// <summary>
		/// 부활 횟수
		/// </summary>
		public int reviveCount;
	}
}
