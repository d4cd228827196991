/*
 * Collects the numbers of one combat run in per-stage buckets and turns them into scores and
 * daily-mission results. An Init overload must run first to create the lists and seed bucket 0.
 * Writes then go to the bucket at resultIndex, which SetResultNext or ED_SetResultNext advance
 * while appending fresh zero entries. Overloads taking startIndex read bucket startIndex / 10, so
 * indexes 0 to 9 share bucket 0 and 23 maps to bucket 2. Combo and damage totals pass through the
 * integrity object under string keys, and CheckMissionComplete compares the pad counters with each
 * pending mission.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Support;

namespace Zenrilin.Model
{
	public class CombatResult
	{
		public CombatIntegrity integrity;
		public int themeNum;
		public int stageNum;
		public bool baitUsed;
		public bool hard;
		public bool giveUp;
		public bool reStage;
		public bool levelUp;
		public bool maxCostIncrease;
		public bool isFailToGetTarget;
		public List<Enemy> enemies;

		private int						resultIndex;        //화면에서 쓰는 changeStage의 횟수
		private bool					winning;
		private int						retryCount;
		
		private List<int>				exp;				//대전은 3stage, 대미궁은 10stage
		
		/// <summary>
		/// Writers index these lists by resultIndex. Each Init seeds one zero entry and each
		/// advance appends one, so a bucket's entries share an index across lists.
		/// </summary>
		private List<float>				maxCombatTime;
		private List<float>				realCombatTime;
		private List<int>				allPadCount;
		private List<int>				clearPadCount;
		private List<float>				clearPadTime;

		private int						maxComboCount;
		private List<int>				eachMaxCombo;		// 대미궁과 모험던전에서 각각의 맥콤보를 기록
		private List<int>				failCount;
		
		public List<PlayerDailyMission>	dailyMission;
		private List<int>				completeMission;

		private int 					offencePadClearCount;
		private int						defencePadClearCount;
		private int 					slicePadClearCount;
		private int						multiTouchPadClearCount;
		
		private long					totalDamage;

		public CombatResult()
		{
		
		}
		
		/// <summary>
		/// This overload seeds exp with three zero entries and leaves eachMaxCombo and enemies as
		/// they were. Members that read those two lists rely on the other Init.
		/// </summary>
		public void Init(CombatIntegrity integ)
		{
			integrity = integ;

			resultIndex			= 0;
			exp 				= new List<int>();
			maxCombatTime   	= new List<float>();
			realCombatTime  	= new List<float>();
            allPadCount			= new List<int>();
            clearPadCount   	= new List<int>();
            clearPadTime		= new List<float>();
            maxComboCount   	= 0;
            failCount			= new List<int>();
			dailyMission		= new List<PlayerDailyMission>();
			completeMission		= new List<int>();

			exp.Add(0);
			exp.Add(0);
			exp.Add(0);
			maxCombatTime.Add(0f);
			realCombatTime.Add(0f);
			allPadCount.Add(0);
			clearPadCount.Add(0);
			clearPadTime.Add(0);
            failCount.Add(0);
			
			reStage = false;
        }

        /// <summary>
        /// Starts a run with one enemy: eachMaxCombo and enemies get their first entries here while
        /// exp stays empty, and GetExp(startIndex) sums the enemies' xp instead.
        /// </summary>
        public void Init(CombatIntegrity integ, Enemy enemy)
        {
            integrity = integ;

            resultIndex = 0;
            exp = new List<int>();
            maxCombatTime = new List<float>();
            realCombatTime = new List<float>();
            allPadCount = new List<int>();
            clearPadCount = new List<int>();
            clearPadTime = new List<float>();
            maxComboCount = 0;
            eachMaxCombo  = new List<int>();
            failCount = new List<int>();
            dailyMission = new List<PlayerDailyMission>();
            completeMission = new List<int>();
            enemies = new List<Enemy>();

            maxCombatTime.Add(0f);
            realCombatTime.Add(0f);
            allPadCount.Add(0);
            clearPadCount.Add(0);
            clearPadTime.Add(0);
            failCount.Add(0);

            reStage = false;
            
            eachMaxCombo.Add(0);
            enemies.Add(enemy);
        }

		public void AddDailyMission(PlayerDailyMission mission)
		{
			dailyMission.Add(mission);
		}

		public void AddOffencePadClearCount()
		{
			offencePadClearCount++;
		}

		public int GetOffencePadClearCount()
		{
			return offencePadClearCount;
		}

		public void AddDefencePadClearCount()
		{
			defencePadClearCount++;
		}
		
		public int GetDefencePadClearCount()
		{
			return defencePadClearCount;
		}

        public void AddSlicePadClearCount()
        {
            slicePadClearCount++;
        }

        public int GetSlicePadClearCount()
        {
            return slicePadClearCount;
        }

        public void AddMultiTouchClearCount()
        {
            multiTouchPadClearCount++;
        }
        
        public int GetMultiTouchPadClearCount()
        {
            return multiTouchPadClearCount;
        }

		public void SetResultNext()
		{
			resultIndex++;
			// Advances to a new bucket by appending a zero to each per-bucket list except
			// eachMaxCombo and exp.
			maxCombatTime.Add(0f);
			realCombatTime.Add(0f);
			allPadCount.Add(0);
			clearPadCount.Add(0);
			clearPadTime.Add(0);
            failCount.Add(0);
		}

        public void ED_SetResultNext()
        {
            resultIndex++;
			
			// Grows the lists only when eachMaxCombo has no entry at resultIndex yet. eachMaxCombo
			// is the list SetResultNext does not extend, so it serves as the length check here.
			if (eachMaxCombo.Count < resultIndex + 1)
            {
				eachMaxCombo.Add(0);
				maxCombatTime.Add(0f);
                realCombatTime.Add(0f);
                allPadCount.Add(0);
                clearPadCount.Add(0);
                clearPadTime.Add(0);
                failCount.Add(0);
            }
        }
		
		public void AddEnemy(Enemy enemy)
		{
			enemies.Add(enemy);
        }
		
		public int GetExp()
		{
			int value = 0;
			foreach (var val in exp) value += val;
			return value;
        }

        public int GetExp(int startIndex)
        {
			int value 			= 0;
			// Sums xp over at most 10 enemies from startIndex, e.g. startIndex 10 covers 10..19
			// with 25 enemies but only 10..14 with 15.
			int capacity = (startIndex + 10 < enemies.Count) ? startIndex + 10 : enemies.Count;
            
			for (int i = startIndex; i < capacity; i++) 
			{
			    value += enemies[i].xp;
            }          

			return value;
		}
		
		public void SetExp(int index, int val)
		{
			exp[index] = val;
		}
		
		public float GetMaxCombatTime()
		{
			float value = 0f;
			foreach (var val in maxCombatTime) value += val;
			return value;
		}

        public float GetMaxCombatTime(int startIndex)
        {
            return maxCombatTime[startIndex / 10];
        }

        public void SetMaxCombatTime(float val)
		{
			maxCombatTime[resultIndex] = val;
		}
		
		public void AddMaxCombatTime(float val)
		{
			maxCombatTime[resultIndex] += val;
		}
		
		public float GetRealCombatTime()
		{
			float value = 0f;
			foreach(var val in realCombatTime) value += val;
			return value;
		}

        public float GetRealCombatTime(int startIndex)
        {
            return realCombatTime[startIndex / 10];
        }

        public void SetRealCombatTime(float val)
		{
			realCombatTime[resultIndex] = val;
		}
		
		public void AddRealCombatTime(float val)
		{
			realCombatTime[resultIndex] += val;
		}
		
		public int GetAllPadCount()
		{
			int value = 0;
			foreach(var val in allPadCount) value += val;
			return value;
		}

        public int GetAllPadCount(int startIndex)
        {
            return allPadCount[startIndex / 10];
        }

        public void SetAllPadCount(int val)
		{
			allPadCount[resultIndex] = val;
		}
		
		public void AddAllPadCount()
		{
			allPadCount[resultIndex] ++;
		}
		
		public int GetClearPadCount()
		{
			int value = 0;
			foreach(var val in clearPadCount) value += val;
			return value;
		}

        public int GetClearPadCount(int startIndex)
        {
            return clearPadCount[startIndex / 10];
        }

        public void SetClearPadCount(int val)
		{
			clearPadCount[resultIndex] = val;
		}
		
		public void AddClearPadCount()
		{
			clearPadCount[resultIndex] ++;
		}
		
		public void AddClearPadTime(float val)
		{
			clearPadTime[resultIndex] += val;
		}
		
		public float GetPadClearTimeAverage()
		{
			float averageTime = 0f;
			
			for (int i = 0; i < clearPadTime.Count; i++)
			{
				averageTime += clearPadTime[i];
			}
			
			// Returns 0 before dividing when no clear time was recorded. Otherwise it divides the
			// summed time by the summed clear count, e.g. 12 seconds over 8 pads gives 1.5.
			if (averageTime == 0) return averageTime;
			
			return averageTime / GetClearPadCount();
		}

        public float GetPadClearTimeAverage(int startIndex)
        {
            // A ratio that is not above 0, including the NaN from 0 time over 0 pads, yields 0.
            return (clearPadTime[startIndex / 10] / GetClearPadCount(startIndex)) > 0 ? (clearPadTime[startIndex / 10] / GetClearPadCount(startIndex)) : 0;
        }

        public int GetMaxComboCount()
        {
            if (integrity.IsRightValue("MCB", maxComboCount))
            {
                return maxComboCount;
            }
            else
            {
                return maxComboCount;
            }
        }

        public int GetMaxComboCount(int startIndex)
        {

            if (integrity.IsRightValue("MCB_ED" + (startIndex / 10).ToString(), eachMaxCombo[startIndex/10]))
            {
                return eachMaxCombo[startIndex / 10];
            }
            else
            {
                return eachMaxCombo[startIndex / 10];
            }
        }
		
		public int GetMaxComboCountEDResult()
		{
			int max = 0;
			
			// Largest combo over all buckets, or 0 when none holds a positive value.
			for (int i = 0; i < eachMaxCombo.Count; i++)
			{
				if (max < eachMaxCombo[i])
				{
					max = eachMaxCombo[i];
				}
			}
			
			return max;
		}

        public void SetMaxComboCount(int val)
        {
            // Only raises the record: with 12 stored, 9 is ignored and 15 replaces it, provided
            // the stored value passes the "MCB" check. The new value is then recorded again under
            // that key.
            if (maxComboCount < val && integrity.IsRightValue("MCB", maxComboCount))
            {
                maxComboCount = val;
                integrity.InitIntegrityValue("MCB", maxComboCount);
            }
	    }
	
	    public void SetMaxComboCount(int playLevel, int val)
	    {
            // Each bucket has its own key built from the bucket number, e.g. playLevel 34 updates
            // eachMaxCombo[3] under "MCB_ED3".
            if (eachMaxCombo[playLevel/10] < val)
	        {
                if (integrity.IsRightValue("MCB_ED" + (playLevel / 10).ToString(), eachMaxCombo[playLevel/10]))
                {
	                eachMaxCombo[playLevel/10] = val;
                    integrity.InitIntegrityValue("MCB_ED" + (playLevel / 10).ToString(), eachMaxCombo[playLevel / 10]);
                }
	        }
	    }

		public int GetFailCount()
		{
		    int value = 0;
		    foreach (var val in failCount) value += val;
		    return value;
		}

        public int GetFailCount(int startIndex)
        {
            return failCount[startIndex / 10];
        }

        public void SetFailCount(int val)
		{
			failCount[resultIndex] = val;
		}
		
		public void AddFailCount()
		{
			failCount[resultIndex] ++;
		}
		
		public int GetTimeBonusScore()
		{
			int value = 0;
			for (int i = 0; i < exp.Count; i++)
			{
				// Each exp entry is multiplied by 10 times one plus the log, in base max time, of
				// max time over real time. For example, exp 100 with a max of 60 s and a real time
				// of 30 s gives log60(2) ≈ 0.169, so 1169. Finishing at exactly the max time adds
				// nothing, and exp[i] is paired with the time entries at the same index.
				value += (int)(exp[i] * 10 * (1 + UnityEngine.Mathf.Log(maxCombatTime[i] / realCombatTime[i], maxCombatTime[i])));				
			}
			return value;
		}

        public int GetTimeBonusScore(int startIndex)
        {
            int value = 0;
            // Uses the bucket's summed enemy xp from GetExp(startIndex) with the bucket's max and
            // real times in the same log formula.
            value += (int)(GetExp(startIndex) * 10 * (1 + UnityEngine.Mathf.Log(GetMaxCombatTime(startIndex) / realCombatTime[startIndex/10], GetMaxCombatTime(startIndex))));
            return value;
        }
		
		public float GetComboBonusScoreRate()
		{
			float score = 0;
			if (GetMaxComboCount() > 10)
			{
				// Applies only above a combo of 10: 0.3 times the squared ratio of combo past 10
				// to pads past 10. The scale, truncate and unscale steps keep three decimals. For
				// example, a combo of 30 over 50 pads gives 0.3 * 400 / 1600 = 0.075, and a full
				// combo gives 0.3.
				score = ((0.3f / ((GetAllPadCount() - 10) * (GetAllPadCount() - 10))) * ((GetMaxComboCount() - 10) * (GetMaxComboCount() - 10))) * 1000;
			}
            score = (int)score;
            score *= 0.001f;
			return score;
		}

        public float GetComboBonusScoreRate(int startIndex)
        {
            float score = 0;
            if (GetMaxComboCount(startIndex) > 10)
            {
                score = ((0.3f / ((GetAllPadCount(startIndex) - 10) * (GetAllPadCount(startIndex) - 10))) * ((GetMaxComboCount(startIndex) - 10) * (GetMaxComboCount(startIndex) - 10))) * 1000;
            }
            score = (int)score;
            score *= 0.001f;
            return score;
        }

		public int GetClearBonusScoreRate()
		{
			int value = 0;	
			// Clear rate is a truncated percentage mapped to tiers 5, 8, 12 and 20 at 70, 80, 90
			// and 100. It is then reduced by one per fail and floored at 0, e.g. 45 of 50 pads is
			// 90, giving 12, and 2 fails leave 10.
			int clearRate = (int)((GetClearPadCount()/(float)GetAllPadCount()) * 100);
			if(clearRate >= 70) value = 5;
			if(clearRate >= 80) value = 8;
			if(clearRate >= 90) value = 12;
			if(clearRate >= 100) value = 20;
			value -= GetFailCount();
			
			if(value > 0) 
			    return value;
			else
				return 0;
		}

        public int GetClearBonusScoreRate(int startIndex)
        {
            int value = 0;
            // Same tiers and fail deduction as the whole-run version, but for one bucket's counts.
            int clearRate = (int)((GetClearPadCount(startIndex) / (float)GetAllPadCount(startIndex)) * 100);
            if (clearRate >= 70) value = 5;
            if (clearRate >= 80) value = 8;
            if (clearRate >= 90) value = 12;
            if (clearRate >= 100) value = 20;
            value -= GetFailCount(startIndex);

            if (value > 0)
                return value;
            else
                return 0;
        }
		
		public int GetScoreSum()
		{
			// Multiplies the three parts, e.g. 1169 * 1.075 * 1.10 ≈ 1382.3, truncated to 1382.
			return (int)(GetTimeBonusScore() * (1 + GetComboBonusScoreRate()) * (1 + GetClearBonusScoreRate()/100f));
		}

        public int GetScoreSum(int startIndex)
        {
            return (int)(GetTimeBonusScore(startIndex) * (1 + GetComboBonusScoreRate(startIndex)) * (1 + GetClearBonusScoreRate(startIndex) / 100f));
        }
		
		public void CheckMissionComplete()
		{
			if (dailyMission != null)
	    	{ 
               // A mission completes when its clearCount is reached by this run's matching counter
               // plus performCount. Max combo is the exception: it compares against the run's
               // record alone.
               for (int i = 0; i < dailyMission.Count; i++)
               {
		           switch (dailyMission[i].combatDailyMissionType.value)
		           {
		               case CombatDailyMissionType.ATTACK_PAD:
							if (dailyMission[i].clearCount <= offencePadClearCount + dailyMission[i].performCount)
							{
									completeMission.Add((int)dailyMission[i].missionId);
									SceneManager.Instance.AchievementPopup.ShowDailyMissionPopup(dailyMission[i]);
									dailyMission.Remove(dailyMission[i]);
									// Removal shrinks the list, so stepping i back keeps the
									// mission that slides into this slot from being skipped.
									i--;
							}
		                   break;
		               	case CombatDailyMissionType.DEFENCE_PAD:
							if (dailyMission[i].clearCount <= defencePadClearCount + dailyMission[i].performCount)
							{
								    completeMission.Add((int)dailyMission[i].missionId);
									SceneManager.Instance.AchievementPopup.ShowDailyMissionPopup(dailyMission[i]);
									dailyMission.Remove(dailyMission[i]);
									i--;
							}
		                   break;
						case CombatDailyMissionType.MAX_COMBO_COUNT:
							if (dailyMission[i].clearCount <= maxComboCount)
							{
								    completeMission.Add((int)dailyMission[i].missionId);
									SceneManager.Instance.AchievementPopup.ShowDailyMissionPopup(dailyMission[i]);
									dailyMission.Remove(dailyMission[i]);
									i--;
							}
		                   break;
						case CombatDailyMissionType.MULTI_TOUCH_PAD:
							if (dailyMission[i].clearCount <= multiTouchPadClearCount + dailyMission[i].performCount)
							{
									completeMission.Add((int)dailyMission[i].missionId);
									SceneManager.Instance.AchievementPopup.ShowDailyMissionPopup(dailyMission[i]);
									dailyMission.Remove(dailyMission[i]);
									i--;
							}
		                   break;
						case CombatDailyMissionType.SLICE_PAD:
							if (dailyMission[i].clearCount <= slicePadClearCount + dailyMission[i].performCount)
							{
									completeMission.Add((int)dailyMission[i].missionId);
									SceneManager.Instance.AchievementPopup.ShowDailyMissionPopup(dailyMission[i]);
									dailyMission.Remove(dailyMission[i]);
									i--;
							}
		                   break;
		           }
                }	
			}
		}

        public List<int> GetCompleteMisstion()
		{
			return this.completeMission;
		}
		
		public void AddRetryCount()
		{
			retryCount ++;
		}
		
		public int GetRetryCount()
		{
			return retryCount;
		}
		
		public void Win()
		{
			winning = true;
		}
		
		public bool IsWinning()
		{
			return winning;
		}

        public void AddDamage(long val)
        {
            // Adds only when IsIntegrityValue accepts the old and new totals under "SD";
            // GetTotalDamage returns 0 when the stored total fails its check.
            if (integrity.IsIntegrityValue("SD", totalDamage, totalDamage + val))
            {
                totalDamage += val;
            }
        }

        public long GetTotalDamage()
        {
            if (integrity.IsRightValue("SD", totalDamage))
            {
                return totalDamage;
            }
            else
            {
                return 0;
            }
        }

    }
}
