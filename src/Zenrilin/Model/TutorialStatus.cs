namespace Zenrilin.Model
{
	/// <summary>
	/// How far the player is through the first-run tutorial.
	/// </summary>
	public enum TutorialStatus
	{
		NONE,
		GATCHAR,
		YARD,
		DECK,
		COMPLETE
	}
}
