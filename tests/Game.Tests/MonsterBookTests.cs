/*
 * An account signs in and opens the monster book, and its captured counter is checked against the
 * server's data. The total is the union of every monster number the data names: owned monsters,
 * stage enemies, gacha monsters and mix results. A number that appears in several lists counts
 * once. Captured counts the distinct numbers among the owned, so 4 owned kinds among 20 known give
 * "4/20".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The monster book: its count, and a captured monster's page.</summary>
public class MonsterBookTests : GameTest
{
	public MonsterBookTests(ServerFixture fixture) : base(fixture, "collector") { }

	[Fact]
	public void TheBookCountsTheCapturedAndACardOpensItsMonstersPage()
	{
		SignIn("collector", "collector");
		Do("call MainPanel.MoveMonsterBook");
		Until(() => (Label("monsterBook/CapturedMonster/label") ?? "").Contains("/"), "the book");

		var data = server.world.data;
		var all = new HashSet<int>(data.monsters.Select(m => m.monsterNum));
		all.UnionWith(data.enemies.Values.SelectMany(s => s).Select(e => e.monsterNum));
		all.UnionWith(data.gacha.monsters.Select(m => m.monsterNum));
		all.UnionWith(data.mixMonsters.Select(m => m.monsterNum));
		int captured = data.monsters.Select(m => m.monsterNum).Distinct().Count();
		Assert.Equal(captured + "/" + all.Count, Label("monsterBook/CapturedMonster/label"));

		MonsterGridViewItem pebble = Active<MonsterBookPanel>().GridView.Items.First(i => i.MonsterCollectionData.monsterName == "Pebble");
		// SendMessage calls the card's OnClick handler directly, as a tap on it would.
		pebble.Card.SendMessage("OnClick");
		Until(() => Active<BookMonsterInfoPanel>() != null && Label("BookMonsterInfoPanel/MonsterName") == "Pebble", "the monster's page");
		Assert.Equal("300", Label("BookMonsterInfoPanel/Hp"));
		Assert.Equal("60", Label("BookMonsterInfoPanel/AttackPower"));
	}
}
