// Stand-in for the game's server: the gacha. A draw takes its price from the player (a premium
// machine's draw is free when the player's free draw is ready) and hands out the monsters of
// data.json's gacha list in turn, into the inventory; no odds are worked out.
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	/// <summary>data.json's gacha: the machines' products and the monsters they hand out.</summary>
	public class GachaData
	{
		public GatcharProduct products;
		public List<Monster> monsters;
	}

	public partial class Data
	{
		public GachaData gacha;
	}

	public partial class World
	{
		int nextGachaMonster;

		void AddGachaRoutes()
		{
			routes["/api/gatchar/main"] = c => data.gacha.products;
			routes["/api/gatchar/do/normal"] = c => Draw(c, c.Int("productNum") == data.gacha.products.normalGatchars.productNum ? data.gacha.products.normalGatchars : null, c.Int("amount"));
			routes["/api/gatchar/do/premium"] = c =>
			{
				int num = c.Int("productNum");
				return Draw(c, data.gacha.products.betterGatchars.Find(p => p.productNum == num) ?? data.gacha.products.bestGatchars.Find(p => p.productNum == num), 1);
			};
		}

		List<GatcharResult> Draw(Call c, Product product, int amount)
		{
			Player player = c.Player.player;
			if (product == null || amount < 1)
				throw new ApiError(4101, "NO_PRODUCT");
			bool better = data.gacha.products.betterGatchars.Contains(product);
			bool best = data.gacha.products.bestGatchars.Contains(product);
			if (better && player.freeBestGatchar == 1)
				player.freeBestGatchar = 0;
			else if (best && player.freePremiumGatchar == 1)
				player.freePremiumGatchar = 0;
			else
			{
				if (!player.HasMoney(product.priceMoneyType, product.price * amount))
					throw new ApiError(4102, "NOT_ENOUGH_MONEY");
				AddMoney(player, product.priceMoneyType, -product.price * amount);
			}
			// The best machine's draws count towards its sure draw.
			if (best)
				player.gatcharMileage = player.gatcharMileage >= player.gatcharMileageMax ? 0 : player.gatcharMileage + 1;

			var results = new List<GatcharResult>();
			for (int i = 0; i < amount; i++)
				results.Add(new GatcharResult { resultMonster = GiveMonster(c, Copy(data.gacha.monsters[nextGachaMonster++ % data.gacha.monsters.Count])) });
			return results;
		}

		/// <summary>A new monster (drawn, mixed or in a lucky bag) into the inventory, told to the game as an insert.</summary>
		Monster GiveMonster(Call c, Monster monster)
		{
			Priced(monster);
			monster.playerMonsterNum = nextMonsterNum++;
			monster.newCollected = true;
			c.Player.inventory.monsters.Add(monster);
			c.Modify.insertMonsters = c.Modify.insertMonsters ?? new List<Monster>();
			c.Modify.insertMonsters.Add(monster);
			return monster;
		}
	}
}
