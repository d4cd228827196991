/*
 * In-app purchase request models that carry signed data, its signature and a product number.
 */
namespace Zenrilin.Model
{
	public class IAPInfo
	{
		public string signedData;
		public string signature;
		public int productNum;
		public int apple;
		public string sc;
	}
	
	public class IapQQ
	{
		public int productNum;
		public string username;
        public string gameId = "252";		// Zeus 게임 id 정보
	}
}
