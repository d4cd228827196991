/*
 * Puts two workers into the tune yard through the monster picker and lets a minute of production
 * pass. It then checks that a gather moves the produced tune to the server player and empties the
 * yard.
 */
using UnityEngine;
using Xunit;

/// <summary>The yard: workers from the monster picker produce, and a gather pays what they produced.</summary>
public class YardTests : GameTest
{
	public YardTests(ServerFixture fixture) : base(fixture, "yarder") { }

	[Fact]
	public void TwoWorkersProduceTuneAndAGatherAddsIt()
	{
		SignIn("yarder", "Yarder");
		Do("call MainPanel.MoveYard");
		Until(() => Label("yard/tuneYard/production") == "0/300", "the yard");
		Do("call YardPanel.OnClickDeck");
		Until(() => Host.Program.Find("MonsterInventoryPanel/grid/monster105") != null, "the monster picker");
		// Both monsters are picked before applying.
		Do("tap monster104", "tap monster105", "call MonsterInventoryPanel.OnApply");
		Until(() => Label("yard/tuneYard/monsters") == "Drift, Drift", "the workers");
		Assert.Equal("10/10", Label("yard/tuneYard/deckCost"));
		// Two workers give a rate of 1 per second.
		Assert.Equal("1/s", Label("yard/tuneYard/productivity"));

		PlayerLoop.RunSeconds(60);
		// The produced amount is the part of the label before "/".
		int shown = int.Parse(Label("yard/tuneYard/production").Split('/')[0]);
		int tune = server.world.PlayerOf("yarder").tune;
		Do("call YardPanel.OnClickGather");
		Until(() => server.world.PlayerOf("yarder").tune != tune, "the gather");

		// 60 seconds at 1/s shows 60, with one either way allowed for frame timing.
		Assert.InRange(shown, 59, 61);
		// The gain may exceed the shown amount by one, since production goes on while the gather
		// is sent.
		Assert.InRange(server.world.PlayerOf("yarder").tune - tune, shown, shown + 1);
		PlayerLoop.RunFrames(5);
		// The yard's production starts again from 0 after the gather.
		Assert.StartsWith("0/", Label("yard/tuneYard/production"));
	}
}
