/*
 * Checks the essence dungeon through the UI as seeded accounts. One test plays a run by tapping
 * attack pads until the level rises, then leaves the monster to end it. It compares the level sent
 * to the server, the result label, and, after OK, the plays left, the ranking and the essence
 * paid. The other test uses up every play through the API and expects the entrance to offer only
 * practice.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>The essence dungeon: its entrance and a run through EssenceDungeonManager's steps.</summary>
public class EssenceDungeonTests : GameTest
{
	public EssenceDungeonTests(ServerFixture fixture) : base(fixture, "delver") { }

	static EssenceDungeonEntrancePanel ToEntrance(string account)
	{
		SignIn(account, account);
		Do("call MainPanel.OnClickEssenceDungeon");
		// The ?? "" guard stops Contains from running on null before the label exists; a slash
		// shows the play count has loaded.
		Until(() => Active<EssenceDungeonEntrancePanel>() != null && (Label("essenceDungeon/playCountLabel") ?? "").Contains("/"), "the entrance");
		return Active<EssenceDungeonEntrancePanel>();
	}

	[Fact]
	public void ARunLevelsUpAndEndsWithTheLevelReached()
	{
		ToEntrance("delver");
		Do("call EssenceDungeonEntrancePanel.OnClickGo");
		Until(() => Active<EssenceDungeonManager>() != null && Active<EssenceDungeonManager>().stageStatus == StageStatus.PHASE, "the first fight");
		EssenceDungeonManager fight = Active<EssenceDungeonManager>();

		// Capped at 3000 frames so the loop ends even if no level is gained; only live offence
		// pads that are ready for a touch get tapped.
		for (int i = 0; i < 3000 && fight.playLevel < 1; i++)
		{
			Pad pad = fight.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY && p.phaseType == Phase.OFFENCE);
			if (pad != null)
				Input.Tap(pad.screenPos.x, pad.screenPos.y);
			PlayerLoop.Step();
		}
		Assert.True(fight.playLevel >= 1);
		// The level sent and shown is playLevel + 1; for example, playLevel 1 is reported as level
		// 2.
		int reached = fight.playLevel + 1;

		// The monster's hits end the run.
		Until(() => fight.stageStatus == StageStatus.FAIL, "the end of the run");
		// The body the client posted to the completion endpoint, as recorded by the server
		// fixture.
		var sent = JsonParser.Parse<EssenceDungeonCombatResult>(server.world.lastBodies["/api/field/essence/dungeon/complete"]);
		Assert.Equal(reached, sent.level);
		Assert.Equal(reached.ToString(), Label("resultPanel/levelLabel"));

		// Back at the entrance: a play fewer, the run ranked by place, its monsters' essence paid.
		int essence = server.world.data.player.essence;
		Do("call ED_ResultPanel.OnClickOk");
		Until(() => Label("essenceDungeonRecord/myRank/rankBarPrefab/rankLabel") == "1", "the entrance's ranking again");
		Assert.Equal("2 / 3", Label("essenceDungeon/playCountLabel"));
		// Essence grows by 5 for each level below the one reached; for example, reaching level 3
		// pays 10.
		Assert.Equal(essence + 5 * (reached - 1), server.world.PlayerOf("delver").essence);
	}

	[Fact]
	public void WithNoPlaysLeftTheEntranceOffersPractice()
	{
		SignIn("veteran", "veteran");
		// Three plays started straight through the API use up all three, so the entrance should
		// read 0 / 3.
		for (int level = 0; level < 3; level++)
			SceneManager.Instance.StartCoroutine(ApiRequestFactory.EssenceDungeonPlay(1, false).Send<EssenceDungeonStartResult>(null));
		PlayerLoop.RunFrames(10);
		Do("call MainPanel.OnClickEssenceDungeon");
		Until(() => Label("essenceDungeon/playCountLabel") == "0 / 3", "the plays left");

		EssenceDungeonEntrancePanel entrance = Active<EssenceDungeonEntrancePanel>();
		Assert.True(entrance.buttonPracticeCombat.activeSelf);
		Assert.False(entrance.buttonCombat.activeSelf);
	}
}
