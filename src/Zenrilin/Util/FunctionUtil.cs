/*
 * Static helpers with no shared state that point NGUI buttons at new handlers and sprites, turn
 * time spans into localized relative-time text, convert between epoch timestamps and DateTime, and
 * produce lowercase hex hashes of strings.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace Zenrilin.Util {
    public class FunctionUtil {
        public FunctionUtil () { }

        // 변신효과 : dimmed에는 hover, disabled에는 normal , pressed에는 pressed가 붙게되어 있음.

        public static void UpdateImageButton (UIImageButton imageButton, string hoverSprite, string normalSprite, string pressedSprite, string childSprite, GameObject target, String functionName) {
            // Expects a UIButtonMessage on the button and a child named "Background" holding a
            // UISprite; without them these lines throw.
            UIButtonMessage message = imageButton.GetComponent<UIButtonMessage> ();
            message.target = target;
            message.functionName = functionName;

            imageButton.transform.Find ("Background").GetComponent<UISprite> ().spriteName = childSprite;
            imageButton.hoverSprite = hoverSprite;
            imageButton.normalSprite = normalSprite;
            imageButton.pressedSprite = pressedSprite;
        }

        public static void ModifyButtonMessageEvent (GameObject eventSender, GameObject eventTarget, string functionName) {
            UIButtonMessage message = eventSender.GetComponent<UIButtonMessage> ();
            if (message != null) {
                message.target = eventTarget;
                message.functionName = functionName;
            } else {
                // A sender without the component is only logged, not changed.
                Debug.Log (eventSender.ToString () + " has No ButtonMessage");
            }
        }

        public static void ModifyButtonMessageEvent (UIButtonMessage buttonMessage, GameObject eventTarget, string functionName, UIButtonMessage.Trigger trigger) {
            // A null buttonMessage is ignored.
            if (buttonMessage != null) {
                buttonMessage.target = eventTarget;
                buttonMessage.functionName = functionName;
                buttonMessage.trigger = trigger;
            }
        }

        /// <summary>
        /// Returns the first bucket whose bound holds, checked from shortest to longest, so a zero
        /// or negative span reads as now.
        /// </summary>
        public static String TimeSpanToStringDays (TimeSpan diff) {
            if (diff.TotalMinutes <= 10) // 10분 이하
            {
                return Localization.Localize ("TIMESPAN_NOW");
            }

            if (diff.TotalMinutes <= 60) // 1시간 이하
            {
                // Minutes are rounded down to a multiple of ten: 37 minutes gives 30.
                return String.Format (Localization.Localize ("TIMESPAN_MINS"), (int) diff.TotalMinutes / 10 * 10);
            }

            if (diff.TotalHours <= 2) // 2시간 이하
            {
                return Localization.Localize ("TIMESPAN_AHOUR");
            }

            if (diff.TotalHours <= 24) // 하루이내
            {
                // Hours are truncated: 5.8 hours gives 5.
                return String.Format (Localization.Localize ("TIMESPAN_HOURS"), (int) diff.TotalHours);
            }

            // This check is strict, so exactly two days falls through and reads as 2 days.
            if (diff.TotalDays < 2) // 이틀 이내
            {
                return Localization.Localize ("TIMESPAN_ADAY");
            }

            if (diff.TotalDays <= 30) // 30일 이내 
            {
                return String.Format (Localization.Localize ("TIMESPAN_DAYS"), (int) diff.TotalDays);
            }

            if (diff.TotalDays <= 60) // 2개월 이내
            {
                return Localization.Localize ("TIMESPAN_AMONTH");
            }

            // Beyond 60 days counts whole 30-day months: 95 days gives 3.
            return String.Format (Localization.Localize ("TIMESPAN_MONTHS"), (int) diff.TotalDays / 30);
        }

        public static DateTime JavaTimeStampToDateTime (long javaTimeStamp) {
            //Unix timestamp는 1970년 1월 1일 부터 시작
            DateTime dateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, 0);
            // Integer division drops the milliseconds (1500 becomes 1 second); the epoch has
            // Unspecified kind, so ToLocalTime treats it as UTC.
            dateTime = dateTime.AddSeconds (javaTimeStamp / 1000).ToLocalTime ();
            return dateTime;
        }

        public static DateTime JavaTimeStampToDateTime2 (long javaTimeStamp) {
            //Unix timestamp는 1970년 1월 1일 부터 시작
            DateTime dateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, 0);
            // Same as above, but the input is already in seconds.
            dateTime = dateTime.AddSeconds (javaTimeStamp).ToLocalTime ();
            return dateTime;
        }

        public static long DateTimeToJavaTimeStamp (DateTime date) {
            //Unix timestamp는 1970년 1월 1일 부터 시작
            DateTime dateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, 0);
            // A local-time date is converted to UTC before subtracting; other dates are taken as UTC.
            TimeSpan diff = (date.Kind == DateTimeKind.Local ? date.ToUniversalTime () : date) - dateTime;
            // The cast applies before multiplying, so fractions of a second are dropped: 1.7
            // seconds gives 1000.
            return (long) diff.TotalSeconds * 1000;
        }

        public static string GetMD5String (string str) {
            // Null or empty input returns null instead of a hash.
            if (string.IsNullOrEmpty (str)) {
                return null;
            }

            HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider ();
            // The 16-byte digest becomes 32 lowercase hex characters with the dashes removed.
            return BitConverter.ToString (hashAlgorithm.ComputeHash (System.Text.Encoding.UTF8.GetBytes (str)))
                .Replace ("-", string.Empty)
                .ToLower ();
        }

        public static string ComputeSHA1(string str) {
            var encryptor = new SHA1CryptoServiceProvider();
            // There is no empty check here: an empty string is hashed, and null makes GetBytes
            // throw; the result has 40 hex characters.
            byte[] hash = encryptor.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
            return BitConverter.ToString(hash)
                .Replace("-", string.Empty)
                .ToLower ();
        }

    }
}
