using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// 완료별 조우 보상
	/// </summary>
	public class RaidRewardComtable
	{
		/// <summary>
		/// 남은 HP
		/// </summary>
		public int leftHp;

		/// <summary>
		/// 1회차 네프 보상
		/// </summary>
		public int comLevel1;

		/// <summary>
		/// 2회차 네프 보상
		/// </summary>
		public int comLevel2;

		/// <summary>
		/// 3회차 네프 보상
		/// </summary>
		public int comLevel3;

		/// <summary>
		/// 4회차 네프 보상
		/// </summary>
		public int comLevel4;
		
		/// <summary>
		/// 5회차 네프 보상
		/// </summary>
		public int comLevel5;

		/// <summary>
		/// 6회차 네프 보상
		/// </summary>
		public int comLevel6;
		
		/// <summary>
		/// 7회차 네프 보상
		/// </summary>
		public int comLevel7;
		
		/// <summary>
		/// 8회차 네프 보상
		/// </summary>
		public int comLevel8;

		/// <summary>
		/// 9회차 네프 보상
		/// </summary>
		public int comLevel9;

		/// <summary>
		/// 10회차 네프 보상
		/// </summary>
		public int comLevel10;

		/// <summary>
		/// 11회차 네프 보상
		/// </summary>
		public int comLevel11;

		/// <summary>
		/// 12회차 네프 보상
		/// </summary>
		public int comLevel12;

		/// <summary>
		/// 13회차 네프 보상
		/// </summary>
		public int comLevel13;

		/// <summary>
		/// 14회차 네프 보상
		/// </summary>
		public int comLevel14;
		
		/// <summary>
		/// 15회차 네프 보상
		/// </summary>
		public int comLevel15;
		
		/// <summary>
		/// 16회차 네프 보상
		/// </summary>
		public int comLevel16;

		public List<int> rewardNepList;
		
		/// <summary>
		/// Builds a new list on each call, with comLevel1 at index 0 and comLevel16 at index 15.
		/// Call it after the fields are filled.
		/// </summary>
		public void SetRewardNep() {
			rewardNepList = new List<int>();
			rewardNepList.Add(comLevel1);
			rewardNepList.Add(comLevel2);
			rewardNepList.Add(comLevel3);
			rewardNepList.Add(comLevel4);
			rewardNepList.Add(comLevel5);
			rewardNepList.Add(comLevel6);
			rewardNepList.Add(comLevel7);
			rewardNepList.Add(comLevel8);
			rewardNepList.Add(comLevel9);
			rewardNepList.Add(comLevel10);
			rewardNepList.Add(comLevel11);
			rewardNepList.Add(comLevel12);
			rewardNepList.Add(comLevel13);
			rewardNepList.Add(comLevel14);
			rewardNepList.Add(comLevel15);
			rewardNepList.Add(comLevel16);
		}
	}
}
