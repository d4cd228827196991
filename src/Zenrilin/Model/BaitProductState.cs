namespace Zenrilin.Model
{
	/// <summary>
	/// A yard bait production state.
	/// </summary>
	public enum BaitProductState
	{
		PRODUCT
	}
}
