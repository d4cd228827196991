// Stand-in for the game's server: the home screen's answers (inventory, the daily login reward,
// the VIP tables, the image notices, data.json's lucky bags).
using System;
using System.Collections.Generic;
using System.Text;
using Zenrilin.Model;

namespace GameServer
{
	public partial class Data
	{
		public List<GatcharResult> luckyBags;		// handed out with the first home answer of a day
	}

	public partial class World
	{
		static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

		/// <summary>The feed: every monster a player caught, newest last.</summary>
		readonly List<Feeds> feeds = new List<Feeds>();
		readonly Dictionary<int, Monster> feedMonsters = new Dictionary<int, Monster>();

		void AddFeed(Account account, Monster monster, int theme, int stage)
		{
			var feed = new Feeds { feedListNum = feeds.Count + 1, playerNum = account.player.playerNum, monsterNum = monster.monsterNum, themeNum = theme, stageNum = stage, feedType = "CAPTURE" };
			feeds.Add(feed);
			feedMonsters[feed.feedListNum] = monster;
		}

		void AddHomeRoutes()
		{
			routes["/api/inventory"] = c => c.Player.inventory;
			routes["/api/home"] = c => Home(c);
			routes["/api/home/daily/reward"] = c => CollectReward(c.Player);
			routes["/api/home/popup/notice"] = c => data.popupNotices;
			routes["/api/home/combat/power"] = c => Powers(c.Player);
			routes["/api/feed/list"] = c => feeds;
			routes["/api/feed/monster"] = c =>
			{
				Feeds feed = feeds.Find(f => f.feedListNum == c.Int("feedNum"));
				return feed == null ? null : feedMonsters[feed.feedListNum];
			};
			routes["/api/friends/info"] = c => PlayerInformation(c.Int("friendNum"));
			routes["/api/player/main"] = c => PlayerInformation(c.Player.player.playerNum);
			routes["/api/notice/list"] = c =>
			{
				List<Notice> notices = Copy(data.notices);
				notices.ForEach(n => n.confirmed = c.Player.noticesSeen.Contains(n.num));
				return new NoticeResult { notices = notices, totalNoticeCount = notices.Count, checkNoticeCount = notices.FindAll(n => !n.confirmed).Count };
			};
			routes["/api/player/tierup"] = c =>
			{
				Account a = c.Player;
				PlayerTier next = NextTier(a);
				if (next == null || a.player.level < next.level)
					throw new ApiError(2801, "TIER_UP_NOT_YET");
				Pay(c, next.moneyType, next.price);
				a.player.tier = next.tier;
				a.tierUpComplete = true;
				return true;
			};
		}

		/// <summary>The tier after the player's, as data.json's rule has it (null: the last).</summary>
		PlayerTier NextTier(Account a)
		{
			return data.playerTiers.Find(t => t.tier == a.player.tier + 1);
		}

		/// <summary>
		/// A name for a model whose setter takes Base64 of UTF-8 (FriendSearch.nickname): it holds
		/// the Base64 then, and goes out as it is held.
		/// </summary>
		static string Sent(string name)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(name))));
		}

		/// <summary>Another player's card: level, base stats, first combat deck and raid damage.</summary>
		FriendSearch PlayerInformation(int playerNum)
		{
			foreach (Account a in accounts.Values)
			{
				if (a.player == null || a.player.playerNum != playerNum)
					continue;
				List<PlayerRaidHistory> raids = RaidHistoriesOf(a);
				var info = new FriendSearch
				{
					friendNum = playerNum,
					nickname = Sent(a.player.nickname),
					level = a.player.level,
					reviveCount = a.player.reviveCount,
					baseHP = a.player.baseHp,
					baseAttackPower = a.player.baseAttackPower,
					maxDeckCost = a.player.maxDeckCost,
					themeNum = a.player.recentThemeNum,
					stageNum = a.player.recentStageNum,
					deckInfo = a.inventory.GetDeck(DeckType.COMBAT1),
					raidCount = raids.Count,
				};
				raids.ForEach(h => info.raidDamage += h.raidDamage);
				return info;
			}
			// The rally's other players: their level, stage and deck as data.json gives them.
			RallyPlayer other = data.rally.players.Find(r => r.playerNum == playerNum);
			if (other != null)
			{
				// Each monster sits in the slot of its place in the player's deck list.
				List<Monster> deck = Copy(other.deck.ConvertAll(n => data.monsters.Find(m => m.monsterNum == n)));
				for (int i = 0; i < deck.Count; i++)
					deck[i].monsterDecks = new List<MonsterDeck> { new MonsterDeck { deckType = DeckType.COMBAT1, deckNum = (short)(i + 1) } };
				return new FriendSearch { friendNum = playerNum, nickname = Sent(other.nickname), reviveCount = other.reviveCount, level = other.level, themeNum = other.themeNum, stageNum = other.stageNum, deckInfo = deck };
			}
			throw new ApiError(5001, "NO_PLAYER");
		}

		Home Home(Call c)
		{
			Account account = c.Player;
			var home = new Home
			{
				playerDailyReward = DailyReward(account),
				raidStatus = RaidNow().raidStatus,
				combatPowerList = Powers(account),
				essenceDungeonPlayMaxCount = 3,
				remainDailyMissionCount = MissionsLeft(account),
				newArrivalMail = MailOf(account).Count > 0,
				reviveEnable = account.player.reviveCount < data.settings.reviveCost.Count,
				reviveCost = data.settings.reviveCost,
				playableTheme = ThemeOf(account, data.themes.Find(t => t.themeNum == Math.Max(1, account.player.recentThemeNum))),
				stageNum = (short)Math.Max(1, account.player.recentStageNum),
				hole = data.themes.Find(t => t.hole != null)?.hole,
				tierUpComplete = account.tierUpComplete,
				// The notices the player has not been shown come with the home, once.
				notices = Copy(data.notices.FindAll(n => !account.noticesSeen.Contains(n.num))),
			};
			account.tierUpComplete = false;
			home.notices.ForEach(n => account.noticesSeen.Add(n.num));
			// The first sign-in of a day also brings data.json's lucky bags, taken at once.
			if (account.luckyDate != Today)
			{
				account.luckyDate = Today;
				home.luckyChances = Copy(data.luckyBags);
				// Each bag is handed by its kind, as the gacha, the post box and a stage hand theirs.
				foreach (GatcharResult bag in home.luckyChances)
					if (bag.IsMonster)
						GiveMonster(c, bag.resultMonster);
					else if (bag.IsBait)
						AddBait(c, data.baitShop.Find(l => l.baitNum == bag.resultBait.baitNum), bag.resultBait.amount);
					else if (bag.IsGem)
					{
						bag.resultGem.playerGemNum = nextGemNum++;
						GiveGem(c, bag.resultGem);
					}
					else
						AddMoney(account.player, (MoneyType)Enum.Parse(typeof(MoneyType), bag.resultMoneyType), bag.resultMoneyAmount);
			}
			return home;
		}

		/// <summary>A player's combat power: the base stats with the combat deck's monsters' hp and attack.</summary>
		static long Power(Account account)
		{
			long power = account.player.baseHp + account.player.baseAttackPower;
			foreach (Monster m in account.inventory.monsters)
				if (m.isCombatMonster && m.monsterStat != null)
					power += m.monsterStat.hp + m.monsterStat.attackPower;
			return power;
		}

		/// <summary>The players ranked by combat power, with this account's place.</summary>
		PlayerScoreContainer Powers(Account account)
		{
			var scores = new List<PlayerScore>();
			foreach (Account a in accounts.Values)
				if (a.player != null)
					scores.Add(new PlayerScore { playerNum = a.player.playerNum, nickname = a.player.nickname, power = Power(a) });
			scores.Sort((x, y) => y.power.CompareTo(x.power));
			for (int i = 0; i < scores.Count; i++)
			{
				scores[i].rank = i + 1;
				scores[i].percent = 100.0 * (i + 1) / scores.Count;
			}
			PlayerScore mine = scores.Find(p => p.playerNum == account.player.playerNum);
			return new PlayerScoreContainer { combatPowers = scores, myCombatPower = mine.power, rank = (int)mine.rank, percent = mine.percent };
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
