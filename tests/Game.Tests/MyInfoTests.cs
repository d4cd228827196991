/*
 * One account goes from a refused tier-up at level 10 to a granted one at level 11, with the level
 * changed only on the server. The screen is left and opened again from home so the panel shows the
 * tier-up button for the new level. The checks then read the server's tier and tune and the home's
 * tier label.
 */
using UnityEngine;
using Xunit;

/// <summary>The player's information and the tier-up, refused before its level and taken at it.</summary>
public class MyInfoTests : GameTest
{
	public MyInfoTests(ServerFixture fixture) : base(fixture, "climber") { }

	[Fact]
	public void TheTierUpWaitsForItsLevelThenTakesItsPriceAndTheHomeTellsOfIt()
	{
		SignIn("climber", "Climber");
		Do("call MainPanel.MoveMyInfo");
		Until(() => Label("myinfo/levelLabel") == "Lv 10", "the player's information");
		Assert.Equal("Climber", Label("myinfo/nicknameLabel"));
		Assert.False(Active<MyInfoPanel>().tierUpButton.activeSelf);
		Do("call MyInfoPanel.OnClickTierUp");
		Until(() => Label("CommonPopup/messageLabel") == "TIER_UP_NOT_YET", "the refusal");
		Assert.Equal(1, server.world.PlayerOf("climber").tier);

		// At level 11 the rule for tier 2 holds.
		server.world.PlayerOf("climber").level = 11;
		int tune = server.world.PlayerOf("climber").tune;
		Do("call CommonPopup.OnClickOk", "call CommonHeader.OnClickBack");
		Until(() => Active<MainPanel>() != null, "the home screen");
		Do("call MainPanel.OnClickUpgrade");
		Until(() => Active<MyInfoPanel>() != null && Active<MyInfoPanel>().tierUpButton.activeSelf, "the tier-up button");
		Do("call MyInfoPanel.OnClickTierUp");
		Until(() => Label("CommonPopup/messageLabel") == "TIUP_2_UPGRADE", "the tier-up told");

		Assert.Equal(2, server.world.PlayerOf("climber").tier);
		// The step to tier 2 costs 300 tune: 1,000 before leaves 700.
		Assert.Equal(tune - 300, server.world.PlayerOf("climber").tune);
		Assert.Equal("2TIER_STEP", Label("UIPanel/tierLabel"));
	}
}
