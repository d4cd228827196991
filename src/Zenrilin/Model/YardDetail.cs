/*
 * Holds one resource yard's production state and advances it per tick. Update adds output from the
 * base, buffed and skilled per-second rates, doubles it while an event holds, caps it at
 * maxProduction, and counts down the buff.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
    public class YardDetail
    {
        public double currentProduction;
        public int buffedProduction;
        public int maxProduction;
        public int maxDeckCost;
        public double defaultProductivityPerSec;
        public double productivityPerSec;
        public List<Monster> deckMonsters;
        public object buffEndDtm;
        public double productivityPerSecBuffed;
        public double productivityPerSecSkilled;


		public int buffRemainSec;
		public YardBuff buff;
		
		public void Update(int elapsedSec, bool holdEvent)
		{
			if (currentProduction < maxProduction) {
				// Example: rates of 1.0, 0.5 and 0 over 10 seconds with holdEvent add 1.5 × 10 × 2
				// = 30, after which the total is clipped to maxProduction.
				currentProduction += (productivityPerSec + productivityPerSecBuffed + productivityPerSecSkilled) * elapsedSec * (holdEvent ? 2 : 1);
				if (currentProduction > maxProduction)
					currentProduction = maxProduction;
			}
			
			
			// The production step above already used the buffed rate for this whole tick. The rate
			// is zeroed only once the countdown reaches 0 or below, and buffRemainSec may be left
			// negative.
			if (buffRemainSec > 0) {
				buffRemainSec -= elapsedSec;
				
				if (buffRemainSec <= 0) {
					productivityPerSecBuffed = 0d;
				}
			}
			
		}
    }
}
