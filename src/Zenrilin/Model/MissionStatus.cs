namespace Zenrilin.Model
{
	/// <summary>
	/// A daily mission state: offered, taken, done.
	/// </summary>
	public enum MissionStatus
	{
		RECEIVE,
		PERFORM,
		COMPLETE
	}
}
