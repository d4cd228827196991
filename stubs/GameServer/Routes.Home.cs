// Stand-in for the game's server: the home screen's answers (inventory, the daily login reward,
// the VIP tables, the image notices).
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class World
	{
		static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

		void AddHomeRoutes()
		{
			routes["/api/inventory"] = c => c.Player.inventory;
			routes["/api/home"] = c => Home(c.Player);
			routes["/api/home/daily/reward"] = c => CollectReward(c.Player);
			routes["/api/home/popup/notice"] = c => data.popupNotices;
			routes["/api/player/vipinfo"] = c => data.vipInfo;
			routes["/api/player/vipdaily"] = c => data.vipDaily;
			routes["/api/player/vipfree"] = c => data.vipFree;
			routes["/api/player/vipretention"] = c => data.vipRetention;
		}

		Home Home(Account account)
		{
			return new Home { playerDailyReward = DailyReward(account), raidStatus = RaidStatus.END };
		}

		/// <summary>
		/// One reward a day from data.json's list, by the day of the run: a run goes on when the
		/// last reward was taken yesterday and starts again after a break.
		/// </summary>
		PlayerDailyReward DailyReward(Account account)
		{
			string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
			string type;
			int day = account.rewardDay;
			if (account.rewardDate == Today)
				type = DailyRewardType.ALREADY_TODAY_REWARDED.ToString();
			else if (account.rewardDate == null)
				type = DailyRewardType.START.ToString();
			else if (account.rewardDate == yesterday)
				type = DailyRewardType.CONTINUE_ATTEND.ToString();
			else
			{
				type = DailyRewardType.BREAK_CONTINUE_ATTEND.ToString();
				day = 0;
			}
			List<PlayerDailyRewardInfo> list = data.dailyRewards;
			PlayerDailyRewardInfo today = list[day % list.Count];
			PlayerDailyRewardInfo tomorrow = list[(day + 1) % list.Count];
			return new PlayerDailyReward
			{
				dayCount = (short)(day + 1),
				rewardType = type,
				todayReward = new DailyRewardDetail { moneyType = today.rewardMoneyType.ToString(), amount = today.amount },
				tomorrowReward = new DailyRewardDetail { moneyType = tomorrow.rewardMoneyType.ToString(), amount = tomorrow.amount },
				dailyRewardList = list,
			};
		}

		/// <summary>Takes today's reward into the player's money; false when it was taken already.</summary>
		object CollectReward(Account account)
		{
			PlayerDailyReward reward = DailyReward(account);
			if (reward.RewardType == DailyRewardType.ALREADY_TODAY_REWARDED)
				return false;
			AddMoney(account.player, reward.todayReward.MoneyType, reward.todayReward.amount);
			account.rewardDay = reward.dayCount;
			account.rewardDate = Today;
			return true;
		}

		/// <summary>Adds to a money (negative to take), up to its cap where it has one.</summary>
		static void AddMoney(Player p, MoneyType type, int amount)
		{
			switch (type)
			{
				case MoneyType.NEP: p.nep += amount; break;
				case MoneyType.TUNE: p.tune = Math.Min(p.tune + amount, Math.Max(p.maxTune, p.tune)); break;
				case MoneyType.ESSENCE: p.essence = Math.Min(p.essence + amount, Math.Max(p.maxEssence, p.essence)); break;
				case MoneyType.GATCHAR_POINT: p.gatcharPoint = Math.Min(p.gatcharPoint + amount, Math.Max(p.maxGatcharPoint, p.gatcharPoint)); break;
			}
		}
	}
}
