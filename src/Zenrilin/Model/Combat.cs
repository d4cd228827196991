namespace Zenrilin.Model
{
    /// <summary>
    /// 최고 기록 조회
    /// </summary>
    public class BestCombatRecord
    {
        public short stageNum; // 최고기록 조회 할 스테이지 번호
        public int playerNum; // 플레이어 번호
        public string nickname; // 닉네임
        public int bestScore; // 최고 기록
    }

    public class CombatDailyMission
    {
        public short missionId;                                                 // 미션 ID
        public short clearCount;                                                // 미션 클리어 현황
        /// <summary>
        /// Mission type is wrapped in StructWrapper rather than held as a plain enum value.
        /// </summary>
        public StructWrapper<CombatDailyMissionType> combatDailyMissionType;          // 랜덤 미션 종류
    }
}
