namespace Zenrilin.Model
{
	/// <summary>
	/// What a daily mission shows.
	/// </summary>
	public enum MissionDisplyType
	{
		NORMAL,
		MONSTER,
		BAIT
	}
}
