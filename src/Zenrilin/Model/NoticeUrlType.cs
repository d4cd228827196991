namespace Zenrilin.Model
{
	/// <summary>
	/// Where a notice links to.
	/// </summary>
	public enum NoticeUrlType
	{
		NONE
	}
}
