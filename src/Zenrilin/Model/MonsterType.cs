namespace Zenrilin.Model
{
	/// <summary>
	/// A monster kind: fighter (also named COMBAT and ATK_MONSTER) or worker; NONE when no kind is set.
	/// </summary>
	public enum MonsterType
	{
		NONE = 0,
		FIGHTER = 1,
		WORKER = 2,
		COMBAT = FIGHTER,
		ATK_MONSTER = FIGHTER
	}
}
