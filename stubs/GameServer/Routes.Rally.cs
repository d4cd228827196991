// Stand-in for the game's server: the championship. One rally from data.json runs for its hours
// from the server's start: the best score each player reports on its stage is their points, ranked
// with the data's players; its reward table is the data's.
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	/// <summary>data.json's rally: the running rally, its length, its other players and its rewards.</summary>
	public class RallyData
	{
		public PlayerRallyHistory history;
		public int hours;
		public List<RallyPlayer> players;
		public ChampionshipRewards rewards;
	}

	/// <summary>A rally player of data.json, with what its card shows: its level, its stage and its deck (data.json's monsters, by number).</summary>
	public class RallyPlayer : RallyRank
	{
		public int level;
		public int themeNum;
		public int stageNum;
		public List<int> deck;
	}

	public partial class Data
	{
		public RallyData rally;
	}

	public partial class Account
	{
		public int rallyPoint;			// the best score on the rally's stage
		public long rallyTime;			// when it was reached (ms since 1970)
	}

	public partial class World
	{
		DateTime rallyEnds;

		void AddRallyRoutes()
		{
			rallyEnds = DateTime.Now.AddHours(data.rally.hours);
			routes["/api/field/rally/ranks"] = c => new List<List<RallyRank>> { RallyRanking() };
			routes["/api/field/rally/comps"] = c => data.rally.rewards;
			routes["/api/field/rally/rankinfo"] = c => RallyRecords(c.Int("playerNum"));
		}

		/// <summary>The data's players and every account with points, highest first (the earlier on a tie).</summary>
		List<RallyRank> RallyRanking()
		{
			List<RallyRank> ranks = data.rally.players.ConvertAll(p => Copy<RallyRank>(p));
			foreach (Account a in accounts.Values)
				if (a.player != null && a.rallyPoint > 0)
					ranks.Add(new RallyRank { nickname = a.player.nickname, playerNum = a.player.playerNum, point = a.rallyPoint, time = a.rallyTime, reviveCount = a.player.reviveCount });
			ranks.Sort((x, y) => x.point != y.point ? y.point.CompareTo(x.point) : x.time.CompareTo(y.time));
			for (int i = 0; i < ranks.Count; i++)
			{
				ranks[i].rank = i + 1;
				ranks[i].total = ranks.Count;
			}
			return ranks;
		}

		/// <summary>The rally as the player sees it in their Player: their points and rank, the time left.</summary>
		PlayerRallyHistory RallyOf(Account account)
		{
			PlayerRallyHistory history = Copy(data.rally.history);
			List<RallyRank> ranks = RallyRanking();
			RallyRank mine = ranks.Find(r => r.playerNum == account.player.playerNum);
			history.num = account.player.playerNum;
			history.playerNum = account.player.playerNum;
			history.nowPoint = account.rallyPoint;
			history.leftTime = Math.Max(0, (long)(rallyEnds - DateTime.Now).TotalSeconds);
			history.myRank = new ChampionshipMyRank { rank = mine == null ? 0 : mine.rank, total = ranks.Count };
			return history;
		}

		/// <summary>A stage score: on the rally's stage, while it runs, the player's best is their points.</summary>
		void RallyScore(Account account, string stage, int score)
		{
			if (stage == StageKey(data.rally.history.themeNum, data.rally.history.stageNum) && DateTime.Now < rallyEnds && score > account.rallyPoint)
			{
				if (account.rallyPoint == 0)
					Achieve(account, "RALLY", 1);
				account.rallyPoint = score;
				account.rallyTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			}
		}

		/// <summary>
		/// A player's rally record: one rally held, joined when they have points, completed at its
		/// clear points; ranks[n] counts the rallies ended at rank n (none has ended).
		/// </summary>
		ChampionshipRecords RallyRecords(int playerNum)
		{
			Account account = null;
			foreach (Account a in accounts.Values)
				if (a.player != null && a.player.playerNum == playerNum) account = a;
			int point = account == null ? 0 : account.rallyPoint;
			return new ChampionshipRecords
			{
				ranks = new List<int> { 0, 0, 0, 0 },
				joinCount = point > 0 ? 1 : 0,
				completeCount = point >= data.rally.history.clearPoint ? 1 : 0,
			};
		}
	}
}
