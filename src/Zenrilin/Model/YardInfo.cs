/*
 * Aggregates three resource yards and the bait yard and advances them together. Update counts down
 * the free gacha wait and the yard buff, then ticks each yard with the same elapsed seconds. A
 * resource yard gets the doubling flag only when the current daily event targets that yard and is
 * in time. Because there is a single daily event, at most one yard is doubled per tick.
 */
using Zenrilin.Support;

namespace Zenrilin.Model
{
    public class YardInfo
    {
        public YardDetail tuneYard;
		public YardDetail essenceYard;
		public YardDetail gatcharPointYard;
		public BaitYardDetail baitYard;

		public bool freeGatchar;
		public bool gatcharAvailable;
		public YardBuff yardBuff;
		public YardBuff yardGatcharResult;
		

		public long productionUpdateDtm;

		public short gatcharFee;

		
		
		public int freeGatcharRequiredSec;
		public int buffRemainSec;

		public void Update(int elapsedSec)
		{
			// When the wait runs out it is clamped to 0 and freeGatchar is set; nothing here
			// clears freeGatchar again.
			if (freeGatcharRequiredSec > 0) {
				freeGatcharRequiredSec -= elapsedSec;
				if (freeGatcharRequiredSec <= 0) {
					freeGatcharRequiredSec = 0;
					freeGatchar = true;
				}
			}
			
			
			// Expiry clears yardBuff itself, while each YardDetail counts down its own buffed rate
			// separately.
			if (buffRemainSec > 0) {
				buffRemainSec -= elapsedSec;
				if (buffRemainSec <= 0) {
					buffRemainSec = 0;
					yardBuff = null;
				}
			}
			
			
			// All four yard details must be non-null before Update is called, since each one is
			// used without a check.
			bool holdEvent = (Constant.dailyEvent !=null && Constant.dailyEvent.eventType == DailyEventType.TUNE_YARD && Constant.dailyEvent.isInTime);
			
			tuneYard.Update(elapsedSec, holdEvent);
			
			holdEvent = (Constant.dailyEvent !=null && Constant.dailyEvent.eventType == DailyEventType.ESSENCE_YARD && Constant.dailyEvent.isInTime);
			
			essenceYard.Update(elapsedSec, holdEvent);
			
			
			
			holdEvent = (Constant.dailyEvent !=null && Constant.dailyEvent.eventType == DailyEventType.GATCHAR_POINT_YARD && Constant.dailyEvent.isInTime);
			
			
			gatcharPointYard.Update(elapsedSec, holdEvent);
			

			baitYard.Update(elapsedSec);
		}
    }
}
