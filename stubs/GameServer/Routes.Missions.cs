// Stand-in for the game's server: daily missions and achievements. Each account is offered three
// of data.json's missions; taking one runs it (one take of the day), what a cleared stage or a
// fight's count brings that the mission asks for advances it, and at its target it is done for its
// points; a grade's reward those points reach is taken once (in NEP), and a refresh
// (for NEP) offers the next three. With all the grade's points the grade can go up. Each account
// counts what data.json's achievements count (captures, stage clears, a rally joined); each tier
// the count reaches pays its reward and is listed as unconfirmed until the client confirms the list.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public class MissionData
	{
		public List<PlayerDailyMission> missions;
		public short missionCount;
		public short maxRewardPoint;
		public int refreshPrice;
		public List<DailyMissionReward> rewards;
	}

	public partial class Data
	{
		public MissionData dailyMissions;
		public List<AchievementData> achievements;
	}

	/// <summary>data.json's achievement: what it counts (CAPTURE, CLEAR or RALLY) and its tiers.</summary>
	public class AchievementData : Achievement
	{
		public string counts;
	}

	public partial class Account
	{
		public List<PlayerDailyMission> missions;
		public short? missionsLeft;		// takes left today; none taken yet: data.json's count
		public short missionPoint;
		public short missionGrade = 1;
		public PlayerDailyMission missionDone;	// completed and not yet shown
		public int missionOffer;				// the next of data.json's missions to offer
		public HashSet<string> missionRewardsTaken = new HashSet<string>();	// by "grade-point"
		public Dictionary<short, int> achievementCounts = new Dictionary<short, int>();
		public List<UnConfirmAchievement> unconfirmed = new List<UnConfirmAchievement>();
		public List<UnConfirmAchievement> unconfirmedListed = new List<UnConfirmAchievement>();	// the last list the client got
	}

	public partial class World
	{
		long nextMissionNum = 1;
		int nextAchievementRewardNum = 1;

		void AddMissionRoutes()
		{
			routes["/api/daily/mission/list"] = c => Missions(c.Player);
			routes["/api/daily/mission/perform"] = c => TakeMission(c.Player, c.Longs("num")[0]);
			routes["/api/daily/mission/cancel"] = c => { MissionOf(c.Player, c.Longs("num")[0]).status = MissionStatus.RECEIVE; return true; };
			routes["/api/daily/mission/refresh"] = c =>
			{
				Pay(c, MoneyType.NEP, data.dailyMissions.refreshPrice);
				c.Player.missions = null;
				return Missions(c.Player);
			};
			routes["/api/daily/mission/upgrade"] = c =>
			{
				if (c.Player.missionPoint < data.dailyMissions.maxRewardPoint)
					throw new ApiError(4602, "COULDNT_UPGRADE");
				c.Player.missionGrade++;
				c.Player.missionPoint = 0;
				return Missions(c.Player);
			};
			routes["/api/daily/mission/reward/list"] = c => MissionRewards(c.Player, (short)c.Int("grade"));
			routes["/api/daily/mission/reward"] = c => TakeMissionReward(c.Player, c.Int("point"));
			routes["/api/daily/mission/complete"] = c => c.Player.missionDone;
			routes["/api/daily/mission/complete/confirm"] = c => { c.Player.missionDone = null; c.Player.player.needConfirmDailyMission = false; return true; };
			routes["/api/field/stage/play/daily/mission/perform"] = c => CountMission(c.Player, c.Int("id"), c.Int("count"));
			routes["/api/achievement/list"] = c => Achievements(c.Player);
			routes["/api/achievement/confirm/list"] = c => c.Player.unconfirmedListed = new List<UnConfirmAchievement>(c.Player.unconfirmed);
			routes["/api/achievement/confirm"] = c =>
			{
				// What the client was listed is confirmed; a tier reached since then waits for its own notice.
				c.Player.unconfirmed.RemoveAll(c.Player.unconfirmedListed.Contains);
				c.Player.player.needConfirmAchievement = c.Player.unconfirmed.Count > 0;
				return true;
			};
		}

		DailyMissionResult Missions(Account account)
		{
			if (account.missions == null)
			{
				account.missions = new List<PlayerDailyMission>();
				for (int i = 0; i < 3; i++)
				{
					PlayerDailyMission m = Copy(data.dailyMissions.missions[account.missionOffer++ % data.dailyMissions.missions.Count]);
					m.num = nextMissionNum++;
					account.missions.Add(m);
				}
			}
			List<DailyMissionReward> rewards = GradeRewards(account, account.missionGrade);
			return new DailyMissionResult
			{
				playerDailyMissions = account.missions,
				currentGradeRewards = rewards,
				currentReward = rewards.FindLast(r => r.requiredPoint <= account.missionPoint),
				nextReward = rewards.Find(r => r.requiredPoint > account.missionPoint),
				dailyMissionGradeUp = account.missionPoint >= data.dailyMissions.maxRewardPoint,
				missionGrade = account.missionGrade,
				maxRewardPoint = data.dailyMissions.maxRewardPoint,
				rewardPoint = account.missionPoint,
				missionCount = data.dailyMissions.missionCount,
				remainMissionCount = MissionsLeft(account),
				refreshPrice = data.dailyMissions.refreshPrice,
			};
		}

		static string MissionRewardKey(short grade, int point) { return grade + "-" + point; }

		/// <summary>A grade's rewards, each marked when the account has taken it.</summary>
		List<DailyMissionReward> GradeRewards(Account account, short grade)
		{
			List<DailyMissionReward> rewards = Copy(data.dailyMissions.rewards.FindAll(r => r.missionGrade == grade));
			rewards.ForEach(r => r.reward = account.missionRewardsTaken.Contains(MissionRewardKey(grade, r.requiredPoint)));
			return rewards;
		}

		/// <summary>A grade's rewards and the account's points in it (a grade passed had them all), and whether the grades beside it have rewards.</summary>
		DailyMissionRewardResult MissionRewards(Account account, short grade)
		{
			return new DailyMissionRewardResult
			{
				dailyMissionRewards = GradeRewards(account, grade),
				missionGrade = grade,
				maxRewardPoint = data.dailyMissions.maxRewardPoint,
				rewardPoint = grade < account.missionGrade ? data.dailyMissions.maxRewardPoint : grade == account.missionGrade ? account.missionPoint : (short)0,
				prevGradeMission = data.dailyMissions.rewards.Exists(r => r.missionGrade == grade - 1),
				nextGradeMission = data.dailyMissions.rewards.Exists(r => r.missionGrade == grade + 1),
			};
		}

		/// <summary>The account's grade's reward at a point its mission points reach, taken once, in NEP.</summary>
		DailyMissionRewardResult TakeMissionReward(Account account, int point)
		{
			DailyMissionReward reward = data.dailyMissions.rewards.Find(r => r.missionGrade == account.missionGrade && r.requiredPoint == point);
			if (reward == null || point > account.missionPoint || !account.missionRewardsTaken.Add(MissionRewardKey(account.missionGrade, point)))
				throw new ApiError(4604, "COULDNT_REWARD");
			AddMoney(account.player, MoneyType.NEP, reward.amount);
			return MissionRewards(account, account.missionGrade);
		}

		short MissionsLeft(Account account)
		{
			return account.missionsLeft ?? data.dailyMissions.missionCount;
		}

		PlayerDailyMission MissionOf(Account account, long num)
		{
			PlayerDailyMission m = (account.missions ?? new List<PlayerDailyMission>()).Find(x => x.longNum == num);
			if (m == null)
				throw new ApiError(4601, "NO_MISSION");
			return m;
		}

		object TakeMission(Account account, long num)
		{
			PlayerDailyMission m = MissionOf(account, num);
			if (MissionsLeft(account) <= 0 || m.status != MissionStatus.RECEIVE || account.missions.Exists(x => x.status == MissionStatus.PERFORM))
				throw new ApiError(4603, "COULDNT_PERFORM");
			account.missionsLeft = (short)(MissionsLeft(account) - 1);
			m.status = MissionStatus.PERFORM;
			return true;
		}

		PlayerDailyMission RunningMission(Account account)
		{
			return account.missions == null ? null : account.missions.Find(x => x.status == MissionStatus.PERFORM);
		}

		/// <summary>
		/// A stage cleared counts for the running mission when it meets what the mission asks: a
		/// bait mission its bait used, a monster mission one of its monsters caught, another its
		/// theme (and stage, where it names one). A fight's pads and combos count only as the fight
		/// reports them (CountMission).
		/// </summary>
		void StageCleared(Account account, int theme, int stage, int baitNum, List<Enemy> caught)
		{
			PlayerDailyMission m = RunningMission(account);
			if (m == null || m.combatDailyMissionType != null)
				return;
			bool meets = m.displayType == MissionDisplyType.BAIT ? m.bait != null && m.bait.baitNum == baitNum
				: m.displayType == MissionDisplyType.MONSTER ? m.missionMonsters != null && caught.Exists(e => m.missionMonsters.Exists(x => x.monsterNum == e.monsterNum))
				: (m.themeNum == 0 || m.themeNum == theme) && (m.stageNum == 0 || m.stageNum == stage);
			if (meets)
				Advance(account, m, 1);
		}

		/// <summary>A fight's count of what the running combat mission asks for.</summary>
		object CountMission(Account account, int missionId, int count)
		{
			PlayerDailyMission m = RunningMission(account);
			if (m == null || m.missionId != missionId || m.combatDailyMissionType == null)
				return false;
			Advance(account, m, count);
			return true;
		}

		/// <summary>The mission's count goes up; at its target it is done: its points, and its popup next.</summary>
		void Advance(Account account, PlayerDailyMission m, int count)
		{
			m.performCount = (short)System.Math.Min(m.performCount + count, m.clearCount);
			if (m.performCount < m.clearCount)
				return;
			m.status = MissionStatus.COMPLETE;
			account.missionPoint = (short)System.Math.Min(account.missionPoint + m.rewardPoint, data.dailyMissions.maxRewardPoint);
			account.missionDone = m;
			account.player.needConfirmDailyMission = true;
		}

		/// <summary>
		/// The account's achievements as far as its counts go: the tiers reached (the level), the
		/// next tier's count and reward (the last tier's once all are reached).
		/// </summary>
		AchievementInfo Achievements(Account account)
		{
			var info = new AchievementInfo { clearedAchievements = new List<Achievement>(), unClearedAchievements = new List<Achievement>() };
			foreach (Achievement a in Copy(data.achievements.ConvertAll(x => (Achievement)x)))
			{
				int count;
				account.achievementCounts.TryGetValue(a.num, out count);
				a.achievementDetails.ForEach(t => t.achieved = count >= t.clearCount);
				AchievementDetail next = a.achievementDetails.Find(t => !t.achieved) ?? a.achievementDetails[a.achievementDetails.Count - 1];
				a.accumulateCount = (short)count;
				a.clearedCount = next.clearCount;
				a.level = (short)a.achievementDetails.FindAll(t => t.achieved).Count;
				a.achieved = next.achieved;
				a.rewardMoneyType = next.rewardMoneyType;
				a.rewardAmount = next.rewardAmount;
				(a.achieved ? info.clearedAchievements : info.unClearedAchievements).Add(a);
			}
			return info;
		}

		/// <summary>What achievements count happened (count times): each tier its count reaches pays its reward, once, and waits to be confirmed.</summary>
		void Achieve(Account account, string counts, int count)
		{
			foreach (AchievementData a in data.achievements.FindAll(x => x.counts == counts))
			{
				int before;
				account.achievementCounts.TryGetValue(a.num, out before);
				account.achievementCounts[a.num] = before + count;
				foreach (AchievementDetail t in a.achievementDetails)
					if (before < t.clearCount && before + count >= t.clearCount)
					{
						AddMoney(account.player, t.RewardMoneyType, t.rewardAmount);
						account.unconfirmed.Add(new UnConfirmAchievement { rewardNum = nextAchievementRewardNum++, achievementNum = a.num, rewardMoneyType = t.rewardMoneyType, rewardAmount = t.rewardAmount, level = t.level, name = a.name });
						account.player.needConfirmAchievement = true;
					}
			}
		}
	}
}
