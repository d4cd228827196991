using System;

namespace Zenrilin.Model
{
	/// <summary>
	/// 조우의2 에서 사용되는 몬스터
	/// </summary>
	[System.Serializable]
	public class RaidMonster
	{
		/// <summary>
		/// 몬스터 번호
		/// </summary>
		public int monsterNum;

		/// <summary>
		/// 유저당 추가되는 hp(유저 5명->5배)
		/// </summary>
		public int needCount;

		/// <summary>
		/// 유저당 감소되는 ap(5명->5배)
		/// </summary>
		public int minDamage;

		/// <summary>
		/// 몬스터 이름
		/// </summary>
		public string monsterName;

		/// <summary>
		/// 몬스터 스토리
		/// </summary>
		public string monsterStory;

		/// <summary>
		/// 몬스터 이미지 url
		/// </summary>
		public string imgUrl;

		/// <summary>
		/// 생성 일시
		/// </summary>
		public long createDtm;

		/// <summary>
		/// 마지막 수정일
		/// </summary>
		public long updateDtm;

		/// <summary>
		/// 몬스터 희귀도
		/// </summary>
		public MonsterRarity monsterRarity;
	}
}
