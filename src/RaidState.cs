/// <summary>
/// The raid boss state the lobby shows.
/// </summary>
public enum RaidState
{
	NONE,
	PEACE,
	COMBAT,
	BOSS_KILLED
}
