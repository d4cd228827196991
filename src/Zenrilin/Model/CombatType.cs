namespace Zenrilin.Model
{
	/// <summary>
	/// How a phase's pads come: a pattern, continuously, or by tic.
	/// </summary>
	public enum CombatType
	{
		PATTERN,
		CONTINUOUS,
		TIC_DEPENDENT,
		TIC_INDEPENDENT
	}
}
