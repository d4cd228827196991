namespace Zenrilin.Model
{
	/// <summary>
	/// The currencies: tune, essence, NEP and gacha points.
	/// </summary>
	public enum MoneyType
	{
		TUNE,
		ESSENCE,
		NEP,
		GATCHAR_POINT
	}
}
