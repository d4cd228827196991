namespace Zenrilin.Model
{
	/// <summary>
	/// Push notification switches sent to the server.
	/// </summary>
	public class PushSettingUpdateData
	{
		/// <summary>
		/// 튠지옥 알림 수신 여부
		/// </summary>
		public bool tuneYardPush;
		
		/// <summary>
		/// 에센스지옥 알림 수신 여부
		/// </summary>
		public bool essenceYardPush;
		
		/// <summary>
		/// 가챠바포인트지옥 알림 수신 여부
		/// </summary>
		public bool gatcharPointYardPush;
		
		/// <summary>
		/// 미끼상점 알림 수신 여부
		/// </summary>
		public bool baitYardPush;

		public bool eventPush;

		/// <summary> 조우의결의 알림 푸시 수신 여부 </summary>
		public bool raidPush;
	}
}
