/*
 * Counts down the tower's remaining whole seconds each time UpdateLeftSeconds is called, and
 * formats that time for display.
 */
using UnityEngine;

namespace Zenrilin.Model
{
    public class TowerInTheSkyInformation
    {
        public int leftSeconds;
        public bool open;

        public float timeLastUpdated;

        public TowerInTheSkyInformation()
        {
        }

        /// <summary>
        /// The first call with time left only records a timestamp; after that, time is subtracted
        /// once a full second has passed, closing the tower at zero. It returns true whenever it
        /// starts or changes the countdown.
        /// </summary>
        public bool UpdateLeftSeconds()
        {
            if (leftSeconds > 0)
            {
                if (timeLastUpdated == 0.0f)
                {
                    timeLastUpdated = Time.realtimeSinceStartup;

                    return true;
                }
                else if (Time.realtimeSinceStartup - timeLastUpdated >= 1.0f)
                {
                    // Fractions are dropped and the timestamp resets, so 1.7 s elapsed subtracts 1
                    // and does not carry the 0.7 s over.
                    leftSeconds -= Mathf.FloorToInt(Time.realtimeSinceStartup - timeLastUpdated);
                    if (leftSeconds <= 0)
                    {
                        open = false;
                    }

                    timeLastUpdated = Time.realtimeSinceStartup;

                    return true;
                }
            }

            return false;
        }

        public string GetTimeString()
        {
            if (leftSeconds <= 0)
            {
                return Localization.Localize("TOWER_IN_THE_SKY_TIMEOVER");
            }

            System.TimeSpan time = System.TimeSpan.FromSeconds(leftSeconds);
            // Under an hour this shows minutes and seconds, so 125 s gives -2:05; otherwise it
            // shows hours and minutes, so 3725 s gives -1:02.
            if (time.TotalMinutes < 60)
            {
                return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)time.TotalMinutes), time.Seconds);
            }

            return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)time.TotalHours), time.Minutes);
        }
    }
}
