namespace Zenrilin.Model
{
	/// <summary>
	/// The raid boss HP band shown in the lobby.
	/// </summary>
	public enum RaidVerticalIndex
	{
		DEFAULT,
		ON,
		HALF,
		OVER
	}
}
