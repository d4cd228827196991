/*
 * Each test signs in a named account, triggers game handlers by name with Do, and polls with Until
 * until a UI label or the server's world reaches the expected state. Results are checked both in
 * the client's panes and in server.world, such as NEP, gatcharPoint and the last request body per
 * path. The Missions and Take helpers call the mission API directly as coroutines on SceneManager
 * and pump a few frames so the answer has arrived before it is read. Take refreshes the offer
 * until a wanted mission appears, then takes it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>Daily missions and achievements: a mission taken and then done by a stage, its reward taken from the list, achievements counted by stages, the sample panel's mission notice.</summary>
public class MissionTests : GameTest
{
	public MissionTests(ServerFixture fixture) : base(fixture, "tasker") { }

	[Fact]
	public void ATakenMissionRunsTheNextStageClearedCompletesItAndItsRewardIsTakenFromTheList()
	{
		SignIn("tasker", "tasker");
		Do("call MainPanel.OnClickDailyMission");
		Until(() => Active<DailyMissionPane>() != null, "the missions");
		// First throws if no pane shows a mission by this name, so a missing mission fails the
		// test here.
		DailyMissionPane meadow = Object.FindObjectsOfType<DailyMissionPane>().First(p => p.mission.name == "Meadow walk");
		// The panel is selected before its button is pressed, and the popup's OK confirms the
		// take.
		meadow.SendMessage("OnClickPanel");
		meadow.SendMessage("OnClickButton");
		Do("call CommonPopup.OnClickOk");
		// The count label reaching 4 is the sign that the take went through.
		Until(() => Label("dailyMission/count") == "4", "the take");
		// Single throws on zero or several missions, so this also checks that exactly one mission
		// is running.
		DailyMissionPane running = Object.FindObjectsOfType<DailyMissionPane>().Single(p => p.mission.status == MissionStatus.PERFORM);
		Assert.Equal("DAILY_MISSION_BUTTON_CANCEL", running.button.label.text);
		// The NEP taken before the stage lets the check after the clear show that clearing the
		// mission pays nothing by itself.
		int nep = server.world.PlayerOf("tasker").nep;

		Do("call CommonHeader.OnClickBack");
		OpenFirstStage();
		PlayToTheEnd(Go());
		Until(() => Object.FindObjectsOfType<AchievementPopupPane>().Any(p => p.dailyMission != null), "the mission's notice");

		Assert.Equal(running.mission.name, Object.FindObjectsOfType<AchievementPopupPane>().First(p => p.dailyMission != null).dailyMission.name);
		Assert.Equal(nep, server.world.PlayerOf("tasker").nep);

		// Its 10 points reach the grade's first reward, 10 NEP, taken by its card; the second is not reached.
		SceneManager.Instance.GoToScene("dailyMission", null);
		Until(() => Active<DailyMissionPanel>() != null && Active<DailyMissionPane>() != null, "the missions");
		Do("call DailyMissionPanel.OnClickRewardList");
		Until(() => Label("DailyMissionRewardPanel/gradeLabel") == "1" && Active<DailyMissionRewardCard>() != null, "the reward list");
		// Both cards are pressed, the second first; the wait for one taken card and the unchanged
		// total after the next grade show that only one pays.
		Do("call DailyMissionRewardCard#2.OnClickButton", "call DailyMissionRewardCard#1.OnClickButton");
		Until(() => server.world.PlayerOf("tasker").nep == nep + 10, "the reward");
		Until(() => Object.FindObjectsOfType<DailyMissionRewardCard>().Count(c => c.dailyMissionReward.reward) == 1, "the card taken");
		Do("call DailyMissionRewardPanel.OnClickNext");
		Until(() => Label("DailyMissionRewardPanel/gradeLabel") == "2", "the next grade");
		// Moving to grade 2 leaves NEP at the first reward's total, since its 10 points don't
		// reach that grade.
		Assert.Equal(nep + 10, server.world.PlayerOf("tasker").nep);
	}

	[Fact]
	public void AStageClearedWithoutTheBaitLeavesTheBaitMissionRunning()
	{
		SignIn("baiter", "baiter");
		PlayerDailyMission bait = Take(m => m.displayType == MissionDisplyType.BAIT);

		OpenFirstStage();
		PlayToTheEnd(Go());
		// The play-end body shows the clear was sent; the frames after it let the answer come back
		// before the mission is read.
		Until(() => server.world.lastBodies.ContainsKey("/api/field/stage/play/end"), "the clear");
		PlayerLoop.RunFrames(5);

		// Missions are matched by longNum, because the list is fetched again and its objects are
		// new.
		PlayerDailyMission after = Missions().playerDailyMissions.Find(m => m.longNum == bait.longNum);
		Assert.Equal(MissionStatus.PERFORM, after.status);
		Assert.Equal(0, after.performCount);
	}

	[Fact]
	public void AWonStagesAttackPadsCountForTheRunningPadMissionWhenItIsLeft()
	{
		SignIn("sprinter", "sprinter");
		PlayerDailyMission pads = Take(m => m.combatDailyMissionType != null);

		OpenFirstStage();
		PlayToTheEnd(Go());
		// Leaving the won stage through MoveStage sends the perform request, which the next wait
		// looks for.
		PlayerLoop.RunSeconds(8);
		Do("call IngameManager.MoveStage");
		Until(() => server.world.lastBodies.ContainsKey("/api/field/stage/play/daily/mission/perform"), "the count");
		PlayerLoop.RunFrames(5);

		PlayerDailyMission after = Missions().playerDailyMissions.Find(m => m.longNum == pads.longNum);
		Assert.Equal(MissionStatus.PERFORM, after.status);
		// A count above zero but below clearCount means the pads were counted without completing
		// the mission.
		Assert.True(after.performCount > 0 && after.performCount < after.clearCount);
	}

	[Fact]
	public void ThreeCapturesReachTheHuntersTierPaidOnceAndTheTabsFollowTheCounts()
	{
		SignIn("hunter", "hunter");
		// The starting gatcharPoint is the baseline for the tier's 30 points.
		int points = server.world.PlayerOf("hunter").gatcharPoint;
		OpenFirstStage();
		IngameManager fight = Go();
		// A popup turned off and on again still hears the player's changes.
		SceneManager.Instance.AchievementPopup.gameObject.SetActive(false);
		SceneManager.Instance.AchievementPopup.gameObject.SetActive(true);
		PlayToTheEnd(fight);
		// The stage's three captures reach the Hunter's first tier; the clear and the rally's score reach the others.
		Until(() => Object.FindObjectsOfType<AchievementPopupPane>().Any(p => p.UnConfirmAchievement != null && p.UnConfirmAchievement.name == "Hunter"), "the Hunter's notice");
		Until(() => server.world.lastBodies.ContainsKey("/api/achievement/confirm"), "the notice confirmed");
		Assert.Equal(points + 30, server.world.PlayerOf("hunter").gatcharPoint);

		// Three more captures pay no tier again.
		Do("call IngameManager.MoveStage");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen");
		PlayToTheEnd(Go());
		PlayerLoop.RunSeconds(3);
		Assert.Equal(points + 30, server.world.PlayerOf("hunter").gatcharPoint);

		SceneManager.Instance.GoToScene("achievement", null);
		Until(() => Active<AchievementPane>() != null, "the achievements");
		PlayerLoop.RunFrames(2);
		// Hunter's bar reads 6/10: two plays of three captures each, against a target of 10.
		Assert.Equal(new[] { "Hunter" }, Shown());
		Assert.Equal("6/10", Active<AchievementPane>().progressBar.label.text);
		Do("tap achievementPrefab");
		PlayerLoop.RunFrames(2);
		Assert.True(Active<AchievementPane>().isOpened);
		// The toggle switches tabs, so the other achievements are shown and Hunter is hidden.
		Do("call AchievementTopButton.OnToggleButton");
		PlayerLoop.RunFrames(2);
		Assert.Equal(new[] { "Champion", "First steps" }, Shown().OrderBy(n => n).ToArray());
	}

	[Fact]
	public void TheTestScenePanelShowsTheMissionItBuiltInThePopup()
	{
		SignIn("sampler", "sampler");
		SceneManager.Instance.ShowPanel("testScene");
		Until(() => Active<AchievementPopupPane>() != null, "the popup");

		Assert.Equal("123", Label("AchievementPopup/childObject/achievementPane/names"));
	}

	/// <summary>The account's missions as the stand-in holds them (refreshed: the next offer, for its NEP).</summary>
	static DailyMissionResult Missions(bool refreshed = false)
	{
		// The callback stores the result; if no answer comes within the five frames, null is
		// returned.
		DailyMissionResult missions = null;
		SceneManager.Instance.StartCoroutine((refreshed ? Zenrilin.Support.ApiRequestFactory.DailyMissionRefresh() : Zenrilin.Support.ApiRequestFactory.DailyMissionList()).Send<DailyMissionResult>(r => missions = r));
		PlayerLoop.RunFrames(5);
		return missions;
	}

	/// <summary>The first mission offered that is wanted (the offer refreshed as the screen would until it comes), taken.</summary>
	static PlayerDailyMission Take(System.Predicate<PlayerDailyMission> wanted)
	{
		DailyMissionResult missions = Missions();
		// At most six refreshes; if none offers a wanted mission, Find returns null and reading
		// mission.longNum throws.
		for (int i = 0; i < 6 && !missions.playerDailyMissions.Exists(wanted); i++)
			missions = Missions(true);
		PlayerDailyMission mission = missions.playerDailyMissions.Find(wanted);
		// The perform call passes no callback, so its result is not checked, and the frames after
		// it let it finish.
		SceneManager.Instance.StartCoroutine(Zenrilin.Support.ApiRequestFactory.DailyMissionPerform(mission.longNum).Send<bool>(null));
		PlayerLoop.RunFrames(5);
		return mission;
	}

	static string[] Shown()
	{
		// Only panes active in the hierarchy count, which is how the tab toggle is observed.
		return Object.FindObjectsOfType<AchievementPane>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.Achievement.name).ToArray();
	}
}
