/*
 * Plays a stage fight to its end, goes back to the deck screen and opens the championship scene.
 * It then checks the ranking against the fixture's rally players plus the player's own score. The
 * expected list sorts those entries by points, highest first, and the player's rank is its 1-based
 * index in that list. The reward popup must outline the single tab matching that rank.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>The championship: a score on the rally's stage, then its panel's ranks and rewards.</summary>
public class ChampionshipTests : GameTest
{
	public ChampionshipTests(ServerFixture fixture) : base(fixture, "champion") { }

	[Fact]
	public void TheRanksShowTheStandInsRankingAndTheRewardsMarkThePlayersTier()
	{
		IngameManager fight = StartStage("champion");
		PlayToTheEnd(fight);
		// Runs three more seconds of game time before the score is read.
		PlayerLoop.RunSeconds(3);
		int score = fight.combatResult.GetScoreSum();
		Do("call IngameManager.MoveStage");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen again");
		SceneManager.Instance.GoToScene("championShip");
		Until(() => Active<ChampionShipPanel>() != null && Active<ChampionShipPanel>().rankGrid.GetComponentsInChildren<ChampionShipRankBar>().Length > 0, "the ranks");

		var expected = new List<RallyRank>(server.world.data.rally.players) { new RallyRank { nickname = "champion", point = score } };
		expected.Sort((a, b) => b.point.CompareTo(a.point));
		ChampionShipRankBar[] rows = Active<ChampionShipPanel>().rankGrid.GetComponentsInChildren<ChampionShipRankBar>();
		Assert.Equal(expected.Select(r => r.nickname), rows.Select(r => r.nameLabel.text));
		// N0 prints the points with group separators and no decimals, so the labels must use the
		// same format.
		Assert.Equal(expected.Select(r => r.point.ToString("N0")), rows.Select(r => r.scorelabel.text));
		int rank = expected.FindIndex(r => r.nickname == "champion") + 1;
		Assert.Equal(rank + "RANK", Label("myRankBar/rankLabel"));
		Assert.Equal(score.ToString(), Label("infoView/currentScoreLabel"));
		// A tap on one's own row opens nothing.
		Active<ChampionShipPanel>().SendMessage("OnClickRankBar", rows[rank - 1].gameObject);
		PlayerLoop.RunFrames(10);
		Assert.Null(Active<FriendInformationPopup>());

		Do("call ChampionShipPanel.OnClickReward");
		PlayerLoop.RunFrames(2);
		// Ranks 1 to 3 map to tabs 0 to 2, ranks 4 to 10 to tab 3, and any lower rank to tab 4;
		// for example, rank 7 gives tab 3 and rank 12 gives tab 4.
		int tier = rank <= 3 ? rank - 1 : rank <= 10 ? 3 : 4;
		List<ChampionShipRewardTab> tabs = Active<ChampionShipRewardPopup>().rewardTabs;
		// Only the tier's tab may have its outline active; every other tab must have it off.
		Assert.Equal(Enumerable.Range(0, tabs.Count).Select(i => i == tier), tabs.Select(t => t.outLine.activeSelf));
	}
}
