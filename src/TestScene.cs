using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

public class TestScene : PanelBase
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void Show (params object[] param)
	{
		base.Show (param);

		// Opens the daily mission popup with a hand-built mission.
		PlayerDailyMission mission = new PlayerDailyMission ();
		mission.name = "123";
		this.SceneManager.AchievementPopup.ShowDailyMissionPopup(mission);
	}
}
