namespace Zenrilin.Model
{
	/// <summary>
	/// An account state from the login.
	/// </summary>
	public enum UserStatus
	{
		NORMAL,
		NEED_TERM_AGREEMENT,
		SERVER_NOT_SELECTED,
		NOT_CREATE_PLAYER,
		BLOCK
	}
}
