// Stand-in for the game's server: a stage played. The enemies of a stage come from data.json; the
// end takes the turns the client says it won, gives their experience from data.json and puts the
// defeated monsters in the inventory; the score the client reports is kept as the best record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Zenrilin.Model;
using Zenrilin.Support;

namespace GameServer
{
	public partial class World
	{
		long nextPlayNum = 1;
		readonly Dictionary<long, Play> plays = new Dictionary<long, Play>();
		readonly Dictionary<string, BestCombatRecord> bestRecords = new Dictionary<string, BestCombatRecord>();

		class Play
		{
			public Account account;
			public string stage;
			public List<Enemy> enemies;
			public int score;
			public Gem gem;
			public int baitNum;
		}

		/// <summary>The best score reported for a stage (0: none yet).</summary>
		public int BestScore(int theme, int stage)
		{
			lock (this)
			{
				BestCombatRecord best;
				return bestRecords.TryGetValue(StageKey(theme, stage), out best) ? best.bestScore : 0;
			}
		}

		void AddStageRoutes()
		{
			routes["/api/field/theme/list"] = c => data.themes.ConvertAll(t => ThemeOf(c.Player, t));
			routes["/api/field/stage/list"] = c =>
			{
				// A theme's stage list once entered, its cut scene has been shown.
				c.Player.themesEntered.Add(c.Int("themeNum"));
				return new StageListContainer
				{
					stages = Stages(c.Player, c.Int("themeNum")),
					theme = data.themes.Find(t => t.themeNum == c.Int("themeNum")),
					possibleCombat = true,
				};
			};
			routes["/api/field/stage"] = c =>
			{
				Stage stage = Stages(c.Player, c.Int("themeNum")).Find(s => s.stageNum == c.Int("stageNum"));
				return new StageContainer { stage = stage, possibleCombat = stage != null };
			};
			routes["/api/field/stage/play/begin"] = c => BeginStage(c, c.Body<StageStartParameter>());
			// The tower (theme 101, stage 101) begins as a stage; its re-hunt costs 500 NEP alone,
			// unless a VIP free re-hunt is named (vip 15) and the tier has one left today.
			routes["/api/field/stage/play/holebegin"] = c => BeginStage(c, c.Body<StageStartParameter>());
			routes["/api/field/stage/play/sameholebegin"] = c =>
			{
				StageStartParameter param = c.Body<StageStartParameter>();
				bool free = param.vip == 15 && UseFree(c.Player, VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT, TierGift(c.Player).holeFreeSameMonsterCount);
				return Begin(c, param, new Dictionary<MoneyType, int> { { MoneyType.NEP, free ? 0 : 500 } });
			};
			routes["/api/field/stage/play/end"] = c => EndStage(c, c.Body<StageEndParameter>());
			routes["/api/field/stage/play/calculate"] = c => Calculate(c.Body<CombatCalculateForm>());
			routes["/api/field/stage/play/retry"] = c => Retry(c);
			routes["/api/advice/display"] = c => { c.Player.damageTutorialShown = true; return true; };
		}

		static string StageKey(int theme, int stage) { return theme + "-" + stage; }

		/// <summary>A theme as this player sees it: its cut scene shown once the player has entered it.</summary>
		Theme ThemeOf(Account account, Theme theme)
		{
			if (theme == null)
				return null;
			Theme seen = Copy(theme);
			seen.displayCutScene = account.themesEntered.Contains(theme.themeNum);
			return seen;
		}

		/// <summary>A theme's stages as this player sees them: a stage opens once the one before it is cleared.</summary>
		List<Stage> Stages(Account account, int theme)
		{
			List<Stage> stages = Copy(data.stages.FindAll(s => s.themeNum == theme));
			foreach (Stage s in stages)
			{
				s.cleared = account.cleared.Contains(StageKey(theme, s.stageNum));
				s.completePrecedeStage = s.stageNum == 1 || account.cleared.Contains(StageKey(theme, s.stageNum - 1));
				s.stageBestScore = BestScore(theme, s.stageNum);
				s.baitProducts = Lures(account, theme, s.stageNum);
				// The stage's kinds of monster that the player holds one of, as the book counts them.
				List<Enemy> enemies;
				if (data.enemies.TryGetValue(StageKey(theme, s.stageNum), out enemies))
					s.collectedMonsterCount = enemies.Select(e => e.monsterNum).Distinct().Count(n => account.inventory.monsters.Exists(m => m.monsterNum == n));
			}
			return stages;
		}

		Stage FindStage(int theme, int stage)
		{
			Stage found = data.stages.Find(s => s.themeNum == theme && s.stageNum == stage);
			if (found == null)
				throw new ApiError(3500, "NO_STAGE");
			return found;
		}

		/// <summary>
		/// The play fee, the elixirs and auto-combat the begin names (at the stage's prices; the
		/// auto-combat's in NEP by its step of 10 seconds) and a chosen bait are taken; the stage's
		/// three enemies are handed out.
		/// </summary>
		object BeginStage(Call c, StageStartParameter param)
		{
			Account account = c.Player;
			Stage stage = FindStage(param.themeNum, param.stageNum);
			var cost = new Dictionary<MoneyType, int> { { MoneyType.TUNE, stage.playFee }, { MoneyType.NEP, stage.playFeeNep } };
			Action<bool, MoneyType, int> add = (chosen, type, price) => { if (chosen) cost[type] = (cost.ContainsKey(type) ? cost[type] : 0) + price; };
			add(param.power, stage.powerElixirMoneyType, stage.powerElixirPrice);
			add(param.hp, stage.hpElixirMoneyType, stage.hpElixirPrice);
			add(param.shield, stage.shieldMasterMoneyType, stage.shieldMasterPrice);
			add(param.time, stage.timeElixirMoneyType, stage.timeElixirPrice);
			if (stage.autoCombatPrice != null)
				add(param.autoCombat > 0, MoneyType.NEP, new[] { 0, stage.autoCombatPrice.price1, stage.autoCombatPrice.price2, stage.autoCombatPrice.price3 }[Math.Min(param.autoCombat / 10, 3)]);
			return Begin(c, param, cost);
		}

		object Begin(Call c, StageStartParameter param, Dictionary<MoneyType, int> cost)
		{
			Account account = c.Player;
			foreach (var pay in cost)
				if (!account.player.HasMoney(pay.Key, pay.Value))
					throw new ApiError(3001, "NOT_ENOUGH_" + pay.Key);
			foreach (var pay in cost)
				AddMoney(account.player, pay.Key, -pay.Value);
			if (param.baitNum > 0)
				TakeBait(c, param.baitNum, 1);
			// The home goes back to the last stage of a theme (not the tower's).
			if (data.themes.Exists(t => t.themeNum == param.themeNum))
			{
				account.player.recentThemeNum = param.themeNum;
				account.player.recentStageNum = param.stageNum;
			}
			account.player.lastUseCombatDeckNum = param.combatDeckNum;

			var play = new Play { account = account, stage = StageKey(param.themeNum, param.stageNum), enemies = Copy(data.enemies[StageKey(param.themeNum, param.stageNum)]), gem = StageGem(StageKey(param.themeNum, param.stageNum)), baitNum = param.baitNum };
			long num = nextPlayNum++;
			plays[num] = play;
			PlayerDailyMission mission = RunningMission(account);
			return new StageStartResult
			{
				stagePlayNum = num,
				enemies = play.enemies,
				newFlags = new bool[play.enemies.Count],
				showDamageTutorial = account.damageTutorialShown,
				gem = play.gem,
				// The running mission when a fight's count is what it asks.
				combatDailyMissions = mission != null && mission.combatDailyMissionType != null ? new List<PlayerDailyMission> { mission } : null,
			};
		}

		/// <summary>
		/// The turns won (checked against the client's checksum of them) give their enemies'
		/// experience, and each defeated enemy joins the inventory as a new monster.
		/// </summary>
		object EndStage(Call c, StageEndParameter param)
		{
			Account account = c.Player;
			Play play;
			if (!plays.TryGetValue(param.stagePlayNum, out play) || play.account != account)
				throw new ApiError(3002, "NO_PLAY");
			string text = Constant.CHECKSUM + param.stagePlayNum;
			foreach (bool won in param.turnResults)
				text += won.ToString().ToLower();
			if (param.checkSum != Sha1(text))
				throw new ApiError(3003, "INVALID_CHECKSUM");

			var result = new StageEndResult
			{
				gainedXp = new int[play.enemies.Count],
				bonusXp = new int[play.enemies.Count],
				newFlags = new bool[play.enemies.Count],
				monsters = new List<Monster>(),
				cleared = Array.TrueForAll(param.turnResults, won => won),
			};
			if (result.cleared)
			{
				account.cleared.Add(play.stage);
				StageCleared(account, param.themeNum, param.stageNum, play.baitNum, play.enemies);
				Achieve(account, "CLEAR", 1);
				if (play.gem != null)
					GiveGem(c, play.gem);
			}
			for (int i = 0; i < play.enemies.Count && i < param.turnResults.Length; i++)
			{
				if (!param.turnResults[i])
					continue;
				Enemy enemy = play.enemies[i];
				result.gainedXp[i] = enemy.xp;
				result.levelup |= AddXp(account.player, enemy.xp);
				Monster caught = Caught(account, enemy);
				AddFeed(account, caught, param.themeNum, param.stageNum);
				result.monsters.Add(caught);
				c.Modify.insertMonsters = c.Modify.insertMonsters ?? new List<Monster>();
				c.Modify.insertMonsters.Add(caught);
			}
			Achieve(account, "CAPTURE", result.monsters.Count);
			BestCombatRecord best;
			bestRecords.TryGetValue(play.stage, out best);
			result.bestCombatRecord = best;
			return result;
		}

		/// <summary>
		/// Experience taken into the player's level: each level needs 100 more than the one before
		/// (level 10 to 11 needs 1,000); true when a level was reached.
		/// </summary>
		static bool AddXp(Player p, int xp)
		{
			bool up = false;
			p.levelXp += xp;
			p.levelupRemainXp -= xp;
			while (p.levelupRemainXp <= 0)
			{
				p.level++;
				p.levelXp = -p.levelupRemainXp;
				p.levelupRemainXp = p.level * 100 - p.levelXp;
				up = true;
			}
			p.levelupProgressRate = 100 * p.levelXp / (p.levelXp + p.levelupRemainXp);
			return up;
		}

		/// <summary>A defeated enemy as the player's new monster.</summary>
		Monster Caught(Account account, Enemy enemy)
		{
			var monster = new Monster
			{
				playerMonsterNum = nextMonsterNum++,
				monsterNum = enemy.monsterNum,
				monsterName = enemy.monsterName,
				monsterStory = enemy.monsterStory,
				monsterRarity = enemy.monsterRarity.ToString(),
				monsterType = enemy.monsterType,
				monsterGrade = enemy.monsterGrade,
				level = enemy.level,
				deckCost = enemy.deckCost,
				newCollected = true,
				monsterStat = new MonsterStat { hp = enemy.hp, attackPower = enemy.attackPower, criticalAttackRate = enemy.criticalAttackRate, criticalAttackFactor = enemy.criticalAttackFactor },
				monsterDecks = new List<MonsterDeck>(),
			};
			account.inventory.monsters.Add(Priced(monster));
			return monster;
		}

		/// <summary>The reported score becomes the stage's best when it beats it.</summary>
		object Calculate(CombatCalculateForm form)
		{
			Play play;
			if (!plays.TryGetValue(form.stagePlayNum, out play))
				return false;
			play.score = form.score;
			RallyScore(play.account, play.stage, form.score);
			BestCombatRecord best;
			if (!bestRecords.TryGetValue(play.stage, out best) || best.bestScore < form.score)
				bestRecords[play.stage] = new BestCombatRecord { stageNum = (short)form.stageNum, playerNum = play.account.player.playerNum, nickname = play.account.player.nickname, bestScore = form.score };
			return true;
		}

		/// <summary>A retry costs 10 NEP unless a VIP free retry is named and one is left today.</summary>
		object Retry(Call c)
		{
			Account account = c.Player;
			if (c.Int("vip") == 0 || !UseFree(account, VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY, TierGift(account).retryCount))
			{
				if (account.player.nep < 10)
					throw new ApiError(3001, "NOT_ENOUGH_NEP");
				AddMoney(account.player, MoneyType.NEP, -10);
			}
			return true;
		}

		/// <summary>Takes baits of that number from the inventory, telling the client what changed.</summary>
		void TakeBait(Call c, int baitNum, int amount)
		{
			Bait bait = c.Player.inventory.baits.Find(b => b.baitNum == baitNum);
			if (bait == null || bait.amount < amount)
				throw new ApiError(3004, "NOT_ENOUGH_BAIT");
			bait.amount -= amount;
			if (bait.amount == 0)
			{
				c.Player.inventory.baits.Remove(bait);
				c.Modify.deleteBaitNums = new List<int> { baitNum };
			}
			else
				c.Modify.modifyBaits = new List<Bait> { bait };
		}
	}
}
