// Stand-in for the game's server: daily missions and achievements. Each account is offered three
// of data.json's missions; taking one runs it (one take of the day), the next stage cleared
// completes it for its points (and the grade's rewards those points reach, in NEP), and a refresh
// (for NEP) offers the next three. With all the grade's points the grade can go up. The
// achievements are data.json's, as they stand.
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
		public List<Achievement> achievements;
	}

	public partial class Account
	{
		public List<PlayerDailyMission> missions;
		public short? missionsLeft;		// takes left today; none taken yet: data.json's count
		public short missionPoint;
		public short missionGrade = 1;
		public PlayerDailyMission missionDone;	// completed and not yet shown
	}

	public partial class World
	{
		long nextMissionNum = 1;
		int nextMissionOffer;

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
			routes["/api/daily/mission/reward/list"] = c => data.dailyMissions.rewards.FindAll(r => r.missionGrade == c.Int("grade"));
			routes["/api/daily/mission/complete"] = c => c.Player.missionDone;
			routes["/api/daily/mission/complete/confirm"] = c => { c.Player.missionDone = null; c.Player.player.needConfirmDailyMission = false; return true; };
			routes["/api/field/stage/play/daily/mission/perform"] = c => true;
			routes["/api/achievement/list"] = c => new AchievementInfo { clearedAchievements = data.achievements.FindAll(a => a.achieved), unClearedAchievements = data.achievements.FindAll(a => !a.achieved) };
			routes["/api/achievement/confirm/list"] = c => new List<UnConfirmAchievement>();
			routes["/api/achievement/confirm"] = c => { c.Player.player.needConfirmAchievement = false; return true; };
		}

		DailyMissionResult Missions(Account account)
		{
			if (account.missions == null)
			{
				account.missions = new List<PlayerDailyMission>();
				for (int i = 0; i < 3; i++)
				{
					PlayerDailyMission m = Copy(data.dailyMissions.missions[nextMissionOffer++ % data.dailyMissions.missions.Count]);
					m.num = nextMissionNum++;
					account.missions.Add(m);
				}
			}
			List<DailyMissionReward> rewards = Copy(data.dailyMissions.rewards.FindAll(r => r.missionGrade == account.missionGrade));
			rewards.ForEach(r => r.reward = r.requiredPoint <= account.missionPoint);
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

		/// <summary>A stage cleared completes the running mission: its points, and its popup next.</summary>
		void StageCleared(Account account)
		{
			PlayerDailyMission m = account.missions == null ? null : account.missions.Find(x => x.status == MissionStatus.PERFORM);
			if (m == null)
				return;
			m.status = MissionStatus.COMPLETE;
			m.performCount = m.clearCount;
			short before = account.missionPoint;
			account.missionPoint = (short)System.Math.Min(account.missionPoint + m.rewardPoint, data.dailyMissions.maxRewardPoint);
			foreach (DailyMissionReward r in data.dailyMissions.rewards)
				if (r.missionGrade == account.missionGrade && r.requiredPoint > before && r.requiredPoint <= account.missionPoint)
					AddMoney(account.player, MoneyType.NEP, r.amount);
			account.missionDone = m;
			account.player.needConfirmDailyMission = true;
		}
	}
}
