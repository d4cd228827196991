// Stand-in for the game's server: growing, upgrading and mixing monsters. Grow adds the feed's
// EXP to the target (each level takes 100, raising its stats) and removes the feed; an upgrade
// raises the target's grade and removes the feed (a normal one fails instead when data.json's
// upgradeFails says so); a mix removes its monsters and gives the monster of the next rarity from
// data.json's mix list. The prices are the fee table's, as the client works them out.
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class Data
	{
		public InventoryFee inventoryFee;
		public bool upgradeFails;
		public List<Monster> mixMonsters;
	}

	public partial class World
	{
		void AddMonsterRoutes()
		{
			routes["/api/inventory/fee"] = c => data.inventoryFee;
			routes["/api/inventory/grow"] = c => Grow(c, Owned(c, c.Longs("targetPlayerMonsterNum")[0]), Feed(c, "sourcePlayerMonsterNums"));
			routes["/api/inventory/upgrade"] = c => Upgrade(c, c.Bool("premiumUpgrade"), Owned(c, c.Longs("targetPlayerMonsterNum")[0]), Feed(c, "sourcePlayerMonsterNums"), c.Int("vip"));
			routes["/api/inventory/mix"] = c => Mix(c, Feed(c, "playerMonsterNums"));
		}

		Monster Owned(Call c, long playerMonsterNum)
		{
			Monster m = c.Player.inventory.monsters.Find(x => x.playerMonsterNum == playerMonsterNum);
			if (m == null)
				throw new ApiError(4301, "NO_MONSTER");
			return m;
		}

		List<Monster> Feed(Call c, string name)
		{
			List<Monster> feed = new List<Monster>(Array.ConvertAll(c.Longs(name), n => Owned(c, n)));
			if (feed.Count == 0)
				throw new ApiError(4302, "NO_SOURCE");
			// A locked monster is neither sold nor fed.
			if (feed.Exists(m => m.lockSell == 1))
				throw new ApiError(4308, "LOCKED_MONSTER");
			return feed;
		}

		void Pay(Call c, MoneyType type, int price)
		{
			if (!c.Player.player.HasMoney(type, price))
				throw new ApiError(4303, "NOT_ENOUGH_MONEY");
			AddMoney(c.Player.player, type, -price);
		}

		/// <summary>The monsters fed leave the inventory, and the client is told.</summary>
		void Remove(Call c, List<Monster> feed)
		{
			c.Modify.deleteMonsterNums = new List<long>();
			foreach (Monster m in feed)
			{
				c.Player.inventory.monsters.Remove(m);
				c.Modify.deleteMonsterNums.Add(m.playerMonsterNum);
			}
		}

		Monster Grow(Call c, Monster target, List<Monster> feed)
		{
			if (feed.Contains(target) || !target.growable)
				throw new ApiError(4304, "CANNOT_GROW");
			Pay(c, data.inventoryFee.growMoneyType, data.inventoryFee.CalcGrowCost(target, feed));
			Remove(c, feed);
			feed.ForEach(m => target.levelXp += m.sacrificeXp);
			while (target.levelXp >= 100 && target.level < target.maxLevelByGrade)
			{
				target.level++;
				target.levelXp -= 100;
				target.monsterStat.hp += 20;
				target.monsterStat.attackPower += 4;
			}
			Priced(target);
			if (target.level >= target.maxLevelByGrade)
			{
				target.levelXp = 0;
				target.growable = false;
			}
			target.levelupRemainXp = target.growable ? 100 - target.levelXp : 0;
			target.levelupProgressRate = target.levelXp;
			c.Modify.modifyMonsters = new List<Monster> { target };
			return target;
		}

		Monster Upgrade(Call c, bool premium, Monster target, List<Monster> feed, int vip)
		{
			if (feed.Contains(target) || !target.upgradable)
				throw new ApiError(4305, "CANNOT_UPGRADE");
			if (premium)
			{
				if (vip == 0)
					Pay(c, data.inventoryFee.premiumUpgradeMoneyType, data.inventoryFee.CalcPremiumUpgradeCost(target, feed));
			}
			else
				Pay(c, data.inventoryFee.normalUpgradeMoneyType, data.inventoryFee.CalcNormalUpgradeCost(target, feed));
			Remove(c, feed);
			if (premium || !data.upgradeFails)
			{
				target.monsterGrade++;
				target.upgradable = target.monsterGrade < MonsterGrade.HERO;
				c.Modify.modifyMonsters = new List<Monster> { target };
			}
			return target;
		}

		Monster Mix(Call c, List<Monster> mixed)
		{
			if (mixed.Count < 2 || mixed.Exists(m => m.rarity != mixed[0].rarity || !m.mixable))
				throw new ApiError(4306, "CANNOT_MIX");
			Monster made = data.mixMonsters.Find(m => m.rarity == mixed[0].rarity + 1);
			if (made == null)
				throw new ApiError(4307, "NO_HIGHER_RARITY");
			Remove(c, mixed);
			return GiveMonster(c, Copy(made));
		}
	}
}
