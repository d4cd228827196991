namespace Zenrilin.Model
{
	/// <summary>
	/// A bait kind.
	/// </summary>
	public enum BaitType
	{
		ENABLE_STAGE
	}
}
