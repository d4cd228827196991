namespace Zenrilin.Model.SmartAdvice
{
	/// <summary>
	/// When a smart advice is checked.
	/// </summary>
	public enum CheckPoint
	{
		ENTER,
		CLEAR,
		COMPLETE_EXPAND_SLOT,
		RESERVED_4
	}
}
