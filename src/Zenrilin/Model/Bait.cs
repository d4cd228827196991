using System.Collections.Generic;

namespace Zenrilin.Model
{ 
	/// <summary>
	/// 미끼(아이템)
	/// </summary>
	public class Bait
	{
		/// <summary>
		/// 미끼번호
		/// </summary>
		public int baitNum;
		
		/// <summary>
		/// 유저에 셋팅된 미끼번호
		/// </summary>
		public int playerBaitNum;
		
		/// <summary>
		/// 미끼타입
		/// </summary>
		public BaitType baitType;
		
		/// <summary>
		/// 갯수
		/// </summary>
		public int amount;
		
		/// <summary>
		/// 이름
		/// </summary>
		public string baitName;
		
		/// <summary>
		/// 설명
		/// </summary>
		public string baitDescription;
		
		/// <summary>
		/// 이펙트 몬스터
		/// </summary>
		public MonsterCollectionData effectMonster;
		
		/// <summary>
		/// 이펙트 테마, 스테이지
		/// </summary>
		public List<ThemeStageInfo> effectThemes;
		
		/// <summary>
		/// 판매가격
		/// </summary>
		public int sellPrice;
		
		/// <summary>
		/// 판매 재화 타입
		/// </summary>
		public MoneyType sellMoneyType;
		
		/// <summary>
		/// 미끼 출력 노출 구분
		/// </summary>
		public BaitShowType baitShowType;
	
		/// <summary>
		/// Only baitNum is copied, and all other fields keep their defaults.
		/// </summary>
		public Bait(BaitFieldProduct o)
		{
			this.baitNum = o.baitNum;
		}
		/// <summary>
		/// Only baitNum is copied, and all other fields keep their defaults.
		/// </summary>
		public Bait(BaitProduct o)
		{
			this.baitNum = o.baitNum;
		}
		
		/// <summary>
		/// 미끼 번호를 지정하지 않으면 사용할 수 없다.
		/// </summary>
		public Bait ()
		{
		}
	}
}
