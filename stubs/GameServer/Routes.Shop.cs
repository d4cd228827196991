// Stand-in for the game's server: the money shop. A tune or essence charge costs its product's
// price and fills that money to its maximum, three a day and the VIP tier's free ones. A NEP pack
// is added for the store receipt the game sends only when the store (the phone stand-in, which
// answers unpaid unless a test says paid) gave it for a paid purchase of that pack, once; its
// price counts as VIP points. The bill check of the QQ store answers unpaid.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class Data
	{
		public Shop shop;
	}

	public partial class World
	{
		int nextBill;

		void AddShopRoutes()
		{
			routes["/api/shop/main"] = c => data.shop;
			routes["/api/shop/charge/tune"] = c => Charge(c, MoneyType.TUNE, data.shop.tuneProduct);
			routes["/api/shop/charge/essence"] = c => Charge(c, MoneyType.ESSENCE, data.shop.essenceProduct);
			routes["/api/shop/charge/nep"] = c =>
			{
				IAPInfo receipt = c.Body<IAPInfo>();
				Product pack = data.shop.nepProducts.Find(p => p.productNum == receipt.productNum);
				if (pack == null)
					throw new ApiError(4801, "NO_PRODUCT");
				// Only a receipt the store gave for a paid purchase of this pack counts, once.
				if (receipt.signedData == null || !receipt.signedData.Contains("\"" + pack.iapProductId + "\"") || !com.unity3d.player.PhoneActivity.Redeem(receipt.signedData, receipt.signature))
					throw new ApiError(4803, "IAP_PURCHASE_CANCEL");
				AddMoney(c.Player.player, MoneyType.NEP, pack.amount);
				c.Player.vipPoint = Vip(c.Player).vipPoint + pack.price;
				return true;
			};
			routes["/api/shop/charge/qqnep"] = c => "bill" + (++nextBill);
			routes["/api/shop/charge/qqcheck"] = c => new IapResult { result = 2 };
		}

		object Charge(Call c, MoneyType money, Product product)
		{
			Player player = c.Player.player;
			bool tune = money == MoneyType.TUNE;
			VIPDaily daily = Daily(c.Player);
			if ((tune ? player.chargeTune : player.chargeEssence) >= 3 + (tune ? daily.freeTune : daily.freeEssence))
				throw new ApiError(4802, "POPUP_NO_REMAIN_COUNT");
			Pay(c, product.priceMoneyType, product.price);
			if (tune)
			{
				player.tune = player.maxTune;
				player.chargeTune++;
			}
			else
			{
				player.essence = player.maxEssence;
				player.chargeEssence++;
			}
			return true;
		}
	}
}
