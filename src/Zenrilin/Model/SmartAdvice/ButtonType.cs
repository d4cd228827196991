namespace Zenrilin.Model.SmartAdvice
{
	/// <summary>
	/// The action button of a smart advice.
	/// </summary>
	public enum ButtonType
	{
		NONE,
		OK,
		OK_CANCEL
	}
}
