using UnityEngine;
using Xunit;

/// <summary>The home screen after signing in, with the daily reward.</summary>
public class HomeTests : GameTest
{
	public HomeTests(ServerFixture fixture) : base(fixture, "homer") { }

	[Fact]
	public void TheHomeScreenShowsThePlayerTheServerHolds()
	{
		SignIn("homer", "Homer");
		var held = server.world.PlayerOf("homer");

		Assert.Equal("Lv [beeb35]" + held.level, Label("UIPanel/level"));
		Assert.Equal(held.nep.ToString("N0"), Label("HeaderPanel/NepPanel/label"));
		Assert.Equal(held.tune.ToString("N0") + "/" + held.maxTune.ToString("N0"), Label("HeaderPanel/TunePanel/label"));
		Assert.Equal("5/30", Label("UIPanel/inv/counterLabel"));
	}

	[Fact]
	public void AGatedButtonUnderItsLevelShowsItsPopupAndStays()
	{
		SignIn("rookie", "Rookie");
		server.world.PlayerOf("rookie").level = 4;
		// Any answer brings the player the server holds.
		SceneManager.Instance.StartCoroutine(Zenrilin.Support.ApiRequestFactory.CheckSID().Send<bool>(null));
		Until(() => Zenrilin.Util.SessionUtil.FindPlayer().level == 4, "the server's player");

		Do("call MainPanel.OnClickDailyMission");
		PlayerLoop.RunFrames(10);

		Assert.Equal("MAIN_DAILYMISSION_B1", Label("CommonPopup/messageLabel"));
		Assert.IsType<MainPanel>(SceneManager.Instance.GetCurrentPanel());
	}
}
