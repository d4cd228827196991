namespace Zenrilin.Model
{
	/// <summary>
	/// The sale of a bait in the field shop.
	/// </summary>
	public class BaitSales
	{
		public int salesNum;
		public MoneyType moneyType;
		public int price;
	}
}
