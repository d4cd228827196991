namespace Zenrilin.Model
{
	/// <summary>
	/// Payload for a customer inquiry.
	/// </summary>
	public class CustomerRequestData
	{
		/// <summary>
		/// 문의 타입
		/// </summary>
		public string type;
		
		/// <summary>
		/// 문의 제목
		/// </summary>
		public string title;
		
		/// <summary>
		/// 문의 내용
		/// </summary>
		public string content;
		
		/// <summary>
		/// 보내는 이메일
		/// </summary>
		public string replyMail;

		/// <summary>
		/// OS 버전
		/// </summary>
		public string osVersion;

		/// <summary>
		/// 디바이스
		/// </summary>
		public string device;

		/// <summary>
		/// iap상품 유형
		/// </summary>
		public string iapProductType;

		/// <summary>
		/// 디바이스 무결성을 위한 ID
		/// </summary>
		public string deviceId;
	}
}
