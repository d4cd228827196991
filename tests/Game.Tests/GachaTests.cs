/*
 * One account signs in and opens the gacha screen, and the tests wait until the cheap machine's
 * popup shows its price of 100, which marks the machines as loaded. One test draws the popup's
 * maximum and checks the result scene, the server's points and the client inventory against each
 * other. The other lowers the server's points below the price and checks that nothing is drawn or
 * paid.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gacha screen's machines, draws and results.</summary>
public class GachaTests : GameTest
{
	public GachaTests(ServerFixture fixture) : base(fixture, "drawer") { }

	static CheapGachaPopup Cheap()
	{
		// Transform lookup by child name also finds an inactive child, which the second test needs
		// when it asserts that the popup stayed closed.
		return Active<GachaPanel>().transform.FindChild("CheapGachaPopup").GetComponent<CheapGachaPopup>();
	}

	/// <summary>The gacha screen, once its machines have their prices.</summary>
	static void ToGacha()
	{
		Do("call MainPanel.MoveGacha");
		Until(() => Active<GachaPanel>() != null && Cheap().oneLabel.text == "100", "the gacha machines");
	}

	[Fact]
	public void ADrawTakesItsPriceAndShowsTheMonstersTheServerGaveNowInTheInventory()
	{
		SignIn("drawer", "drawer");
		ToGacha();
		int before = server.world.PlayerOf("drawer").gatcharPoint;
		int count = Cheap().MaxCount;
		Do("call GachaPanel.OnClickPhone1", "call CheapGachaPopup.OnClickMax", "call CommonPopup.OnClickOk");
		Until(() => Active<ResultScene>() != null && Active<ResultScene>().Results != null, "the results");

		var results = Active<ResultScene>().Results;
		Assert.Equal(count, results.Count);
		// Each draw costs 100 points, so a maximum of 3 drawn from 1000 points leaves 700.
		Assert.Equal(before - 100 * count, server.world.PlayerOf("drawer").gatcharPoint);
		// The cards are counted only after two seconds of frames, not as soon as the results
		// arrive.
		PlayerLoop.RunSeconds(2);
		Assert.Equal(count, Active<ResultScene>().resultGrid.GetComponentsInChildren<MonsterCard>().Length);
		var owned = SceneManager.Instance.Inventory.monsters.Select(m => m.playerMonsterNum).ToList();
		Assert.All(results, r => Assert.Contains(r.resultMonster.playerMonsterNum, owned));
	}

	[Fact]
	public void TooFewPointsShowTheirPopupAndDrawNothing()
	{
		SignIn("pauper", "pauper");
		server.world.PlayerOf("pauper").gatcharPoint = 50;
		ToGacha();
		int owned = SceneManager.Instance.Inventory.monsters.Count;

		Do("call GachaPanel.OnClickPhone1");
		PlayerLoop.RunFrames(10);
		Assert.Equal("NOT_ENOUGH_GACHA", Label("CommonPopup/messageLabel"));
		Assert.False(Cheap().gameObject.activeSelf);
		Assert.Equal(50, server.world.PlayerOf("pauper").gatcharPoint);
		Assert.Equal(owned, SceneManager.Instance.Inventory.monsters.Count);
	}
}
