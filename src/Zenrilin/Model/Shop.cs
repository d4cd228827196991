using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// The charge products of the money popup and the NEP packs of the NEP popup.
	/// </summary>
	public class Shop
	{
		public Product tuneProduct;
		public Product essenceProduct;
		public List<Product> nepProducts;
	}
}
