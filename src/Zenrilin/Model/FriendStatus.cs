namespace Zenrilin.Model
{
	/// <summary>
	/// A friend state.
	/// </summary>
	public enum FriendStatus
	{
		NONE
	}
}
