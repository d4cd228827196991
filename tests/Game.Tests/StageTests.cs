using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>A stage from the stage list to its result, through IngameManager's own steps.</summary>
public class StageTests : GameTest
{
	public StageTests(ServerFixture fixture) : base(fixture, "stager") { }

	[Fact]
	public void TappingDefeatsTheEnemiesAndTheStageEndsWithTheScore()
	{
		IngameManager fight = StartStage("winner");
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);

		Assert.Equal(StageStatus.FINISH, fight.stageStatus);
		PlayerLoop.RunSeconds(3);
		Assert.Equal("30", Label("expLabel"));
		Assert.Equal(30, server.world.PlayerOf("winner").levelXp - 20);
		Assert.True(fight.combatResult.GetScoreSum() > 0);
		Assert.Equal(fight.combatResult.GetScoreSum(), server.world.BestScore(1, 1));
		Assert.Equal(8, SceneManager.Instance.Inventory.monsters.Count);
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
