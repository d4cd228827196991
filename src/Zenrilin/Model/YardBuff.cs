using System;


namespace Zenrilin.Model
{		
	
	/// <summary>
	/// A yard buff whose type fields arrive as strings and are parsed into enums.
	/// </summary>
	public class YardBuff
	{
		public int buffNum;				// 버프번호
		public string buffName;			// 버프명
		public string buffDescription;		// 버프설명
		public string yardType;				// 영향을 받는 가챠 재화 야드 타입
		public string buffType;				// 영향을 받는 확률 타입( 전체 또는 특정 몬스터, 종족, 속성)
		public YardType YardType
		{
			get {
				// Enum.Parse throws if the string is null or does not name a YardType member.
				return (YardType)Enum.Parse(typeof(YardType), this.yardType);
			}
		}
		public YardBuffType getYardBuffType
		{
			get {
				return (YardBuffType)Enum.Parse(typeof(YardBuffType), this.buffType);
			}
		}
	}	
}
