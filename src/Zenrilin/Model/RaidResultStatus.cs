namespace Zenrilin.Model
{
	/// <summary>
	/// A raid result state.
	/// </summary>
	public enum RaidResultStatus
	{
		NONE
	}
}
