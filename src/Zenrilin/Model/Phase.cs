namespace Zenrilin.Model
{
	/// <summary>
	/// A combat phase: the player attacks (OFFENCE, also named ATTACK and, as the first phase of a fight, PHASE_1ST) or defends.
	/// </summary>
	public enum Phase
	{
		OFFENCE = 0,
		DEFENCE = 1,
		ATTACK = OFFENCE,
		PHASE_1ST = OFFENCE
	}
}
