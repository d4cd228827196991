namespace Zenrilin.Model
{
	/// <summary>
	/// A championship reward kind.
	/// </summary>
	public enum ChampionshipRewardType
	{
		NEP,
		BAIT,
		GEM,
		SPECIAL
	}
}
