using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>The raid: the lobby, the ready screen's NEP check and an entry through RaidCombatManager.</summary>
public class RaidTests : GameTest
{
	public RaidTests(ServerFixture fixture) : base(fixture, "raider") { }

	static string BossHp()
	{
		return Label("raid/raidReadyMonsterInfo/hpLabel") ?? "";
	}

	static void ToLobby(string account)
	{
		SignIn(account, account);
		Do("call MainPanel.OnClickRaid");
		Until(() => BossHp().Contains("/"), "the raid lobby");
	}

	[Fact]
	public void AnEntrysDamageLowersTheBossHpShownInTheLobby()
	{
		ToLobby("raider");
		long before = long.Parse(BossHp().Split('[')[0].Replace(",", ""));
		Do("call RaidReadyManager.CombatButtonClick");
		PlayerLoop.RunFrames(2);
		Do("call RaidCombatReadyPanel.OnClickGo");
		Until(() => Active<RaidCombatManager>() != null && Active<RaidCombatManager>().stageStatus == StageStatus.PHASE, "the raid fight");
		RaidCombatManager fight = Active<RaidCombatManager>();

		// Taps until the time is up and the result is sent.
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FAIL; i++)
		{
			Pad pad = fight.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY && p.phaseType == Phase.OFFENCE);
			if (pad != null)
				Input.Tap(pad.screenPos.x, pad.screenPos.y);
			PlayerLoop.Step();
		}
		var sent = JsonParser.Parse<RaidCombatResult>(server.world.lastBodies["/api/raid/started"]);
		Assert.True(sent.id > 0);
		Assert.Equal(sent.id, fight.combatResult.GetTotalDamage());

		PlayerLoop.RunSeconds(4);
		Do("call RaidCombatManager.RaidEnd");
		Until(() => Active<RaidCombatReadyPanel>() != null, "the ready screen");
		Do("call CommonHeader.OnClickBack");
		Until(() => Active<RaidReadyManager>() != null && BossHp().Contains("/"), "the lobby again");
		Assert.StartsWith((before - sent.id).ToString("N0") + "[", BossHp());
		Assert.Equal(sent.id.ToString("N0"), Label("raid/damageSumLabel"));
	}
}

/// <summary>The raid on a server of its own, its boss alive: an entry the player can't pay.</summary>
public class RaidEntryTests : GameTest
{
	public RaidEntryTests(ServerFixture fixture) : base(fixture, "poor") { }

	[Fact]
	public void AnEntryThePlayerCantPayOpensTheNepShopInstead()
	{
		SignIn("poor", "poor");
		// An entry a moment ago: the next one, within the free wait, costs the list's first price.
		SceneManager.Instance.StartCoroutine(ApiRequestFactory.RaidStart(0, 1, 0).Send<RaidStartResult>(null));
		PlayerLoop.RunFrames(10);
		server.world.PlayerOf("poor").nep = 5;
		Do("call MainPanel.OnClickRaid");
		Until(() => (Label("raid/raidReadyMonsterInfo/hpLabel") ?? "").Contains("/"), "the raid lobby");
		Do("call RaidReadyManager.CombatButtonClick");
		PlayerLoop.RunFrames(2);
		Assert.Equal("10", Label("RaidCombatReadyPanel/nepCostLabel"));

		Do("call RaidCombatReadyPanel.OnClickGo");
		PlayerLoop.RunSeconds(2);
		Assert.NotNull(Active<NepPopup>());
		Assert.Null(Active<LoadingPanel>());
		Assert.Equal(5, Zenrilin.Util.SessionUtil.FindPlayer().nep);
	}

}

/// <summary>The raid on a server of its own: the boss killed in two entries and its reward.</summary>
public class RaidWinnerTests : GameTest
{
	public RaidWinnerTests(ServerFixture fixture) : base(fixture, "killer") { }

	/// <summary>An entry as the README runs it: the skill's hit, the time out, back to the lobby.</summary>
	static void Enter()
	{
		Do("call RaidReadyManager.CombatButtonClick");
		PlayerLoop.RunFrames(2);
		Do("call RaidCombatReadyPanel.OnClickGo", "call CommonPopup.OnClickOk");
		Until(() => Active<RaidCombatManager>() != null && Active<RaidCombatManager>().stageStatus == StageStatus.PHASE, "the raid fight");
		Do("call RaidCombatManager.CheatAddSkillPoint", "call RaidCombatManager.Skill1ButtonClick");
		Until(() => Active<RaidCombatManager>().stageStatus == StageStatus.FAIL, "the time out");
		PlayerLoop.RunSeconds(4);
		Do("call RaidCombatManager.RaidEnd");
		Until(() => Active<RaidCombatReadyPanel>() != null, "the ready screen");
		Do("call CommonHeader.OnClickBack");
		Until(() => Active<RaidReadyManager>() != null, "the lobby");
		PlayerLoop.RunSeconds(3);
	}

	[Fact]
	public void TheKillersRewardPaidIsTheOneShown()
	{
		SignIn("killer", "killer");
		Do("call MainPanel.OnClickRaid");
		Until(() => (Label("raid/raidReadyMonsterInfo/hpLabel") ?? "").Contains("/"), "the raid lobby");
		Enter();
		Enter();
		Until(() => Label("raidWinnerInfoPanel/nameLabel") == "killer", "the winner");
		int nep = server.world.PlayerOf("killer").nep;
		// The reward table's band for a killed boss, as the lobby's reward screen shows it.
		Do("call RaidReadyManager.RewardButtonClick");
		Until(() => Label("RaidRewardPanel/myRewardNepLabel") != null, "the reward screen");
		string shown = Label("RaidRewardPanel/myRewardNepLabel");
		Do("call CommonHeader.OnClickBack");

		Do("call RaidWinnerInfoPanel.GetRewardButtonClick");
		Until(() => (Label("CommonPopup/messageLabel") ?? "").Contains(shown), "the reward taken");
		Assert.Equal(nep + int.Parse(shown), server.world.PlayerOf("killer").nep);
	}
}
