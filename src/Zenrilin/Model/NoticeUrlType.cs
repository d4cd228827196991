namespace Zenrilin.Model
{
	/// <summary>
	/// What a notice's link opens: a web page, or a screen of the game named by its url.
	/// </summary>
	public enum NoticeUrlType
	{
		NONE,
		WEB,
		SCENE
	}
}
