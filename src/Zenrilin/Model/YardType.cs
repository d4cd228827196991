namespace Zenrilin.Model
{
	/// <summary>
	/// A yard kind: what it produces (the settings' push keys yard1..yard4 in this order).
	/// </summary>
	public enum YardType
	{
		TUNE,
		ESSENCE,
		GATCHAR_POINT,
		BAIT
	}
}
