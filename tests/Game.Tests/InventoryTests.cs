/*
 * Two tests work on Inventory objects built in memory. One feeds Sync a change set like the one an
 * answer carries. The other checks the full-inventory rules against a player set on the static
 * session. The remaining three tests drive a signed-in account through the inventory, the
 * full-inventory advice and the gem screens. They then compare the server's record with what the
 * client holds and shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>The inventory: how answers' changes are taken in, the full-inventory rule, a sale, a saved deck.</summary>
public class InventoryTests : GameTest
{
	public InventoryTests(ServerFixture fixture) : base(fixture, "keeper") { }

	static Inventory Held(int monsters, int gems)
	{
		// Held numbers its monsters 1 to monsters at level 1, holds one bait kind with 3, and
		// numbers its gems 1 to gems, all of gem kind 1, so every gem shares one kind.
		var inventory = new Inventory
		{
			monsters = Enumerable.Range(1, monsters).Select(n => new Monster { playerMonsterNum = n, level = 1 }).ToList(),
			baits = new List<Bait> { new Bait { baitNum = 1, amount = 3 } },
			playerGems = Enumerable.Range(1, gems).Select(n => new Gem { playerGemNum = n, gemNum = 1, gemLevel = 1 }).ToList(),
		};
		// Each built inventory goes through Sync once with an empty change set, as well as being
		// built, before a test uses it.
		inventory.Sync(new ResultModifyContainer());
		return inventory;
	}

	[Fact]
	public void SyncTakesInInsertsChangesAndDeletes()
	{
		Inventory inventory = Held(2, 1);
		// Traced: monster 2 is deleted, 3 is inserted and 1 is raised to level 9, while the change
		// for 7, which is not held, adds nothing. Bait 1 becomes 8 and bait 2 follows it with 1.
		// Gem 1 goes and gem 5 comes in.
		inventory.Sync(new ResultModifyContainer
		{
			insertMonsters = new List<Monster> { new Monster { playerMonsterNum = 3 } },
			modifyMonsters = new List<Monster> { new Monster { playerMonsterNum = 1, level = 9 }, new Monster { playerMonsterNum = 7, level = 5 } },
			deleteMonsterNums = new List<long> { 2 },
			insertBaits = new List<Bait> { new Bait { baitNum = 2, amount = 1 } },
			modifyBaits = new List<Bait> { new Bait { baitNum = 1, amount = 8 } },
			deleteGemNums = new List<long> { 1 },
			insertGems = new List<Gem> { new Gem { playerGemNum = 5, gemNum = 2, gemLevel = 1 } },
		});

		Assert.Equal(new long[] { 1, 3 }, inventory.monsters.Select(m => m.playerMonsterNum));
		Assert.Equal(9, inventory.monsters[0].level);
		Assert.Equal(new[] { 8, 1 }, inventory.baits.Select(b => b.amount));
		Assert.Equal(new long[] { 5 }, inventory.playerGems.Select(g => g.playerGemNum));
	}

	[Fact]
	public void MonstersAreFullAtTheirSlotsAndGemsPastThem()
	{
		// The slot counts are read from the static current player, so it is set before any
		// inventory is asked. Three monsters in 3 slots are full and 2 are not. With one gem slot,
		// 10 gems of one kind fit and an eleventh needs a second slot.
		Constant.CurrentPlayer = new Player { inventorySlot = 3, gemInventorySlot = 1 };
		Assert.False(Held(2, 10).IsMonsterInventoryFull);
		Assert.True(Held(3, 10).IsMonsterInventoryFull);
		// Ten gems of a kind share a slot; the eleventh takes another.
		Assert.False(Held(2, 10).IsGemInventoryFull);
		Assert.True(Held(2, 11).IsGemInventoryFull);
	}

	[Fact]
	public void ASaleThroughThePopupRemovesTheMonsterAndPays()
	{
		SignIn("keeper", "keeper");
		int tune = server.world.PlayerOf("keeper").tune;
		Do("call MainPanel.MoveInventory");
		Until(() => Host.Program.Find("monster104") != null, "the monster list");
		Do("tap monster104");
		Until(() => Active<MonsterInfoPanel>() != null, "the monster's info");
		Do("call MonsterInfoPanel.OnClickSell", "call SellMonsterPopup.OnClickOk");
		Until(() => !SceneManager.Instance.Inventory.monsters.Exists(m => m.playerMonsterNum == 104), "the sale");

		Assert.Equal(tune + 10, server.world.PlayerOf("keeper").tune);
		Assert.Null(Host.Program.Find("monster104"));
	}

	[Fact]
	public void AFullInventorysAdviceExtendsItForItsPriceAndTheHomesCountersFollow()
	{
		// The template's slot count is lowered only for this sign-in, and finally restores 30 even
		// if the sign-in fails, so later accounts on this class's server start with 30 slots.
		server.world.data.player.inventorySlot = 5;
		try { SignIn("crowded", "Crowded"); }
		finally { server.world.data.player.inventorySlot = 30; }
		Until(() => Label("SmartAdvicePopup/messageLabel") == "ADVICE_ID_01", "the advice");
		// The new account's 5 monsters fill its 5 slots, which is what brings up the advice.
		Assert.Equal("5/5", Label("UIPanel/inv/counterLabel"));
		int nep = server.world.PlayerOf("crowded").nep;

		Do("call CommonPopup.OnClickOk");
		Until(() => Label("CommonPopup/messageLabel") == "CONFIRM_EXTEND_INVENTORY", "the price asked");
		Do("call CommonPopup.OnClickOk");
		Until(() => Label("SmartAdvicePopup/messageLabel") == "ADVICE_ID_02", "the extension told");
		Do("call CommonPopup.OnClickOk");
		Until(() => Label("UIPanel/inv/counterLabel") == "5/10", "the counters");

		Assert.Equal(10, server.world.PlayerOf("crowded").inventorySlot);
		// Extending from 5 to 10 slots costs 50 NEP: 300 before leaves 250.
		Assert.Equal(nep - 50, server.world.PlayerOf("crowded").nep);
	}

	[Fact]
	public void ASoldGemPaysAndAnotherGoesIntoTheMonstersSlotOfItsKind()
	{
		SignIn("jeweller", "Jeweller");
		int essence = server.world.PlayerOf("jeweller").essence;
		Do("call MainPanel.MoveGemInventory");
		Until(() => Host.Program.Find("Gem7") != null, "the gems");
		// Selling gem 7 pays 100 essence, checked on the server once the gem's row is gone.
		Do("tap Gem7", "call GemPanel.OnClickSell", "call CommonPopup.OnClickOk");
		Until(() => Host.Program.Find("Gem7") == null, "the sale");
		Assert.Equal(essence + 100, server.world.PlayerOf("jeweller").essence);

		Do("call CommonHeader.OnClickBack", "call MainPanel.MoveGemEquip");
		// The equip view is ready only when the panel is in EQUIP mode and gem 6 is listed;
		// tapping earlier could act on the sell view.
		Until(() => Active<GemPanel>() != null && Active<GemPanel>().Mode == GemPanel.GemPanelDisplayMode.EQUIP && Host.Program.Find("Gem6") != null, "the equip view");
		Do("tap Gem6");
		// Tapping gem 6 puts it in the first monster's first slot. The slot's sprite then follows
		// the gem's kind, and the gem is flagged as in use.
		Until(() => SceneManager.Instance.Inventory.monsters[0].gemFirst == 6, "the gem in its slot");
		Assert.Equal("gem_icon_02", Host.Program.Find("gem/slot0/gemSprite").GetComponent<UISprite>().spriteName);
		Assert.True(SceneManager.Instance.Inventory.playerGems.Find(g => g.playerGemNum == 6).IsUsing);
	}
}
