/// <summary>
/// The kind of fight.
/// </summary>
public enum PlayType
{
	INGAME_COMBAT,
	ESSENCE_DUNGEON,
	RAID
}
