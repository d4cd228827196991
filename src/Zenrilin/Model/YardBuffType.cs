namespace Zenrilin.Model
{
	/// <summary>
	/// A yard buff kind.
	/// </summary>
	public enum YardBuffType
	{
		NONE
	}
}
