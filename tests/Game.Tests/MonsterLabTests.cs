/*
 * Each test signs in its own account, opens a lab screen from home and picks monsters by number
 * through the monster picker, which Pick waits for before tapping. The answer is awaited through
 * the client inventory. A consumed monster disappearing from it shows that the server's changes
 * were taken in. Only then are the target's new values and the panel checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>Growing, upgrading and mixing monsters, each picked through the monster picker.</summary>
public class MonsterLabTests : GameTest
{
	public MonsterLabTests(ServerFixture fixture) : base(fixture, "breeder") { }

	/// <summary>Taps cards of the open picker, by the monsters' numbers.</summary>
	static void Pick(params long[] playerMonsterNums)
	{
		Until(() => Active<MonsterInventoryPanel>() != null && Active<MonsterInventoryPanel>().Cards.Count > 0, "the monster picker");
		foreach (long num in playerMonsterNums)
			Do("tap monster" + num);
		PlayerLoop.RunFrames(2);
	}

	static Monster Held(long playerMonsterNum)
	{
		return SceneManager.Instance.Inventory.monsters.Find(m => m.playerMonsterNum == playerMonsterNum);
	}

	[Fact]
	public void GrowLevelsTheTargetAndRemovesTheFeed()
	{
		SignIn("breeder", "breeder");
		Do("call MainPanel.MoveGrow");
		Pick(101);
		// The feed is picked in multi-select mode and handed over only by OnApply, after which the
		// grow is confirmed in the common popup.
		Do("call GrowMonsterPanel.OnClickMultiSelect");
		Pick(104, 105);
		Do("call MonsterInventoryPanel.OnApply", "call GrowMonsterPanel.OnClickGrow", "call CommonPopup.OnClickOk");
		Until(() => Held(104) == null, "the grow's answer");
		// The level label is read after five seconds of frames, not as soon as the inventory has
		// changed.
		PlayerLoop.RunSeconds(5);

		Assert.Null(Held(105));
		Assert.Equal(6, Held(101).level);
		Assert.Equal("6", Label("grow/MonsterStat/Level"));
	}

	[Fact]
	public void AnUpgradesNewGradeShowsOnTheTarget()
	{
		SignIn("upgrader", "upgrader");
		Do("call MainPanel.MoveUpgrade");
		Pick(104);
		Do("call UpgradeMonsterPanel.OnClickSourceSlot1");
		Pick(105);
		Do("call UpgradeMonsterPanel.OnClickUpgrade", "call CommonPopup.OnClickOk");
		Until(() => Held(105) == null, "the upgrade's answer");
		PlayerLoop.RunSeconds(5);

		Assert.Equal(MonsterGrade.B, Held(104).monsterGrade);
		Assert.Equal(MonsterGrade.B, Active<UpgradeMonsterPanel>().TargetCardSlot.Monster.monsterGrade);
	}

	[Fact]
	public void MixReplacesThePickedMonstersWithTheNewOne()
	{
		SignIn("mixer", "mixer");
		Do("call MainPanel.MoveMix");
		Pick(104);
		Do("call MixMonsterPanel.OnClickSlot2");
		Pick(105);
		Do("call MixMonsterPanel.OnClickMix");
		Until(() => Held(104) == null, "the mix's answer");

		Assert.Null(Held(105));
		// The mixed monster is taken as the last one in the inventory, after both picked monsters
		// have gone.
		Monster made = SceneManager.Instance.Inventory.monsters.Last();
		Assert.Equal("Thorn", made.monsterName);
		Assert.Equal(MonsterRarity.R2, made.rarity);
		// Its slots are empty, so the mix stays off.
		PlayerLoop.RunFrames(2);
		// The picked monsters were consumed, so both slots are empty and the mix button must be
		// disabled.
		Assert.False(((MixMonsterPanel)SceneManager.Instance.GetPanel("mix")).MixButton.isEnabled);
	}
}
