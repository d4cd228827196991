namespace Zenrilin.Model
{
	/// <summary>
	/// The charge of the "oz" store, posted as JSON; no purchase of this build fills one.
	/// </summary>
	public class OZIAPData
	{
	}
}
