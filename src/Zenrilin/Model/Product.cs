namespace Zenrilin.Model
{
	/// <summary>
	/// Something the shop sells: a gacha draw, a charge of tune or essence, a NEP pack, a bait pack.
	/// </summary>
	public class Product
	{
		public int productNum;
		public string shopType;
		public string name;
		public string description;
		public string imgUrl;
		public string iapProductId;				// the store's id of a NEP pack
		public MoneyType priceMoneyType;
		public int price;
		public int amount;
		public int baitAmount;					// baits in a bait pack
		public bool free;						// a free draw is ready
		public float remainFreeTime;			// seconds until the next free draw
		public float remainFreeTimeLastUpdated;	// Time.realtimeSinceStartup when remainFreeTime was read

		/// <summary>
		/// The player can't pay the price.
		/// </summary>
		public bool NoMoney(Player player)
		{
			return !player.HasMoney(priceMoneyType, price);
		}
	}
}
