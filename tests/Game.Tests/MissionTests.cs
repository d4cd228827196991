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
		Do("call DailyMissionPane.OnClickButton", "call CommonPopup.OnClickOk");
		Until(() => Label("dailyMission/count") == "4", "the take");
		DailyMissionPane running = Object.FindObjectsOfType<DailyMissionPane>().Single(p => p.mission.status == MissionStatus.PERFORM);
		Assert.Equal("DAILY_MISSION_BUTTON_CANCEL", running.button.label.text);
		int nep = server.world.PlayerOf("tasker").nep;

		Do("call CommonHeader.OnClickBack", "call MainPanel.MoveTheme");
		Until(() => Host.Program.Find("theme1") != null, "the theme list");
		Do("tap theme1");
		Until(() => Host.Program.Find("stage1") != null, "the stage list");
		Do("tap stage1");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen");
		PlayerLoop.RunFrames(2);
		Do("call CombatDeckSelectPanel.OnClickGo");
		Until(() => Active<IngameManager>() != null && Active<IngameManager>().stageStatus == StageStatus.PHASE, "the first fight");
		IngameManager fight = Active<IngameManager>();
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);
		Until(() => Active<AchievementPopupPane>() != null, "the mission's notice");

		Assert.Equal(running.mission.name, Active<AchievementPopupPane>().dailyMission.name);
		// Its 10 points reach the grade's first reward, 10 NEP.
		Assert.Equal(nep + 10, server.world.PlayerOf("tasker").nep);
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
