/*
 * Holds game-wide fixed limits, fees and free gacha cooldowns as constants, alongside mutable
 * static fields that any code can read or replace: request settings, the current player, event and
 * VIP data, and the server list. Configuration keeps boolean settings in Unity PlayerPrefs as 0 or
 * 1 under a lowercased "config_" key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;

namespace Zenrilin.Support
{
	public class Constant
	{
		public const int MAX_COMBAT_DECK_COUNT 			= 5;
		public const int INVENTORY_EXTEND_FEE 			= 50;			// 인벤토리 확장시 가격	
		public const int INVENTORY_MAX 					= 300; 
		public const int GEM_INVENTORY_EXTEND_FEE 		= 50;			// 보석인벤토리 확장시 가격
		public const int GEM_INVENTORY_MAX 				= 100;
		public const int GEM_MAX_LEVEL 					= 8;
		public const int GEM_STACK_SIZE 				= 10;
		public const int GEM_SELL_PRICE 				= 50;
		public const int MAIL_BOX_DAY 					= 10; 			// 보상보관 기간
		public const int DEFAULT_ESSENCE_CHARGE_COUNT 	= 3;
		public const int DEFAULT_TUNE_CHARGE_COUNT 		= 3;
		public const int MAX_VIP_LEVEL					= 12;
		public const int THEME_MAX                      = 5;

        /// <summary>
        /// Cooldowns are in seconds: 86400 for one day here, 129600 (36 hours) for the gem gacha
        /// and 172800 (two days) for premium.
        /// </summary>
        public const long FREE_BEST_GACHA_COOLTIME      = 1 * 24 * 60 * 60;
        public const long FREE_GEM_GACHA_COOLTIME       = 1 * 24 * 60 * 60 + 12 * 60 * 60;
        public const long FREE_PREMIUM_GACHA_COOLTIME   = 2 * 24 * 60 * 60;

		public static int tmpValue = 0;
		public static bool naver_appstore_installed = false;//네이버 청약철회 플러그인 관련 변수

        public static string KAKAO_PACKAGE = "com.kakao.talk";
        public static string NSTORE_PACKAGE = string.Empty;


        public static string USER_AGENT = "touch-hunter/google-1.1";
		public static string CLIENT_VERSION = "google.1.1";
		public static string APP_VERSION_STRING = "1.0.1";
		public static string ApiHost = "th.api.example:8099";
		public static string REQUEST_SID = "xsid";
		public static string REQUEST_PLAYER_HEADER_NAME = "Nick";
		public static string REQUEST_CONTENT_TYPE_HEADER_NAME = "Content-Type";
		public static float REQUEST_TIME_OUT 		= 20.0f;
		public static string CHECKSUM 				= "CHECKSUM_PLACEHOLDER";
		public static int PLAYER_BASE_ATTACK_POWER  = 10;


        public static Player CurrentPlayer;
        public static DailyEvent dailyEvent;
        
        // 네이버 유저 관련 정보
        public static NaverPlayer naverPlayer;

        // QQ 유저 관련 정보
        public static ApiRequestFactory.QQAuthTokenData qqAuthData;

        public static string packageName;

        public static ClientVIPInformation clientVIPInformation;

		public static string Protocol() 
		{ 
			return "https://"; 
		}


		public static List<ServerInformation> serverList = null;
		public static string selectedServerHost;
		public static string iOsDeviceToken;

		public static bool Configuration (string key, bool? val = null)
		{
			// The key must be non-null because ToLower is called on it, and lowercasing makes
			// "Sound" and "sound" share one setting.
			string cfgKey = string.Format("config_{0}", key.ToLower());
			// On a read, a missing key counts as true and only a stored 0 gives false, so
			// Configuration("Sound") returns true until Configuration("Sound", false) writes 0
			// under "config_sound".
			if (val == null) return PlayerPrefs.HasKey(cfgKey) && PlayerPrefs.GetInt(cfgKey) == 0 ? false : true;
			// A write stores 1 or 0, saves at once and returns the value just written.
			PlayerPrefs.SetInt(cfgKey, val == true ? 1 : 0);
			PlayerPrefs.Save();
			return val == true ? true : false;
		}
	}
}
