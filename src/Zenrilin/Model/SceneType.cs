namespace Zenrilin.Model
{
	/// <summary>
	/// The scene a feed list is asked for.
	/// </summary>
	public enum SceneType
	{
		ALL,
		MAIN
	}
}
