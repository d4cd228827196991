namespace Zenrilin.Model
{
	/// <summary>
	/// A daily mission kind.
	/// </summary>
	public enum MissionType
	{
		NORMAL,
		URGENCY
	}
}
