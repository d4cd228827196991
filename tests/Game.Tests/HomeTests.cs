/*
 * The home screen and its gates are checked against the player record the test server holds. That
 * screen is reached through SignIn or, for the lucky bags, by stopping at the daily reward.
 * Several tests change the server's record directly and then bring the client in line, either with
 * a request whose answer carries the player or by opening the panel that fetches it. Reincarnation
 * is run through its popup's pages twice, first below level 50 for the refusal and then at it. Its
 * cap is then hit with a direct request.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The home screen after signing in, with the daily reward and lucky bags; reincarnation.</summary>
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

	[Fact]
	public void BothLuckyBagsShowTheirAmountsAndArePaidAsShown()
	{
		CreateCharacter("lucky", "Lucky");
		Until(() => Active<RewardContinue>() != null, "the daily reward");
		PlayerLoop.RunSeconds(5);

		int[] shown = Object.FindObjectsOfType<DailyLuckyBag>().Where(b => b.nepAmountLabel.gameObject.activeInHierarchy).Select(b => int.Parse(b.nepAmountLabel.text)).ToArray();
		Assert.Equal(2, shown.Length);
		// The new account's NEP must be the template player's NEP plus both shown amounts: 1,000
		// with bags of 30 and 50 gives 1,080.
		Assert.Equal(server.world.data.player.nep + shown.Sum(), server.world.PlayerOf("lucky").nep);
	}

	[Fact]
	public void ReincarnationWantsLevelFiftyStopsAtTheFifthAndStartsTheExpAnew()
	{
		SignIn("reborn", "Reborn");
		var held = server.world.PlayerOf("reborn");
		held.level = 49;
		Do("call MainPanel.OnClickReincarnation");
		// Four Next taps page through the popup, and the check box is ticked before the fifth Next
		// sends the request.
		for (int i = 0; i < 4; i++)
			Do("call ReincarnationPopup.OnClickNext");
		Do("call ReincarnationPopup.OnCheck true", "call ReincarnationPopup.OnClickNext");
		Until(() => Label("CommonPopup/messageLabel") == "NOT_ENOUGH_LEVEL", "the refusal below level 50");
		Do("call CommonPopup.OnClickOk");
		// The refusal gives the popup's buttons back.
		Until(() => Active<ReincarnationPopup>().backButton.isEnabled, "the popup's buttons");
		Do("call ReincarnationPopup.OnClickBack");

		// held is the server's own record, so the level set here and the later checks on
		// reviveCount, nep and levelupRemainXp all act on the server's state.
		held.level = 50;
		int nep = held.nep;
		Do("call MainPanel.OnClickReincarnation");
		for (int i = 0; i < 4; i++)
			Do("call ReincarnationPopup.OnClickNext");
		Do("call ReincarnationPopup.OnCheck true", "call ReincarnationPopup.OnClickNext");
		Until(() => Active<MainPanel>() != null && Label("UIPanel/level") == "Lv [beeb35]1", "the home anew at level 1");
		Assert.Equal(1, held.reviveCount);
		// A reincarnation from level 50 pays 100 NEP and sets the experience still needed to 100:
		// 2,000 NEP before gives 2,100.
		Assert.Equal(nep + 100, held.nep);
		Assert.Equal(100, held.levelupRemainXp);

		held.level = 50;
		// With five reincarnations recorded, the direct request is refused and the count stays at
		// 5.
		held.reviveCount = 5;
		SceneManager.Instance.StartCoroutine(Zenrilin.Support.ApiRequestFactory.Reincarnation().Send<object>(null));
		Until(() => Label("CommonPopup/messageLabel") == "NO_MORE_REINCARNATION", "the refusal after the fifth");
		Assert.Equal(5, held.reviveCount);
	}
}
