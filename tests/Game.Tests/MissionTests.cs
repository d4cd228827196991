using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>Daily missions and achievements: a mission taken and then done by a stage, the achievement tabs, the sample panel's mission notice.</summary>
public class MissionTests : GameTest
{
	public MissionTests(ServerFixture fixture) : base(fixture, "tasker") { }

	[Fact]
	public void ATakenMissionRunsAndTheNextStageClearedCompletesIt()
	{
		SignIn("tasker", "tasker");
		Do("call MainPanel.OnClickDailyMission");
		Until(() => Active<DailyMissionPane>() != null, "the missions");
		DailyMissionPane meadow = Object.FindObjectsOfType<DailyMissionPane>().First(p => p.mission.name == "Meadow walk");
		meadow.SendMessage("OnClickPanel");
		meadow.SendMessage("OnClickButton");
		Do("call CommonPopup.OnClickOk");
		Until(() => Label("dailyMission/count") == "4", "the take");
		DailyMissionPane running = Object.FindObjectsOfType<DailyMissionPane>().Single(p => p.mission.status == MissionStatus.PERFORM);
		Assert.Equal("DAILY_MISSION_BUTTON_CANCEL", running.button.label.text);
		int nep = server.world.PlayerOf("tasker").nep;

		Do("call CommonHeader.OnClickBack");
		OpenFirstStage();
		IngameManager fight = Go();
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);
		Until(() => Active<AchievementPopupPane>() != null, "the mission's notice");

		Assert.Equal(running.mission.name, Active<AchievementPopupPane>().dailyMission.name);
		// Its 10 points reach the grade's first reward, 10 NEP.
		Assert.Equal(nep + 10, server.world.PlayerOf("tasker").nep);
	}

	[Fact]
	public void AStageClearedWithoutTheBaitLeavesTheBaitMissionRunning()
	{
		SignIn("baiter", "baiter");
		DailyMissionResult missions = null;
		// Offered (refreshing the offer as the screen would) until the bait mission comes.
		for (int i = 0; i < 6 && (missions == null || !missions.playerDailyMissions.Exists(m => m.displayType == MissionDisplyType.BAIT)); i++)
		{
			SceneManager.Instance.StartCoroutine((missions == null ? Zenrilin.Support.ApiRequestFactory.DailyMissionList() : Zenrilin.Support.ApiRequestFactory.DailyMissionRefresh()).Send<DailyMissionResult>(r => missions = r));
			PlayerLoop.RunFrames(5);
		}
		PlayerDailyMission bait = missions.playerDailyMissions.Find(m => m.displayType == MissionDisplyType.BAIT);
		SceneManager.Instance.StartCoroutine(Zenrilin.Support.ApiRequestFactory.DailyMissionPerform(bait.longNum).Send<bool>(null));
		PlayerLoop.RunFrames(5);

		OpenFirstStage();
		IngameManager fight = Go();
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);
		Until(() => server.world.lastBodies.ContainsKey("/api/field/stage/play/end"), "the clear");
		PlayerLoop.RunFrames(5);

		SceneManager.Instance.StartCoroutine(Zenrilin.Support.ApiRequestFactory.DailyMissionList().Send<DailyMissionResult>(r => missions = r));
		PlayerLoop.RunFrames(5);
		PlayerDailyMission after = missions.playerDailyMissions.Find(m => m.longNum == bait.longNum);
		Assert.Equal(MissionStatus.PERFORM, after.status);
		Assert.Equal(0, after.performCount);
	}

	[Fact]
	public void TheTabsShowTheUnclearedAchievementsAndThenTheCleared()
	{
		SignIn("achiever", "achiever");
		Do("call MainPanel.MoveAchievement");
		Until(() => Active<AchievementPane>() != null, "the achievements");
		PlayerLoop.RunFrames(2);
		Assert.Equal(new[] { "Hunter", "Champion" }, Shown());

		Do("call AchievementTopButton.OnToggleButton");
		PlayerLoop.RunFrames(2);
		Assert.Equal(new[] { "First steps" }, Shown());
	}

	[Fact]
	public void TheTestScenePanelShowsTheMissionItBuiltInThePopup()
	{
		SignIn("sampler", "sampler");
		SceneManager.Instance.ShowPanel("testScene");
		Until(() => Active<AchievementPopupPane>() != null, "the popup");

		Assert.Equal("123", Label("AchievementPopup/childObject/achievementPane/names"));
	}

	static string[] Shown()
	{
		return Object.FindObjectsOfType<AchievementPane>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.Achievement.name).ToArray();
	}
}
