namespace Zenrilin.Model
{
	/// <summary>
	/// A yard kind.
	/// </summary>
	public enum YardType
	{
		NONE
	}
}
