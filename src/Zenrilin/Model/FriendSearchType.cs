namespace Zenrilin.Model
{
	/// <summary>
	/// How friends are searched.
	/// </summary>
	public enum FriendSearchType
	{
		NONE
	}
}
