namespace Zenrilin.Model
{
	/// <summary>
	/// A gem slot kind, by slot number (the JSON sends the number); NONE is no slot.
	/// </summary>
	public enum GemSlotType
	{
		NONE = 0
	}
}
