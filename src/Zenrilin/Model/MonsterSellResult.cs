namespace Zenrilin.Model
{
	/// <summary>
	/// What selling one monster paid.
	/// </summary>
	public class MonsterSellResult
	{
		public long playerMonsterNum;
		public MoneyType moneyType;
		public int price;
	}
}
