namespace Zenrilin.Model
{
	/// <summary>
	/// The currencies: NEP, tune, essence and gacha points. NEP is 0: a lucky bag of money type 0
	/// shows its amount beside the NEP icon (DailyLuckyBag).
	/// </summary>
	public enum MoneyType
	{
		NEP,
		TUNE,
		ESSENCE,
		GATCHAR_POINT
	}
}
