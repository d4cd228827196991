namespace Zenrilin.Model
{
	/// <summary>
	/// What a post box item holds.
	/// </summary>
	public enum PostboxItemType
	{
		NEP,
		TUNE,
		ESSENCE,
		GATCHAR_POINT,
		MONSTER,
		BAIT_PRODUCT,
		BAIT_CREATE,
		GEM,
		GEM_GATCHAR
	}
}
