/*
 * Home screen response models: daily reward progress, notices, and event and alert flags. Two Home
 * setters copy deserialized values into the static StageProgress, so reading a Home response
 * changes shared stage progress as a side effect.
 */
using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class PlayerDailyReward
	{
		public short dayCount;
		public short breakDayCount;
		public string rewardType;
		public DailyRewardDetail todayReward;
		public DailyRewardDetail tomorrowReward;
		public DailyRewardDetail accumulateReward;
		public List<PlayerDailyRewardInfo> dailyRewardList;

        /// <summary>
        /// Parses rewardType by exact enum name on every read. A null value throws
        /// ArgumentNullException and an unknown name throws ArgumentException.
        /// </summary>
        public DailyRewardType RewardType { get { return (DailyRewardType)Enum.Parse(typeof(DailyRewardType), rewardType); } }
	}
	
	public class PlayerDailyRewardInfo
	{
		public int day;
		public MoneyType rewardMoneyType;
		public int amount;
	}
	
	public class DailyRewardDetail
	{
		public string moneyType;
		public int amount;
		public MonsterCollectionData monster;

        /// <summary>
        /// Parses on each read like RewardType does, so a missing moneyType throws instead of
        /// returning a default.
        /// </summary>
        public MoneyType MoneyType { get { return (MoneyType)Enum.Parse(typeof(MoneyType), moneyType); } }
	}
	
	public class Home
	{
		public PlayerDailyReward playerDailyReward;
		public List<Notice> notices;
        public bool newNotice;
        public bool newMonster;
		public bool gatcharEvent;
		public bool shopEvent;
		public bool themeEvent;
		public short remainDailyMissionCount;
		public bool newCollectionMonster;
		public bool newArrivalMail;
        public bool emergencyDailyMission;

        public bool yardFull;

		
		private Theme _playableTheme;
		private short _stageNum;
		
		public Theme playableTheme // serialization
		{
			get
			{
				return _playableTheme;
			}
			// StageProgress is updated before the backing field, and value.themeNum dereferences
			// value. A null theme therefore throws NullReferenceException after
			// StageProgress.theme has already been set to null, and leaves _playableTheme
			// unchanged.
			set
			{
				StageProgress.theme = value;
				StageProgress.themeNum = value.themeNum;
				_playableTheme = value;
			}
		}
		
		public short stageNum // serialization
		{
		    get
            {
                return _stageNum;
            }
            // Copies the stage number into StageProgress.stageNum in the same way playableTheme
            // copies its theme.
            set
            {
                _stageNum = value;
                StageProgress.stageNum = value;
            }
		}

        public bool newRecommenderCompensation;     //친구추천 보상 알림

        public bool approchAchievement;
        public bool onTimeEventReward;
        public int essenceDungeonPlayCount;
        public int essenceDungeonPlayMaxCount;
        public TowerInTheSkyInformation hole;
        public bool tierUpComplete;
        public bool reviveEnable;
        public List<int> reviveCost;
        public bool reincarnation;
        public List<GatcharResult> luckyChances;
        public PlayerScoreContainer combatPowerList;
        public int sendedGatchar;
        public RaidStatus raidStatus;
	}
	
	public class MonsterDeck
	{
		public DeckType deckType;
		public short deckNum;
	}
}
