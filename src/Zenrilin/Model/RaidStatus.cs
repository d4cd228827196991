namespace Zenrilin.Model
{
	/// <summary>
	/// A raid boss state on the server.
	/// </summary>
	public enum RaidStatus
	{
		RUNNING,
		END,
		ACCOUNTS,
		EXPIRED
	}
}
