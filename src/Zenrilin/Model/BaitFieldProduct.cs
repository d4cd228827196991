namespace Zenrilin.Model
{
	/// <summary>
	/// A bait shown in the field shop, together with its sale info and the owned amount.
	/// </summary>
	public class BaitFieldProduct
	{
		/// <summary>
		/// 미끼 번호
		/// </summary>
		public int baitNum;
		
		/// <summary>
		/// 미끼 타입
		/// </summary>
		public BaitType baitType;
		
		/// <summary>
		/// 미끼 이름
		/// </summary>
		public string baitName;
		
		/// <summary>
		/// 미끼 설명
		/// </summary>
		public string baitDescription;
		
		/// <summary>
		/// 할인 정보
		/// </summary>
		public BaitSales baitSale;
		
		/// <summary>
		/// 보유 수량
		/// </summary>
		public short ownAmount;
	}
}
