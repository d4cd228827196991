namespace Zenrilin.Model
{
	/// <summary>
	/// Who sent a post box item.
	/// </summary>
	public enum PostboxType
	{
		ADMIN,
		FRIEND,
		GAME
	}
}
