using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>A stage through IngameManager's own steps, started as the stage screens start it.</summary>
public class StageTests : GameTest
{
	public StageTests(ServerFixture fixture) : base(fixture, "stager") { }

	IngameManager StartStage(string account)
	{
		SignIn(account, account);
		var param = new StageStartParam { stage = server.world.data.stages[0], deckType = DeckType.COMBAT1 };
		SceneManager.Instance.GoToScene("loading", param);
		Until(() => Active<IngameManager>() != null && Active<IngameManager>().stageStatus == StageStatus.PHASE, "the first fight");
		return Active<IngameManager>();
	}

	/// <summary>The help shown at the first hit the player takes, read through to its end.</summary>
	static void CloseHelp(IngameManager fight)
	{
		if (!fight.firstCombatHelperPanel.activeSelf)
			return;
		PlayerLoop.RunSeconds(2.1f);
		Do("call FirstCombatHelperPanel.Step1Click", "call FirstCombatHelperPanel.Step2Click", "call FirstCombatHelperPanel.Step3Click");
	}

	/// <summary>Taps the pads that can be broken, one a frame, as a player's finger would.</summary>
	static void TapPads(IngameManager fight)
	{
		CloseHelp(fight);
		Pad pad = fight.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY && p.phaseType == Phase.OFFENCE);
		if (pad != null)
			Input.Tap(pad.screenPos.x, pad.screenPos.y);
		PlayerLoop.Step();
	}

	[Fact]
	public void TappingDefeatsTheEnemiesAndTheStageEndsWithTheScore()
	{
		IngameManager fight = StartStage("winner");
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);

		Assert.Equal(StageStatus.FINISH, fight.stageStatus);
		Assert.True(fight.combatResult.GetScoreSum() > 0);
		Assert.Equal(fight.combatResult.GetScoreSum(), server.world.BestScore(1, 1));
		Assert.Equal(7, SceneManager.Instance.Inventory.monsters.Count);
	}

	[Fact]
	public void WhenTheTimeRunsOutTheStageFailsIntoTheRetryCountdown()
	{
		IngameManager fight = StartStage("loser");
		Until(() => { CloseHelp(fight); return fight.stageStatus == StageStatus.FAIL; }, "the fail");
		PlayerLoop.RunSeconds(3);

		Assert.True(Host.Program.Find("retryButton").activeSelf);
		Assert.InRange(int.Parse(Label("retryCountLabel")), 1, 8);
	}
}
