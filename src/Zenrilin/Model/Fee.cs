/*
 * Computes costs and a combine success value for monster grow and upgrade actions from fee tables.
 * Every table lookup uses the ToString() of a rarity or monsterGrade as its key, so a name missing
 * from its table throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class InventoryFee
	{
		public short growBaseFee;
		public MoneyType growMoneyType;
		public Dictionary<string, short> normalUpgradeFee;
		public MoneyType normalUpgradeMoneyType;
        public Dictionary<string, Dictionary<string, short>> premiumUpgradeBaseFee;
        public Dictionary<string, short> premiumUpgradeSubtractionFee;
        public Dictionary<string, short> premiumUpgradeBonusRate;
		public double upgradeProbSource;
		public MoneyType premiumUpgradeMoneyType;
        public Dictionary<string, double> upgradeProbBase;
        public Dictionary<string, double> upgradeProbMultiSource;

		public int CalcGrowCost(Monster target, List<Monster> source)
		{
			return (int)(target.level * growBaseFee * source.Count);
		}
		
		public int CalcNormalUpgradeCost(Monster target, List<Monster> source)
		{
			return normalUpgradeFee[target.rarity.ToString()] * source.Count;
		}
		
		/// <summary>
		/// Worked example: base 1000 and two sources with subtraction fees of 100 each and bonus
		/// rates of 10 and 20 give 200 and 130. The multiply and divide bind before the minus, so
		/// the result is 1000 - 200*130/100 = 740, which is then floored and clamped at 0.
		/// </summary>
		public int CalcPremiumUpgradeCost(Monster target, List<Monster> source)
		{
			int resultCost = premiumUpgradeBaseFee[target.rarity.ToString()][target.monsterGrade.ToString()];
			int subtractionCost = 0;
			int totalBonusRate = 100;
			
			foreach(Monster m in source)
			{
				subtractionCost += premiumUpgradeSubtractionFee[m.rarity.ToString()];
				totalBonusRate += (int)premiumUpgradeBonusRate[m.monsterGrade.ToString()];
			}
			
			return Math.Max(0, (int)Math.Floor(resultCost - subtractionCost * totalBonusRate / 100f));
		}
		
		/// <summary>
		/// probSource starts at 1 and gains each source's grade multiplier. Base 0.2,
		/// upgradeProbSource 0.05 and two sources at 0.1 each give (0.2+0.1)*100*1.2 = 36, a
		/// percent-scale value with no upper cap.
		/// </summary>
		public double CalcCombineProbability(Monster target, List<Monster> source)
		{
			double probSource = 1f;
			
			source.ForEach(m => probSource += upgradeProbMultiSource[m.monsterGrade.ToString()]);
			double probBase = upgradeProbBase[target.monsterGrade.ToString()];
			
			return (probBase + upgradeProbSource * source.Count) * 100f * probSource;
		}
	}
	
	public class ImagePopupNotice
	{
	    public short num;
	    public string imgUrl;
	    public string linkUrl;
	}
}
