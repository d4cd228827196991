// Stand-in for the game's server: the raid. One boss from data.json, shared by every account, runs
// for its hours from the server's start; the damage each entry sends lowers its HP, and the entry
// that takes the last of it ends the raid. The first entry is free, a next one within the free
// wait costs the next price of the list. Ranks go by the damage summed over each player's entries.
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	/// <summary>data.json's raid: the boss, its HP and attack, the entry prices and the reward table.</summary>
	public class RaidData
	{
		public RaidMonster monster;
		public long monsterHp;
		public int monsterAp;
		public int hours;
		public int freeJoinSeconds;
		public List<int> payNepList;
		public int joinGiftNep;
		public string lastKind;
		public int lastNum;
		public int lastLevel;
		public Enemy enemy;
		public List<RaidRewardComtable> comTable;
	}

	public partial class Data
	{
		public RaidData raid;
	}

	public partial class Account
	{
		public DateTime raidLastJoin;
		public int raidPaidTries;
		public bool raidRewardTaken;
	}

	public partial class World
	{
		const string RaidChecksumPrefix = "RAID_CHECKSUM_SALT_PLACEHOLDER";

		RaidRunningStatus raid;
		DateTime raidEnds;
		Account raidLastAttacker;
		int nextRaidHistoryNum = 1;
		readonly List<KeyValuePair<Account, PlayerRaidHistory>> raidHistories = new List<KeyValuePair<Account, PlayerRaidHistory>>();
		readonly HashSet<int> raidGifted = new HashSet<int>();

		void AddRaidRoutes()
		{
			raid = new RaidRunningStatus { statusNum = 1, monsterNum = data.raid.monster.monsterNum, monsterHp = data.raid.monsterHp, monsterAp = data.raid.monsterAp, raidStatus = RaidStatus.RUNNING };
			raidEnds = DateTime.Now.AddHours(data.raid.hours);
			routes["/api/raid/info"] = c => RaidInformation(c.Player);
			routes["/api/raid/history"] = c => RaidHistoriesOf(c.Player);
			routes["/api/raid/appendix"] = c => new RaidFriendBonus();
			routes["/api/raid/comtable"] = c => data.raid.comTable;
			routes["/api/raid/start"] = c => RaidStart(c.Player, c.Int("last"), c.Int("num"), c.Int("vip"));
			routes["/api/raid/started"] = c => RaidEnd(c.Player, c.Body<RaidCombatResult>());
			routes["/api/raid/joingift"] = c => RaidJoinGift(c.Player);
			routes["/api/raid/ranklist"] = c => RaidRanking();
			routes["/api/raid/compen"] = c => RaidReward(c.Player);
		}

		/// <summary>The raid ends when its time is up.</summary>
		RaidRunningStatus RaidNow()
		{
			if (raid.raidStatus == RaidStatus.RUNNING && DateTime.Now >= raidEnds)
				raid.raidStatus = RaidStatus.END;
			return raid;
		}

		List<PlayerRaidHistory> RaidHistoriesOf(Account account)
		{
			return raidHistories.FindAll(h => h.Key == account).ConvertAll(h => h.Value);
		}

		/// <summary>The players' damage summed over their entries, highest first.</summary>
		List<RaidRankData> RaidRanking(out Account[] order)
		{
			var sums = new List<RaidRankData>();
			var accounts = new List<Account>();
			foreach (var h in raidHistories)
			{
				int i = accounts.IndexOf(h.Key);
				if (i < 0)
				{
					accounts.Add(h.Key);
					sums.Add(new RaidRankData { nickname = h.Key.player.nickname, playerNum = h.Key.player.playerNum, raidStatusNum = raid.statusNum });
					i = sums.Count - 1;
				}
				sums[i].totalDamage += h.Value.raidDamage;
				sums[i].joinCount++;
			}
			var pairs = new List<KeyValuePair<Account, RaidRankData>>();
			for (int i = 0; i < sums.Count; i++)
				pairs.Add(new KeyValuePair<Account, RaidRankData>(accounts[i], sums[i]));
			pairs.Sort((a, b) => b.Value.totalDamage.CompareTo(a.Value.totalDamage));
			order = pairs.ConvertAll(p => p.Key).ToArray();
			return pairs.ConvertAll(p => p.Value);
		}

		RaidRankRewardInfo RaidRanking()
		{
			Account[] order;
			return new RaidRankRewardInfo { lastPlayerNum = raidLastAttacker == null ? 0 : raidLastAttacker.player.playerNum, rankDataList = RaidRanking(out order) };
		}

		RaidInfo RaidInformation(Account account)
		{
			RaidNow();
			Account[] order;
			List<RaidRankData> ranking = RaidRanking(out order);
			int rank = Array.IndexOf(order, account) + 1;
			List<PlayerRaidHistory> mine = RaidHistoriesOf(account);
			PlayerRaidHistory sum = null;
			if (mine.Count > 0)
			{
				PlayerRaidHistory last = mine[mine.Count - 1];
				sum = new PlayerRaidHistory { raidHistoryNum = last.raidHistoryNum, raidStatusNum = raid.statusNum, playerNum = account.player.playerNum, raidDamage = (int)ranking[rank - 1].totalDamage, joinCount = mine.Count, raidStatus = last.raidStatus };
			}
			var cutLines = new List<int>();
			foreach (int cut in new[] { 1, 5, 10, 20, 30, 50, 75, 100 })
				cutLines.Add(ranking.Count >= cut ? (int)ranking[cut - 1].totalDamage : 0);
			return new RaidInfo
			{
				enable = true,
				activeUserCount = ranking.Count,
				nowJoinCount = raid.joinCount,
				demandJoinCount = data.raid.monster.needCount,
				leftSeconds = Math.Max(0, (long)(raidEnds - DateTime.Now).TotalSeconds),
				serverTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				raidRunningStatus = raid,
				raidMonster = data.raid.monster,
				playerRaidHistory = sum,
				raidRank = new RaidRank { rank = rank, persent = ranking.Count == 0 ? 0 : 100.0 * rank / ranking.Count, cutLineDamages = cutLines },
				leftLastFreeJoin = sum == null ? 0 : Math.Max(0, data.raid.freeJoinSeconds - (int)(DateTime.Now - account.raidLastJoin).TotalSeconds),
				payNepList = data.raid.payNepList,
				paidTryCount = account.raidPaidTries,
				compCount = account.raidRewardTaken ? 1 : 0,
				lastKind = data.raid.lastKind,
				lastNum = data.raid.lastNum,
				lastLevel = data.raid.lastLevel,
			};
		}

		/// <summary>An entry: a paid one (within the free wait, unless a VIP free one) takes its price.</summary>
		RaidStartResult RaidStart(Account account, int last, int num, int vip)
		{
			if (RaidNow().raidStatus != RaidStatus.RUNNING)
				throw new ApiError(6001, "TIMEOUT_EXPIRED");
			if (num != raid.statusNum)
				throw new ApiError(6005, "FAIL_INVALID_PARAMETER");
			List<PlayerRaidHistory> mine = RaidHistoriesOf(account);
			if (last != (mine.Count == 0 ? 0 : mine[mine.Count - 1].raidHistoryNum))
				throw new ApiError(6008, "FAIL_INVALID_HISTORY_NUM");
			if (mine.Count > 0 && vip == 0 && (DateTime.Now - account.raidLastJoin).TotalSeconds < data.raid.freeJoinSeconds)
			{
				int price = data.raid.payNepList[Math.Min(account.raidPaidTries, data.raid.payNepList.Count - 1)];
				if (account.player.nep < price)
					throw new ApiError(6009, "NOT_ENOUGH_NEP");
				AddMoney(account.player, MoneyType.NEP, -price);
				account.raidPaidTries++;
			}
			var history = new PlayerRaidHistory { raidHistoryNum = nextRaidHistoryNum++, raidStatusNum = raid.statusNum, playerNum = account.player.playerNum, raidStatus = RaidStatus.RUNNING };
			raidHistories.Add(new KeyValuePair<Account, PlayerRaidHistory>(account, history));
			account.raidLastJoin = DateTime.Now;
			raid.joinCount++;
			var result = new RaidStartResult { playerRaidHistory = history, raidRunningStatus = raid, raidEnemy = Copy(data.raid.enemy), friendsNames = new List<string>(), friendsLevel = new List<int>() };
			// The other players who joined fly by as supporters.
			foreach (var h in raidHistories)
				if (h.Key != account && !result.friendsNames.Contains(h.Key.player.nickname))
				{
					result.friendsNames.Add(h.Key.player.nickname);
					result.friendsLevel.Add(h.Key.player.level);
				}
			return result;
		}

		/// <summary>An entry's damage (checked against the client's checksum) lowers the boss's HP; the entry that takes the last of it ends the raid.</summary>
		object RaidEnd(Account account, RaidCombatResult result)
		{
			if (result.checkSum != Sha1(RaidChecksumPrefix + result.last + result.num + result.id + result.width))
				throw new ApiError(6006, "FAIL_INVALID_CHECKSUM");
			PlayerRaidHistory history = RaidHistoriesOf(account).Find(h => h.raidHistoryNum == result.last);
			if (history == null || history.raidStatus != RaidStatus.RUNNING)
				throw new ApiError(6008, "FAIL_INVALID_HISTORY_NUM");
			if (result.id < 0)
				throw new ApiError(6002, "FAIL_INVALID_DAMAGE");
			if (raid.raidStatus != RaidStatus.RUNNING)
				throw new ApiError(6007, "FAIL_OVERTIME_ACCOUNTS");
			int damage = (int)Math.Min(result.id, raid.monsterHp - raid.damage + raid.healHp);
			raid.damage += damage;
			history.raidDamage = damage;
			history.raidStatus = RaidStatus.END;
			if (raid.monsterHp - raid.damage + raid.healHp <= 0)
			{
				raid.raidStatus = RaidStatus.END;
				raidLastAttacker = account;
			}
			return damage;
		}

		/// <summary>Each ended entry's gift: the NEP of data.json, once.</summary>
		List<GatcharResult> RaidJoinGift(Account account)
		{
			var gifts = new List<GatcharResult>();
			List<PlayerRaidHistory> mine = RaidHistoriesOf(account);
			if (mine.Count == 0 || mine[mine.Count - 1].raidStatus != RaidStatus.END || !raidGifted.Add(mine[mine.Count - 1].raidHistoryNum))
				return gifts;
			AddMoney(account.player, MoneyType.NEP, data.raid.joinGiftNep);
			gifts.Add(new GatcharResult { resultMoneyType = MoneyType.NEP.ToString(), resultMoneyAmount = data.raid.joinGiftNep });
			return gifts;
		}

		/// <summary>The ended raid's reward, by the HP left and the player's rank, as the reward table reads.</summary>
		object RaidReward(Account account)
		{
			RaidInfo info = RaidInformation(account);
			if (raid.raidStatus != RaidStatus.END)
				throw new ApiError(6010, "RAID_NOT_ENDED");
			if (account.raidRewardTaken || info.playerRaidHistory == null || info.playerRaidHistory.raidDamage <= data.raid.monster.minDamage || info.raidRank.rank > 100)
				return false;
			info.comTable = Copy(data.raid.comTable);
			info.comTable.ForEach(t => t.SetRewardNep());
			AddMoney(account.player, MoneyType.NEP, info.comTable[info.GetVerticalIndex()].rewardNepList[info.GetRankIndex(info.raidRank.rank)]);
			account.raidRewardTaken = true;
			return true;
		}
	}
}
