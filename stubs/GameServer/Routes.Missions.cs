// Stand-in for the game's server: daily missions and achievements. Each account is offered three
// of data.json's missions; taking one runs it (one take of the day), what a cleared stage or a
// fight's count brings that the mission asks for advances it, and at its target it is done for its
// points (and the grade's rewards those points reach, in NEP), and a refresh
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
		public int missionOffer;				// the next of data.json's missions to offer
	}

	public partial class World
	{
		long nextMissionNum = 1;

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
			routes["/api/field/stage/play/daily/mission/perform"] = c => CountMission(c.Player, c.Int("id"), c.Int("count"));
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
					PlayerDailyMission m = Copy(data.dailyMissions.missions[account.missionOffer++ % data.dailyMissions.missions.Count]);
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
