/*
 * Plays stages through IngameManager's own steps and checks the client and the server fixture
 * against each other. StartStage, ToDeck, PlayToTheEnd and CloseHelp set up and drive the fight.
 * The tests cover a winning stage's level-up and score tally, the effects and costs of elixirs and
 * auto-combat, and the fail path into the retry countdown.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>A stage from the stage list to its result, through IngameManager's own steps.</summary>
public class StageTests : GameTest
{
	public StageTests(ServerFixture fixture) : base(fixture, "stager") { }

	[Fact]
	public void TappingDefeatsTheEnemiesAndTheWinLevelsUpThenTalliesTheScore()
	{
		IngameManager fight = StartStage("winner");
		PlayToTheEnd(fight);

		Assert.Equal(StageStatus.FINISH, fight.stageStatus);
		// The player starts 20 EXP short of level 11; the stage gives 30.
		Until(() => fight.levelUpPanel.activeSelf, "the level-up panel");
		Assert.Equal("11", Label("levelUpPanel/newLevelLabel"));
		Assert.Equal("30", Label("expLabel"));
		Assert.Equal(11, server.world.PlayerOf("winner").level);
		// By the time the end buttons are enabled, the level-up panel has closed.
		Until(() => fight.combatEndConfirmButton.isEnabled, "the end buttons");
		Assert.False(fight.levelUpPanel.activeSelf);
		Assert.Equal("11", Label("levelLabel"));
		Assert.True(fight.combatResult.GetScoreSum() > 0);
		// The sum is displayed with thousands separators ("N0").
		Assert.Equal(fight.combatResult.GetScoreSum().ToString("N0"), Label("sumScoreLabel"));
		// The server records the same sum as the best score for stage 1, 1.
		Assert.Equal(fight.combatResult.GetScoreSum(), server.world.BestScore(1, 1));
		Assert.Equal(8, SceneManager.Instance.Inventory.monsters.Count);
		Assert.False(fight.failPanel.activeInHierarchy || fight.captureMonsterInfoPanel.activeInHierarchy);
	}

	[Fact]
	public void AFightStartsWithEveryElixirEachActingAndCharged()
	{
		ToDeck("elixirs");
		Player before = server.world.PlayerOf("elixirs");
		int nep = before.nep, tune = before.tune;
		// All four elixirs and auto-combat are chosen before Go, so every cost is taken at the
		// start.
		Do("call CombatDeckSelectPanel.OnClickElixir1", "call CombatDeckSelectPanel.OnClickElixir2", "call CombatDeckSelectPanel.OnClickElixir3",
			"call CombatDeckSelectPanel.OnClickElixir4", "call CombatDeckSelectPanel.OnClickAutoCombat", "call CombatDeckSelectPanel.OnClickGo");
		// The PHASE status marks the first fight as running.
		Until(() => Active<IngameManager>() != null && Active<IngameManager>().stageStatus == StageStatus.PHASE, "the first fight");
		IngameManager fight = Active<IngameManager>();

		Assert.Empty(PlayerLoop.exceptions);
		Assert.Equal(4, fight.itemList.Count);
		// Power and HP a fifth more; the shield a guard option; the clock at 0.8.
		Assert.Equal(new[] { "Power", "Hp", "Shield", "TimeBoost" }, fight.itemOpt);
		Assert.Equal("2,340 / 2,340", Label("playerHpLabel"));
		float clock = fight.combatResult.GetRealCombatTime();
		PlayerLoop.RunSeconds(1);
		// One second of play advances the combat clock by 0.8, compared to two decimal places.
		Assert.Equal(0.8f, fight.combatResult.GetRealCombatTime() - clock, 2);
		// The stage's 10 TUNE, the elixirs' 20 + 20 TUNE and 5 + 5 NEP, 10 NEP for the auto-combat's 10 seconds.
		Player after = server.world.PlayerOf("elixirs");
		// 10 + 20 + 20 TUNE.
		Assert.Equal(tune - 50, after.tune);
		// 5 + 5 + 10 NEP.
		Assert.Equal(nep - 20, after.nep);
	}

	[Fact]
	public void WhenTheTimeRunsOutTheStageFailsIntoTheRetryCountdown()
	{
		IngameManager fight = StartStage("loser");
		// Help is closed on each poll so that it cannot hold the stage while its time runs out.
		Until(() => { CloseHelp(fight); return fight.stageStatus == StageStatus.FAIL; }, "the fail");
		PlayerLoop.RunSeconds(3);

		Assert.True(Host.Program.Find("retryButton").activeSelf);
		// Three seconds into the countdown, the retry count is expected between 1 and 8.
		Assert.InRange(int.Parse(Label("retryCountLabel")), 1, 8);
	}
}
