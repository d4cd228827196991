namespace Zenrilin.Model
{
	/// <summary>
	/// Registration payload for the device token.
	/// </summary>
	public class GCMRequestData
	{
		/// <summary>
		/// 단말기 식별자
		/// </summary>
		public string di;
		
		/// <summary>
		/// 디바이스 토큰
		/// </summary>
		public string dt;
		
		/// <summary>
		/// gcm 타입 리터럴=C2DM으로 고정해 놓는다 
		/// </summary>
		public string pt = "C2DM";
	}
}
