/*
 * Rows gives the item names of the active post box rows on screen, and the claim test counts them
 * as items are claimed. Claiming one pays 20 NEP and leaves 3 rows. Claiming all then pays 50 tune
 * and leaves a single row. The VIP test reads each shown gift bar. It then drops the server's VIP
 * points to zero and clears the client's VIP information, so the next opening is refused.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Support;

/// <summary>The post box's claims and the VIP popup.</summary>
public class PostBoxTests : GameTest
{
	public PostBoxTests(ServerFixture fixture) : base(fixture, "mailer") { }

	static string[] Rows()
	{
		return Object.FindObjectsOfType<PostBoxItem>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.Item.name).ToArray();
	}

	[Fact]
	public void AClaimRemovesItsRowAndPaysAndClaimingAllLeavesTheLure()
	{
		SignIn("mailer", "mailer");
		int nep = server.world.PlayerOf("mailer").nep;
		int tune = server.world.PlayerOf("mailer").tune;
		Do("call MainPanel.OnClickPostBox");
		Until(() => Rows().Length == 4, "the post box");

		Do("call PostBoxItem.onClickTake");
		Until(() => Rows().Length == 3, "the claim");
		// The first claim pays 20 NEP: 500 before gives 520, and the counter label drops to 3.
		Assert.Equal(nep + 20, server.world.PlayerOf("mailer").nep);
		Assert.Equal("3", Label("postBox/postCountLabel"));

		Do("call CommonPopup.OnClickOk", "call PostBox.onClickTakeAll");
		Until(() => Rows().Length == 1, "the claims");
		Assert.Equal(new[] { "Worm x2" }, Rows());
		Assert.Equal(tune + 50, server.world.PlayerOf("mailer").tune);
		Until(() => Label("CommonPopup/messageLabel") == "POSTBOX_TAKE_ALL_COMPLETE", "the notice");
	}

	[Fact]
	public void TheVipPopupShowsABarForEachGiftOfTheTierAndNoneAtTierZero()
	{
		SignIn("patron", "patron");
		Do("call MainPanel.OnClickVIP");
		Until(() => Active<VIP_Info_Bar>() != null, "the VIP popup");
		PlayerLoop.RunFrames(2);
		string[] bars = Object.FindObjectsOfType<VIP_Info_Bar>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.bonusLabel.text).ToArray();
		Assert.Equal(new[] { "Free retries: 1", "Tune charges: 2 a day", "VIP_GIFT_GACHA_BONUS" }, bars);

		server.world.data.vipInfo.vipPoint = 0;
		ClientVIPInformation.ClearVipInfo();
		Do("call MainPanel.OnClickVIP");
		Until(() => Label("CommonPopup/messageLabel") == "NO_VIP_LEVEL", "the notice");
		Assert.Null(Active<VIP_PopupCurrent>());
	}
}
