using System.Collections.Generic;

namespace Zenrilin.Model
{
    /// <summary>
    /// Each list holds reward tiers for one reward category, indexed by rank.
    /// </summary>
    public class ChampionshipRewards
    {
        public List<ChampionshipReward> baitComp; // 보상 리스트
        public List<ChampionshipReward> specialComp; // 보상 리스트
        public List<ChampionshipReward> gemComp; // 보상 리스트
        public List<ChampionshipReward> nepComp; // 보상 리스트
    }

    public class ChampionshipReward
    {
        public int themeNum;
        public int rank; // 순위

        /// <summary>
        /// The parallel lists below line up by index with compCountList; keep their lengths
        /// matched.
        /// </summary>
        public List<int> baitList; // 찌 리스트

        public List<int> monsterList; // 몬스터 보상 리스트
        public List<MonsterRarity> monsterRarityList; // 몬스터 레어리티 보상 리스트

        public List<int> gemNumList; // 젬(스톤) 리스트
        public List<int> gemLevelList; // 젬(스톤) 레벨 리스트

        public List<int> compCountList; // 보상 수
    }

    public class ChampionshipRecords
    {
        /// <summary>
        /// One entry per past championship finish.
        /// </summary>
        public List<int> ranks; // 순위 리스트

        public int joinCount;       // 전체 참여 횟수
        public int completeCount;   // 완료까지 진행한 횟수
    }
}
