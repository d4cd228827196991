namespace Zenrilin.Model
{
	/// <summary>
	/// The stat a gem raises (its gemStatKind).
	/// </summary>
	public enum GemValueType
	{
		NONE = 0
	}
}
