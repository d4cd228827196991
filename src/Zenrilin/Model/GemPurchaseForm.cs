namespace Zenrilin.Model
{
	/// <summary>
	/// A gem draw chosen in the gem gacha popup: which product, how many.
	/// </summary>
	public class GemPurchaseForm
	{
		public Product product;
		public int amount;
	}
}
