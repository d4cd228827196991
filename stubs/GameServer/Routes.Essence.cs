// Stand-in for the game's server: the essence dungeon. Three scored runs a day; each run's best
// is kept and ranked (by place), and its monsters' essence goes to the player, capped as the
// money is. The enemies of each ten levels come from data.json, stronger every ten.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Zenrilin.Model;

namespace GameServer
{
	public partial class World
	{
		const int EssencePlaysADay = 3;
		const string EssenceChecksumPrefix = "CHECKSUM_PREFIX_PLACEHOLDER";

		readonly Dictionary<Account, Ranking> essenceBest = new Dictionary<Account, Ranking>();

		void AddEssenceRoutes()
		{
			routes["/api/field/essence/dungeon/ranking"] = c => EssenceRanking(c.Player);
			routes["/api/field/essence/dungeon/friend/ranking"] = c => EssenceRanking(c.Player).rankings;
			routes["/api/field/essence/dungeon/play"] = c => EssencePlay(c.Player, (short)c.Int("level"), true);
			routes["/api/field/essence/dungeon/explay"] = c => EssencePlay(c.Player, (short)c.Int("level"), false);
			// A run's end always carries its inventory changes (none here), as the result screen reads them.
			routes["/api/field/essence/dungeon/complete"] = c => { c.modify = new ResultModifyContainer(); return EssenceComplete(c.Player, c.Body<EssenceDungeonCombatResult>(), true); };
			routes["/api/field/essence/dungeon/excomplete"] = c => { c.modify = new ResultModifyContainer(); return EssenceComplete(c.Player, c.Body<EssenceDungeonCombatResult>(), false); };
		}

		int EssencePlaysLeft(Account account)
		{
			return EssencePlaysADay - (account.essenceDate == Today ? account.essencePlays : 0);
		}

		RankingContainer EssenceRanking(Account account)
		{
			var rankings = new List<Ranking>(essenceBest.Values);
			rankings.Sort((a, b) => b.score.CompareTo(a.score));
			for (int i = 0; i < rankings.Count; i++)
				rankings[i].rank = i + 1;
			Ranking mine;
			essenceBest.TryGetValue(account, out mine);
			return new RankingContainer
			{
				rankings = rankings,
				possiblePlayCount = EssencePlaysLeft(account),
				maxPlayCount = EssencePlaysADay,
				myRank = mine == null ? 0 : mine.rank,
				myRankType = RankType.RANK,
				scrore = mine == null ? 0 : mine.score,
				level = mine == null ? (short)0 : mine.level,
				playTime = mine == null ? 0 : mine.playTime,
				predictRewardEssence = mine == null ? 0 : RunEssence(mine.level),
				possibleCombat = true,
			};
		}

		/// <summary>The next ten levels' enemies; the first level of a scored run takes one of the day's plays.</summary>
		object EssencePlay(Account account, short level, bool scored)
		{
			if (level <= 1)
			{
				if (scored)
				{
					if (EssencePlaysLeft(account) < 1)
						throw new ApiError(4001, "NO_PLAY_LEFT");
					account.essencePlays = EssencePlaysADay - EssencePlaysLeft(account) + 1;
					account.essenceDate = Today;
				}
				account.essencePlayNum = nextPlayNum++;
			}
			List<Enemy> enemies = Copy(data.essenceEnemies);
			foreach (Enemy e in enemies)
			{
				e.hp *= level / 10 + 1;
				e.attackPower *= level / 10 + 1;
			}
			return new EssenceDungeonStartResult { playNum = account.essencePlayNum, enemies = enemies };
		}

		/// <summary>The essence of a run that reached that level: each monster beaten before it gives its gainEssence.</summary>
		int RunEssence(int level)
		{
			int essence = 0;
			for (int beaten = 0; beaten < level - 1; beaten++)
				essence += data.essenceEnemies[beaten % data.essenceEnemies.Count].gainEssence;
			return essence;
		}

		/// <summary>A scored run's level, score and time (checked against the client's checksum) become its best when they beat it.</summary>
		object EssenceComplete(Account account, EssenceDungeonCombatResult result, bool scored)
		{
			if (result.cs != Sha1(EssenceChecksumPrefix + result.playNum + result.level + result.score))
				throw new ApiError(4002, "INVALID_CHECKSUM");
			if (scored)
				AddMoney(account.player, MoneyType.ESSENCE, RunEssence(result.level));
			Ranking best;
			if (scored && (!essenceBest.TryGetValue(account, out best) || best.score < result.score))
				essenceBest[account] = new Ranking { playerNum = account.player.playerNum, nickname = account.player.nickname, score = result.score, level = result.level, playTime = result.playTime, reviveCount = account.player.reviveCount };
			return true;
		}
	}
}
