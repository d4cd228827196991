using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class PlayerDailyMission
	{
		/// <summary>
		/// 플레이어 일일 미션 번호
		/// </summary>
		public object num;
		
		/// <summary>
		/// num is kept as object because the JSON number may arrive as int or long. Convert.ToInt64
		/// accepts both and returns 0 for null.
		/// </summary>
		public long longNum { 
			get { 
				return System.Convert.ToInt64(num); 
			} 
		}
		
		/// <summary>
		/// 일일 미션 마스터 데이타 번호
		/// </summary>
		public short missionId;
		
		/// <summary>
		/// 달성 상태
		/// </summary>
		public MissionStatus status;
		
		/// <summary>
		/// 번식(BREED), 전투(COMBAT)
		/// </summary>
		public MissionType type;

		/// <summary>
		/// 일일 미션 표시 구분
		/// </summary>
		public MissionDisplyType displayType;
		
		/// <summary>
		/// 일일 미션 이름
		/// </summary>
		public string name;
		
		/// <summary>
		/// 일일 미션 설명
		/// </summary>
		public string description;
		
		/// <summary>
		/// 일일 미션 포인트
		/// </summary>
		public short rewardPoint;
		
		/// <summary>
		/// 목표 번식/전투 수
		/// </summary>
		public short performCount;
		
		/// <summary>
		/// 현재 번식/전투 수
		/// </summary>
		public short clearCount;
		
		/// <summary>
		/// 전투 미션 타입 (PERFECT, NPC, COLOR, EVENT, COMBAT_COUNT, TIME, SKILL, HIGH_SCORE)
		/// </summary>
		public StructWrapper<CombatDailyMissionType> combatDailyMissionType;
		
		/// <summary>
		/// 아이콘 이미지번호
		/// </summary>
		public int iconNum;
		
		/// <summary>
		/// 테마번호
		/// </summary>
		public int themeNum;
		
		/// <summary>
		/// 스테이지 번호
		/// </summary>
		public int stageNum;
		
		/// <summary>
		/// 미션 대상 몬스터 리스트 (최대 3마리)
		/// </summary>
		public List<MonsterCollectionData> missionMonsters;
		
		/// <summary>
		/// 클리어시 지급되는 미끼
		/// </summary>
		public Bait bait;
	}
}
