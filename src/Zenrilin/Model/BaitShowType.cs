namespace Zenrilin.Model
{
	/// <summary>
	/// The shop section a bait shows in.
	/// </summary>
	public enum BaitShowType
	{
		COMMON,
		THEME,
		STAGE,
		MONSTER
	}
}
