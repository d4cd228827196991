/*
 * Holds the bait yard's state and advances its stock over time. Update adds production in
 * proportion to the elapsed seconds and caps it at maxProduction, and IsProducting reports whether
 * the state is PRODUCT.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class BaitYardDetail
	{
		public int baitNum;
		public string baitName;
		public string baitDescription;
		public List<Monster> deckMonsters;
		public double currentProduction;
		public int maxProduction;
		public int productionTime;
		public object baitProductionEndDtm;
		public BaitProductState baitProductState;
		public bool doubleProduct;
		public int baitProductionRemainSec;

		public void Update(int elapsedSec)
		{
			if (currentProduction < maxProduction) {
				// The formula treats productionTime as minutes. With maxProduction 120 and
				// productionTime 60, the rate is 120/60/60 ≈ 0.033 per second, so 30 elapsed
				// seconds add 1.0.
				double ratio = (double)maxProduction / (double)productionTime / 60d;
				currentProduction += ratio * elapsedSec;
				if (currentProduction > maxProduction)
					currentProduction = maxProduction;
			}
		}

		public bool IsProducting {
			get {
				return baitProductState == BaitProductState.PRODUCT;
			}
		}
	}
}
