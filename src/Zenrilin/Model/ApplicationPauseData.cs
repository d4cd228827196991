namespace Zenrilin.Model
{
	/// <summary>
	/// Carries the Unity time since start when the application pauses.
	/// </summary>
	public class ApplicationPauseData
	{
		/// <summary>
		/// 게임시작시간
		/// </summary>
		public float timeSinceStart;
		
	}
}
