// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): each call is logged and
// returns; nothing is sent anywhere.
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		public static string AppKey { get; private set; } = "";
		public static string ChannelId { get; private set; } = "";

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			AppKey = appKey;
			ChannelId = channelId;
			Debug.Log("Umeng.Analytics.StartWithAppKeyAndChannelId " + appKey + " " + channelId);
		}

		public static void SetLogEnabled(bool value) { Debug.Log("Umeng.Analytics.SetLogEnabled " + value); }
		public static void onResume(string appKey, string channelId) { Debug.Log("Umeng.Analytics.onResume " + appKey + " " + channelId); }
		public static void onPause() { Debug.Log("Umeng.Analytics.onPause"); }
		public static void onKillProcess() { Debug.Log("Umeng.Analytics.onKillProcess"); }
	}

	public static class GA
	{
		public static void StartLevel(string level) { Debug.Log("Umeng.GA.StartLevel " + level); }
	}
}
