namespace Zenrilin.Model
{
	/// <summary>
	/// An account kind.
	/// </summary>
	public enum UserType
	{
		NONE
	}
}
