namespace Zenrilin.Model
{
	/// <summary>
	/// How a rank is given.
	/// </summary>
	public enum RankType
	{
		PERCENT
	}
}
