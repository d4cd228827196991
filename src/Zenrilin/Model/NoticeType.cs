namespace Zenrilin.Model
{
	/// <summary>
	/// A notice kind.
	/// </summary>
	public enum NoticeType
	{
		NONE
	}
}
