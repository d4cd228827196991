// Stand-in for the game's server: the bait shop. data.json's lures, each with the packs it sells
// and the stages it works on; a purchase takes the pack's price and adds its count to the
// player's baits, or answers false when the money is short.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class Data
	{
		public List<BaitProduct> baitShop;
	}

	public partial class World
	{
		void AddBaitShopRoutes()
		{
			routes["/api/shop/products/bait"] = c => Lures(c.Player, c.Int("themeNum"), c.Int("stageNum"));
			routes["/api/shop/purchase/bait"] = c => BuyBait(c, c.Int("productNum"));
		}

		/// <summary>The lures that work on a stage, with the player's count of each.</summary>
		List<BaitProduct> Lures(Account account, int theme, int stage)
		{
			List<BaitProduct> lures = Copy(data.baitShop);
			lures.RemoveAll(l => !l.effectiveStages.Exists(s => s.themeNum == theme && (s.allStageEffect || s.stageNums.Contains((short)stage))));
			foreach (BaitProduct lure in lures)
			{
				Bait owned = account.inventory.baits.Find(b => b.baitNum == lure.baitNum);
				lure.amount = owned == null ? 0 : owned.amount;
			}
			return lures;
		}

		object BuyBait(Call c, int productNum)
		{
			BaitProduct lure = data.baitShop.Find(l => l.products.Exists(p => p.productNum == productNum));
			if (lure == null)
				throw new ApiError(4201, "NO_PRODUCT");
			Product pack = lure.products.Find(p => p.productNum == productNum);
			Player player = c.Player.player;
			if (!player.HasMoney(pack.priceMoneyType, pack.price))
				return false;
			AddMoney(player, pack.priceMoneyType, -pack.price);

			AddBait(c, lure, pack.baitAmount);
			return true;
		}

		/// <summary>Lures of a kind into the inventory, told to the game as an insert or a change.</summary>
		Bait AddBait(Call c, BaitProduct lure, int amount)
		{
			Bait bait = c.Player.inventory.baits.Find(b => b.baitNum == lure.baitNum);
			if (bait == null)
			{
				bait = new Bait { baitNum = lure.baitNum, playerBaitNum = lure.baitNum, baitType = lure.BaitType, baitName = lure.baitName, baitDescription = lure.baitDescription, baitShowType = lure.baitShowType };
				c.Player.inventory.baits.Add(bait);
				c.Modify.insertBaits = new List<Bait> { bait };
			}
			else
				c.Modify.modifyBaits = new List<Bait> { bait };
			bait.amount += amount;
			return bait;
		}
	}
}
