namespace Zenrilin.Model
{
	/// <summary>
	/// How a rank is given: RANK a place (1, 2, ...), PERCENT the top share it falls in.
	/// </summary>
	public enum RankType
	{
		RANK,
		PERCENT
	}
}
