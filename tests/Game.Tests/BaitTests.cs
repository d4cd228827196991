/*
 * Drives the game through its UI against the server fixture to check buying bait and choosing it
 * for a fight. The first test buys Worm from the shop popup and checks that the shop label, the
 * server's money and the client inventory agree. The other two open the deck screen's bait panel.
 * There, picking the lure the account has none of turns Use off and shows the buy panel, while an
 * owned or newly bought lure turns Use on and carries its number to the deck screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>The bait shop's purchase and the deck screen's bait select.</summary>
public class BaitTests : GameTest
{
	public BaitTests(ServerFixture fixture) : base(fixture, "angler") { }

	[Fact]
	public void APurchaseThroughTheShopsPopupRaisesTheCountAndLowersTheMoney()
	{
		SignIn("angler", "angler");
		Do("call MainPanel.MoveShop");
		Until(() => Label("shop/common/grid/ItemPrefab/baitName") == "Worm", "the shop's lures");
		// Read before buying so the later assert can expect exactly 50 taken off.
		int tune = server.world.PlayerOf("angler").tune;

		// The buy button opens the popup and its OK confirms the purchase, so the two calls must
		// come in this order.
		Do("call ButtonBuyBait.OnClickButton", "call PopupBuyBait.OnClickOk");
		Until(() => Label("shop/common/grid/ItemPrefab/Amount") == "8", "the new count");
		Assert.Equal(tune - 50, server.world.PlayerOf("angler").tune);
		Assert.Equal(8, SceneManager.Instance.Inventory.baits.Find(b => b.baitNum == 1).amount);
	}

	[Fact]
	public void TheSelectPanelUsesOnlyALureThePlayerHas()
	{
		ToDeck("picker");
		Do("call CombatDeckSelectPanel.OnClickBait");
		// Two cards means the stage's lures are listed; as the assertions show, Fly is the one
		// this account has none of.
		Until(() => Active<BaitSelectPanel>() != null && Active<BaitSelectPanel>().ListView.Items.Count == 2, "the stage's lures");
		BaitSelectPanel select = Active<BaitSelectPanel>();

		select.ListView.Items.First(c => c.BaitProduct.baitName == "Fly").SendMessage("OnClick");
		Assert.False(select.UseButton.isEnabled);
		Assert.True(select.BuyButtonPanel.activeSelf);

		select.ListView.Items.First(c => c.BaitProduct.baitName == "Worm").SendMessage("OnClick");
		Assert.True(select.UseButton.isEnabled);
		Do("call BaitSelectPanel.OnClickUse");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen");
		Assert.Equal(1, Active<CombatDeckSelectPanel>().GetParam().bait.baitNum);
	}

	[Fact]
	public void ALureBoughtInTheSelectPanelCanBeUsedAtOnceAndTheDeckScreenSeesIt()
	{
		ToDeck("buyer");
		Do("call CombatDeckSelectPanel.OnClickBait");
		Until(() => Active<BaitSelectPanel>() != null && Active<BaitSelectPanel>().ListView.Items.Count == 2, "the stage's lures");
		PlayerLoop.RunFrames(2);
		BaitSelectPanel select = Active<BaitSelectPanel>();
		BaitCard fly = select.ListView.Items.First(c => c.BaitProduct.baitName == "Fly");
		fly.SendMessage("OnClick");

		Do("call BaitSelectPanel.OnClickBuy", "call CommonPopup.OnClickOk");
		// The Fly card was captured before the buy, so this waits for that same card to refresh
		// its count in place.
		Until(() => fly.Amount.text == "3", "the bought lures");
		Assert.True(select.UseButton.isEnabled);
		Do("call BaitSelectPanel.OnClickUse");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen");
		Assert.Equal(2, Active<CombatDeckSelectPanel>().GetParam().bait.baitNum);
		// Fly is baitNum 2; the bought amount of 3 must also reach the stage data that the deck
		// screen holds.
		Assert.Equal(3, Active<CombatDeckSelectPanel>().GetParam().stage.baitProducts.Find(b => b.baitNum == 2).amount);
	}
}
