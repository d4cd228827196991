using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
    /// <summary>
    /// Splits achievements by state: cleared ones in one list, those not yet cleared in the other.
    /// </summary>
    public class AchievementInfo
    {
        public List<Achievement> clearedAchievements;       // Clear된 업적
        public List<Achievement> unClearedAchievements;     // ClearAchievements 이전 업적.
    }
    
    public class Achievement
    {
        public short num;                                   // 업적 번호
        public string rewardMoneyType;                      // 보상 머니 종류
        public int rewardAmount;                            // 보상 머니 금액
        public short clearedCount;                          // 클리어수
        /// <summary>
        /// Unlike clearedCount, this total keeps growing when a level is reached and does not drive
        /// the achievement level.
        /// </summary>
        public short accumulateCount;                       // 누적 클리어수(업적 등급을 갱신하지 않는 단순 누적 수)
        public short level;                                 // 업적 등급
        public bool achieved;                               // 업적 달성 여부
        public bool almostComplete;                         // 등급 달성에 필요한 업적 수 완료
        public List<AchievementDetail> achievementDetails;  // 업적 상세 등급 리스트
        public string viewType;                             // 업적 화면 Type
        public string name;                                 // 업적 이름
        public string description;                          // 업적 설명
        public short iconNum;                               // 업적 아이콘 번호

        public MoneyType RewardMoneyType
        {
            get
            {
                // Enum.Parse throws if rewardMoneyType is null, empty or not a MoneyType name; the
                // property parses on every read and never caches.
                return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType);
            }
        }

        public AchievementViewType ViewType
        {
            get
            {
                // The server string must exactly match an AchievementViewType member name, since
                // the match is case-sensitive; null or an unknown name throws instead of falling
                // back.
                return (AchievementViewType)Enum.Parse(typeof(AchievementViewType), viewType);
            }
        }
    }

    public enum AchievementViewType
    {
        MYHOME,
        MONSTER_CAPTURE,
        THEME,
        CHAMPIONSHIP,
        COMBAT,
        GEM,
        ETCETERA,
        SINGLE_ONCE,
        MULTIPLE
    }

    public class AchievementDetail
    {
        public short num;                                   // 업적 번호
        public short level;                                 // 업적 등급
        public short clearCount;                            // 업적 등급 달성에 필요한 클리어수
        public string rewardMoneyType;                      // 업적 등급 달성시 보상 머니 종류
        public int rewardAmount;                            // 업적 등급 달성시 보상 머니 금액
        public bool achieved;                               // 업적 등급 달성 유무

        public MoneyType RewardMoneyType
        {
            get
            {
                // Throws on null or unknown names, the same as Achievement.RewardMoneyType.
                return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType);
            }
        }
    }

    /// <summary>
    /// Reward for a reached achievement level that the player has not yet confirmed; rewardNum
    /// identifies the reward itself, achievementNum the achievement.
    /// </summary>
    public class UnConfirmAchievement
    {
        public int rewardNum;
        public short achievementNum;        // 업적 번호
        public string rewardMoneyType;      // 업적 등급 달성시 보상 머니 종류
        public int rewardAmount;            // 업적 등급 달성시 보상 머니 금액
        public short level;
        public string name;

        public MoneyType RewardMoneyType
        {
            get
            {
                // Parsed on every read; an unknown money name throws.
                return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType);
            }
        }
    }
}
