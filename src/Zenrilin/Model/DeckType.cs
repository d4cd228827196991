namespace Zenrilin.Model
{
	/// <summary>
	/// A deck: MAIN, and the combat decks whose number is the value (COMBAT1 is 1).
	/// </summary>
	public enum DeckType
	{
		MAIN = 0,
		COMBAT1 = 1,
		COMBAT2 = 2,
		COMBAT3 = 3,
		COMBAT4 = 4,
		COMBAT5 = 5
	}
}
