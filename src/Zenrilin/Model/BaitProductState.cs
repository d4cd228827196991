namespace Zenrilin.Model
{
	/// <summary>
	/// A yard bait production state: none chosen, or a lure being produced.
	/// </summary>
	public enum BaitProductState
	{
		NONE,
		PRODUCT
	}
}
