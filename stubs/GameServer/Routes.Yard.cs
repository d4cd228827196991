// Stand-in for the game's server: the yard. Each account's tune, essence and gacha-point yards
// produce, each second, data.json's rate for each point of their workers' diligency (more by the
// yard gacha's buff while it lasts), up to what the yard tier holds; the bait yard produces its
// lure's amount over its hours. Production is worked out from the time passed (the server's
// clock) when the yard is asked for; a gather puts it in the player's money or lures.
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public class YardTier
	{
		public int maxProduction;
		public int maxDeckCost;
		public int baitMaxProduction;
		public int price;				// to reach this tier
	}

	public class YardData
	{
		public List<YardTier> tiers;
		public MoneyType tierUpMoneyType;
		public double productionPerDiligency;
		public short gatcharFee;		// NEP
		public int freeGatcharSec;
		public int buffSec;
		public double buffRate;			// the buffed yard produces this much more
		public List<YardBuff> buffs;
		public List<YardBait> baits;
	}

	public partial class Data
	{
		public YardData yard;
	}

	public partial class Account
	{
		public int yardTier = 1;
		public Dictionary<YardType, List<long>> workers = new Dictionary<YardType, List<long>>();
		public Dictionary<YardType, double> produced = new Dictionary<YardType, double>();
		public double yardTime = double.NaN;	// when production was last worked out
		public int yardBaitNum;
		public YardBuff yardBuff;
		public double yardBuffEnd, freeYardGatcharAt;
	}

	public partial class World
	{
		int nextYardBuff;

		void AddYardRoutes()
		{
			routes["/api/yard/main"] = c => Yard(c.Player);
			routes["/api/yard/gather"] = c => Gather(c, (YardType)Enum.Parse(typeof(YardType), c.Arg("yardType")));
			routes["/api/player/yard/tierup"] = c =>
			{
				Account a = c.Player;
				if (a.yardTier >= data.yard.tiers.Count)
					throw new ApiError(4801, "MAX_YARD_TIER");
				Produce(a);
				Pay(c, data.yard.tierUpMoneyType, data.yard.tiers[a.yardTier].price);
				a.yardTier++;
				return Yard(a);
			};
			routes["/api/yard/gatchar"] = c =>
			{
				Account a = c.Player;
				Produce(a);
				if (c.Bool("free"))
				{
					if (server.clock() < a.freeYardGatcharAt)
						throw new ApiError(4802, "NOT_FREE_YET");
					a.freeYardGatcharAt = server.clock() + data.yard.freeGatcharSec;
				}
				else
					Pay(c, MoneyType.NEP, data.yard.gatcharFee);
				a.yardBuff = data.yard.buffs[nextYardBuff++ % data.yard.buffs.Count];
				a.yardBuffEnd = server.clock() + data.yard.buffSec;
				YardInfo info = Yard(a);
				info.yardGatcharResult = a.yardBuff;
				return info;
			};
			routes["/api/yard/updateDeck"] = c => UpdateYardDeck(c, c.Body<UpdateYardDeckData>());
			routes["/api/yard/baits"] = c => data.yard.baits.ConvertAll(b =>
			{
				YardBait bait = Copy(b);
				Bait held = c.Player.inventory.baits.Find(h => h.baitNum == b.baitNum);
				bait.playerOwnedAmount = held == null ? 0 : held.amount;
				return bait;
			});
			routes["/api/yard/bait/cancel"] = c =>
			{
				Produce(c.Player);
				c.Player.yardBaitNum = 0;
				c.Player.produced[YardType.BAIT] = 0;
				return Yard(c.Player);
			};
		}

		List<long> Workers(Account a, YardType type)
		{
			List<long> nums;
			if (!a.workers.TryGetValue(type, out nums))
				a.workers[type] = nums = new List<long>();
			return nums;
		}

		double Produced(Account a, YardType type)
		{
			double amount;
			return a.produced.TryGetValue(type, out amount) ? amount : 0;
		}

		/// <summary>A yard's production a second from its workers' diligency.</summary>
		double Rate(Account a, YardType type)
		{
			double diligency = 0;
			foreach (long num in Workers(a, type))
			{
				Monster m = a.inventory.monsters.Find(x => x.playerMonsterNum == num);
				if (m != null && m.monsterStat != null)
					diligency += m.monsterStat.diligency;
			}
			return diligency * data.yard.productionPerDiligency;
		}

		double BuffRate(Account a, YardType type)
		{
			return a.yardBuff != null && a.yardBuff.yardType == type.ToString() ? Rate(a, type) * data.yard.buffRate : 0;
		}

		/// <summary>What the yards produced since production was last worked out, up to what they hold.</summary>
		void Produce(Account a)
		{
			double now = server.clock();
			double passed = double.IsNaN(a.yardTime) ? 0 : now - a.yardTime;
			double buffed = Math.Max(0, Math.Min(now, a.yardBuffEnd) - (now - passed));
			a.yardTime = now;
			YardTier tier = data.yard.tiers[a.yardTier - 1];
			foreach (YardType type in new[] { YardType.TUNE, YardType.ESSENCE, YardType.GATCHAR_POINT })
				a.produced[type] = Math.Min(tier.maxProduction, Produced(a, type) + Rate(a, type) * passed + BuffRate(a, type) * buffed);
			YardBait bait = data.yard.baits.Find(b => b.baitNum == a.yardBaitNum);
			if (bait != null)
				a.produced[YardType.BAIT] = Math.Min(tier.baitMaxProduction, Produced(a, YardType.BAIT) + (double)tier.baitMaxProduction / (bait.runHour * 3600) * passed);
			if (now >= a.yardBuffEnd)
				a.yardBuff = null;
		}

		List<Monster> Deck(Account a, YardType type)
		{
			return Workers(a, type).ConvertAll(num => a.inventory.monsters.Find(m => m.playerMonsterNum == num)).FindAll(m => m != null);
		}

		YardInfo Yard(Account a)
		{
			Produce(a);
			double now = server.clock();
			YardTier tier = data.yard.tiers[a.yardTier - 1];
			int buffLeft = a.yardBuff == null ? 0 : (int)Math.Ceiling(a.yardBuffEnd - now);
			Func<YardType, YardDetail> detail = type => new YardDetail
			{
				currentProduction = Produced(a, type),
				maxProduction = tier.maxProduction,
				maxDeckCost = tier.maxDeckCost,
				defaultProductivityPerSec = Rate(a, type),
				productivityPerSec = Rate(a, type),
				productivityPerSecBuffed = BuffRate(a, type),
				buffRemainSec = BuffRate(a, type) > 0 ? buffLeft : 0,
				buff = BuffRate(a, type) > 0 ? a.yardBuff : null,
				deckMonsters = Deck(a, type),
			};
			YardBait bait = data.yard.baits.Find(b => b.baitNum == a.yardBaitNum);
			return new YardInfo
			{
				tuneYard = detail(YardType.TUNE),
				essenceYard = detail(YardType.ESSENCE),
				gatcharPointYard = detail(YardType.GATCHAR_POINT),
				baitYard = new BaitYardDetail
				{
					baitNum = a.yardBaitNum,
					baitName = bait == null ? null : bait.baitName,
					baitDescription = bait == null ? null : bait.baitDescription,
					deckMonsters = Deck(a, YardType.BAIT),
					currentProduction = Produced(a, YardType.BAIT),
					maxProduction = bait == null ? 0 : tier.baitMaxProduction,
					productionTime = bait == null ? 1 : bait.runHour * 60,
					baitProductState = bait == null ? BaitProductState.NONE : BaitProductState.PRODUCT,
				},
				freeGatchar = now >= a.freeYardGatcharAt,
				freeGatcharRequiredSec = (int)Math.Max(0, Math.Ceiling(a.freeYardGatcharAt - now)),
				gatcharAvailable = true,
				gatcharFee = data.yard.gatcharFee,
				yardBuff = a.yardBuff,
				buffRemainSec = buffLeft,
			};
		}

		/// <summary>The whole units a yard produced go to the player; the rest stays.</summary>
		object Gather(Call c, YardType type)
		{
			Account a = c.Player;
			Produce(a);
			int amount = (int)Math.Floor(Produced(a, type));
			a.produced[type] = Produced(a, type) - amount;
			switch (type)
			{
				case YardType.TUNE: AddMoney(a.player, MoneyType.TUNE, amount); break;
				case YardType.ESSENCE: AddMoney(a.player, MoneyType.ESSENCE, amount); break;
				case YardType.GATCHAR_POINT: AddMoney(a.player, MoneyType.GATCHAR_POINT, amount); break;
				case YardType.BAIT:
					YardBait lure = data.yard.baits.Find(b => b.baitNum == a.yardBaitNum);
					if (amount > 0 && lure != null)
						AddBait(c, new BaitProduct { baitNum = lure.baitNum, BaitType = lure.baitType, baitName = lure.baitName, baitDescription = lure.baitDescription, baitShowType = lure.baitShowType }, amount);
					break;
			}
			return Yard(a);
		}

		/// <summary>
		/// A yard's workers: monsters of no combat deck, within the yard tier's deck cost; they
		/// leave any other yard, and the bait yard also takes the lure it is to produce.
		/// </summary>
		object UpdateYardDeck(Call c, UpdateYardDeckData deck)
		{
			Account a = c.Player;
			Produce(a);
			List<Monster> monsters = (deck.playerMonsterNums ?? new List<long>()).ConvertAll(num => a.inventory.monsters.Find(m => m.playerMonsterNum == num));
			if (monsters.Exists(m => m == null || m.isCombatMonster))
				throw new ApiError(4803, "NOT_YARD_MONSTER");
			int cost = 0;
			monsters.ForEach(m => cost += m.deckCost);
			if (deck.yardType != YardType.BAIT && cost > data.yard.tiers[a.yardTier - 1].maxDeckCost)
				throw new ApiError(4804, "OVER_DECK_COST");
			c.Modify.modifyMonsters = new List<Monster>();
			foreach (List<long> others in a.workers.Values)
				others.RemoveAll(num => monsters.Exists(m => m.playerMonsterNum == num));
			foreach (Monster m in Deck(a, deck.yardType))
			{
				m.monsterDecks = new List<MonsterDeck>();
				c.Modify.modifyMonsters.Add(m);
			}
			a.workers[deck.yardType] = monsters.ConvertAll(m => m.playerMonsterNum);
			foreach (Monster m in monsters)
			{
				m.monsterDecks = new List<MonsterDeck> { new MonsterDeck { deckType = DeckType.MAIN } };
				if (!c.Modify.modifyMonsters.Contains(m))
					c.Modify.modifyMonsters.Add(m);
			}
			if (deck.yardType == YardType.BAIT && deck.baitNum != a.yardBaitNum)
			{
				if (deck.baitNum != 0 && !data.yard.baits.Exists(b => b.baitNum == deck.baitNum && b.possibleProduct))
					throw new ApiError(4805, "NO_YARD_BAIT");
				a.yardBaitNum = deck.baitNum;
				a.produced[YardType.BAIT] = 0;
			}
			return Yard(a);
		}
	}
}
