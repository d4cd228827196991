namespace Zenrilin.Model
{
	/// <summary>
	/// Per-player settings returned by the server.
	/// </summary>
	public class ConfigurationResult
	{
		public int playerNum;
		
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
		
		/// <summary>
		/// 클라이언트 버전
		/// </summary>
		public string appVersion;
		
		/// <summary>
		/// 상품 타입 목록
		/// </summary>
		public string[] iapProductTypes;
		
		/// <summary>
		/// 문의 타입 목록
		/// </summary>
		public string[] questionTypes;
		
		/// <summary>
		/// 추천 광고에 사용될 데이터 표시를 위한 스왑 플래그
		/// </summary>
		public bool addRecommend;
		
		/// <summary>
		/// 쿠팡 노출 플레그
		/// </summary>
		public bool coupang;
	}
}
