/*
 * Keeps its GameObject across scenes, resumes analytics on Awake, alternates pause and resume on
 * each pause callback starting with pause, and reports process kill on quit.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour 
{

	private bool isPause=true;
	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		Umeng.Analytics.onResume (Umeng.Analytics.AppKey,Umeng.Analytics.ChannelId);
	}

	void OnApplicationPause () 
	{
		if(isPause)
			Umeng.Analytics.onPause();
		else
			Umeng.Analytics.onResume (Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
		isPause=!isPause;
	}
	void OnApplicationQuit()
	{
		Umeng.Analytics.onKillProcess ();
	}
}
