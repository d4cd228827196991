namespace Zenrilin.Model
{
	/// <summary>
	/// A championship (rally) kind; a rally number is its value.
	/// </summary>
	public enum RallyKind
	{
		HUNTING = 1,
		STAGECLEAR = 2,
		GEM = 3,
		GEM_LEVEL = 4,
		STAGEPOINT = 5,
		MONSTER_TYPE = 6,
		SINGLE_MONSTER = 7,
		GRADE = 8,
		COST = 9,
		ELEMENT = 10,
		GEM_NUM = 11
	}
}
