// Stand-in for the game's server: the inventory's sales, extensions and decks. A monster sells for
// ten TUNE a level, a bait for its sell price; five more monster slots or fifty more gem slots, or
// one more combat deck, cost 50 NEP; a saved combat deck is what the monsters' decks say after;
// a lock keeps a monster from being sold or fed.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class World
	{
		const int ExtendPrice = 50;

		/// <summary>A monster priced for a sale: ten TUNE a level.</summary>
		static Monster Priced(Monster m)
		{
			m.sellPrice = m.level * 10;
			return m;
		}

		void AddInventoryRoutes()
		{
			routes["/api/inventory/sell"] = c => SellMonsters(c, Feed(c, "playerMonsterNums"));
			routes["/api/inventory/sell/bait"] = c => SellBait(c, c.Int("baitNum"), c.Int("amount"));
			routes["/api/inventory/extend"] = c => { Pay(c, MoneyType.NEP, ExtendPrice); c.Player.player.inventorySlot += 5; return true; };
			routes["/api/inventory/gemextend"] = c => { Pay(c, MoneyType.NEP, ExtendPrice); c.Player.player.gemInventorySlot += 50; return true; };
			routes["/api/inventory/expandCombatDeck"] = c =>
			{
				if (c.Player.player.usableCombatDeckCount >= 5)
					throw new ApiError(4501, "NO_MORE_DECK");
				Pay(c, MoneyType.NEP, ExtendPrice);
				c.Player.player.usableCombatDeckCount++;
				return true;
			};
			routes["/api/inventory/updateCombatDeck"] = c => SaveDeck(c, c.Body<UpdateCombatDeckData>());
			routes["/api/inventory/lock"] = c => Lock(c, 1);
			routes["/api/inventory/unlock"] = c => Lock(c, 0);
		}

		/// <summary>The monsters locked (1) or unlocked (0), told to the client.</summary>
		object Lock(Call c, int locked)
		{
			c.Modify.modifyMonsters = new List<Monster>(System.Array.ConvertAll(c.Longs("playerMonsterNums"), n => Owned(c, n)));
			c.Modify.modifyMonsters.ForEach(m => m.lockSell = locked);
			return true;
		}

		List<MonsterSellResult> SellMonsters(Call c, List<Monster> sold)
		{
			if (sold.Exists(m => !m.isFreeMonster))
				throw new ApiError(4502, "MONSTER_IN_DECK");
			Remove(c, sold);
			var results = new List<MonsterSellResult>();
			foreach (Monster m in sold)
			{
				AddMoney(c.Player.player, MoneyType.TUNE, m.sellPrice);
				results.Add(new MonsterSellResult { playerMonsterNum = m.playerMonsterNum, moneyType = MoneyType.TUNE, price = m.sellPrice });
			}
			return results;
		}

		BaitSellResult SellBait(Call c, int baitNum, int amount)
		{
			Bait bait = c.Player.inventory.baits.Find(b => b.baitNum == baitNum);
			if (bait == null || amount < 1 || bait.amount < amount)
				throw new ApiError(4503, "NOT_ENOUGH_BAIT");
			bait.amount -= amount;
			AddMoney(c.Player.player, bait.sellMoneyType, bait.sellPrice * amount);
			if (bait.amount == 0)
			{
				c.Player.inventory.baits.Remove(bait);
				c.Modify.deleteBaitNums = new List<int> { baitNum };
			}
			else
				c.Modify.modifyBaits = new List<Bait> { bait };
			return new BaitSellResult { baitNum = baitNum };
		}

		/// <summary>The deck's monsters, in their slots from 1; those that left it lose it.</summary>
		object SaveDeck(Call c, UpdateCombatDeckData deck)
		{
			var type = (DeckType)deck.deckNum;
			if (deck.deckNum < 1 || deck.deckNum > c.Player.player.usableCombatDeckCount || deck.playerMonsterNums == null || deck.playerMonsterNums.Count > 3)
				throw new ApiError(4504, "INVALID_DECK");
			var changed = new List<Monster>();
			foreach (Monster m in c.Player.inventory.monsters)
				if (m.monsterDecks != null && m.monsterDecks.RemoveAll(d => d.deckType == type) > 0)
					changed.Add(m);
			for (int i = 0; i < deck.playerMonsterNums.Count; i++)
			{
				Monster m = Owned(c, deck.playerMonsterNums[i]);
				m.monsterDecks = m.monsterDecks ?? new List<MonsterDeck>();
				m.monsterDecks.Add(new MonsterDeck { deckType = type, deckNum = (short)(i + 1) });
				if (!changed.Contains(m))
					changed.Add(m);
			}
			c.Modify.modifyMonsters = changed;
			c.Player.player.lastUseCombatDeckNum = deck.deckNum;
			return true;
		}
	}
}
