namespace Zenrilin.Model
{
	/// <summary>
	/// How the player signed in.
	/// </summary>
	public enum LoginType
	{
		GUEST,
		NAVER,
		AUTO_GUEST,
		AUTO_NAVER
	}
}
