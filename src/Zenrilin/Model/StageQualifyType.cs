namespace Zenrilin.Model
{
	/// <summary>
	/// What opens a stage.
	/// </summary>
	public enum StageQualifyType
	{
		NONE,
		WIN_COUNT,
		MONSTER_COLLECT
	}
}
