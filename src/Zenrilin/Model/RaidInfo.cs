using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Raid state received from the server. Most nested objects can be absent, and GetVerticalIndex
	/// checks raidRunningStatus for null.
	/// </summary>
	public class RaidInfo
	{
		/// <summary>
		/// 현재 조우의2 진행중인 플레이어 수
		/// </summary>
		public int activeUserCount;
		
		/// <summary>
		/// 조우의2 재도전 1 단계 스테이지에서 필요한 조우의2 진행중인 플레이어 수
		/// </summary>
		public int demandJoinCount;
		
		/// <summary>
		/// 라이드 참여중인 현존하는 플레이어 수
		/// </summary>
		public int nowJoinCount;
		
		/// <summary>
		/// 조우의2 마감 시간
		/// </summary>
		public long leftSeconds;
		
		/// <summary>
		/// 네프 기부 포인트
		/// </summary>
		public int nepPoint;
		
		/// <summary>
		/// 조우의2 완료 횟수
		/// </summary>
		public int compCount;
		
		/// <summary>
		/// 서버 시간
		/// </summary>
		public long serverTime;
		
		/// <summary>
		/// 액티브스킬을 활성화 했는지 여부
		/// </summary>
		public bool activeSkill;
		
		/// <summary>
		/// 조우의2 활성화 여부
		/// </summary>
		public bool enable;

		public RaidActiveSkill raidActiveSkill;
		
		/// <summary>
		/// 라이드 진행 상황
		/// </summary>
		public RaidRunningStatus raidRunningStatus;
		
		/// <summary>
		/// 플레이어 라이드 히스토리
		/// </summary>
		public PlayerRaidHistory playerRaidHistory;
		
		/// <summary>
		/// 지난 조우 몬스터 정보
		/// </summary>
		public RaidMonster raidMonster;
		
		/// <summary>
		/// 라이드 서포터의 경험치 보정
		/// </summary>
		public RaidFriendBonus friendBonus;
		
		/// <summary>
		/// 완료별 조우 보상 표시 정보
		/// </summary>
		public List<RaidRewardComtable> comTable;
		
		/// <summary>
		/// 조우의2 라이드 랭킹
		/// </summary>
		public RaidRank raidRank;
		
		/// <summary>
		/// 참여 기회 소비(무료참여) 잔여 횟수
		/// </summary>
		public int leftLastFreeJoin;
		
		/// <summary>
		/// 네프 기부 포인트 목록
		/// </summary>
		public List<int> payNepList;
		
		/// <summary>
		/// 라이드별 구입 참여 횟수
		/// </summary>
		public int paidTryCount;
		
		/// <summary>
		/// 조우 히스토리
		/// </summary>
		public List<PlayerRaidHistory> raidHistories;
		
		/// <summary>
		/// 마지막으로 쓰러트린 몬스터 번호
		/// </summary>
		public int lastNum;
		
		/// <summary>
		/// 마지막 조우 레벨
		/// </summary>
		public int lastLevel;
		
		/// <summary>
		/// 마지막으로 쓰러트린 몬스터 종류
		/// </summary>
		public string lastKind;
		
		/// <summary>
		/// 마지막 조우 몬스터
		/// </summary>
		public MonsterCollectionData lastMonster;
		
		/// <summary>
		/// 라이드 랭킹 20위 보상
		/// </summary>
		public RaidRankRewardInfo raidRankReward;
		
		public FriendSearch firstPlayerInfo;
		public FriendSearch lastAttakPlayerInfo;
		
		/// <summary>
		/// 최하단 몬스터 이미지&크롭영역 표시 속성 설정
		/// </summary>
		public int GetVerticalIndex() {
			
			if(raidRunningStatus == null) return (int)RaidVerticalIndex.DEFAULT;
			
			// Remaining ratio = (monsterHp - damage + healHp) / monsterHp. For example, 1000 HP
			// with 700 damage and no healing gives 0.3, which is HALF.
			float hpRatio = (float)(raidRunningStatus.monsterHp - raidRunningStatus.damage + raidRunningStatus.healHp) / (float)raidRunningStatus.monsterHp;
			// Only an exact 0 gives OVER. Ratios above 0 up to 0.1, ratios above 1, and the NaN or
			// infinity from a zero monsterHp all fall through to DEFAULT.
			if(hpRatio == 0f) {
				return (int)RaidVerticalIndex.OVER;
			} else if(0.1f < hpRatio && hpRatio <= 0.5f) {
				return (int)RaidVerticalIndex.HALF;
			} else if(0.5f < hpRatio && hpRatio <= 1f) {
				return (int)RaidVerticalIndex.ON;
			} else {
				return (int)RaidVerticalIndex.DEFAULT;
			}
		}
		
		/// <summary>
		/// Ranks 1 to 100 map to reward brackets, for example rank 7 maps to SIX_TEN. Any rank
		/// outside 1 to 100 returns the FIRST index.
		/// </summary>
		public int GetRankIndex(long rank) {
			if(rank > 0 && rank < 101) {
				if(rank == 1) {
					return (int)RankRewardSection.FIRST;
				} else if(2 <= rank && rank <= 5) {
					return (int)RankRewardSection.TWO_FIVE;
				} else if(6 <= rank && rank <= 10) {
					return (int)RankRewardSection.SIX_TEN;
				} else if(11 <= rank && rank <= 20) {
					return (int)RankRewardSection.ELEVEN_TWENTY;
				} else if(21 <= rank && rank <= 30) {
					return (int)RankRewardSection.TWENTYONE_THIRTY;
				} else if(31 <= rank && rank <= 50) {
					return (int)RankRewardSection.TWENTYONE_TEN;
				} else if(51 <= rank && rank <= 75) {
					return (int)RankRewardSection.FIFTYONE_SEVENTY_FIVE;
				} else if(76 <= rank && rank <= 100) {
					return (int)RankRewardSection.SEVENTY_SIX_HUNDRED;
				}
			}
			return (int)RankRewardSection.FIRST;
		}
	}
}
