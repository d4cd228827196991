/*
 * Starts Umeng analytics with key and channel, enables logging, and begins a level.
 */
using UnityEngine;

public class Example : MonoBehaviour 
{

	void Start () 
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId("app key","App Store");
		Umeng.Analytics.SetLogEnabled (true);
		Umeng.GA.StartLevel("your level name");
	}
	
	
}
