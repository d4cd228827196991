namespace Zenrilin.Model
{
	/// <summary>
	/// A yard deck to save, posted as JSON; no screen of this build fills one.
	/// </summary>
	public class UpdateYardDeckData
	{
	}
}
