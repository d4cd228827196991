namespace Zenrilin.Model
{
	/// <summary>
	/// The raid rank band a reward is for.
	/// </summary>
	public enum RankRewardSection
	{
		FIRST,
		TWO_FIVE,
		SIX_TEN,
		ELEVEN_TWENTY,
		TWENTYONE_TEN,
		TWENTYONE_THIRTY,
		FIFTYONE_SEVENTY_FIVE,
		SEVENTY_SIX_HUNDRED
	}
}
