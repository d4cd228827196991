namespace Zenrilin.Model
{
	/// <summary>
	/// The charge products of the money popup.
	/// </summary>
	public class Shop
	{
		public Product tuneProduct;
		public Product essenceProduct;
	}
}
