/*
 * Checks the header's money popups and the NEP store against the server fixture's player. Tune and
 * essence charges cost 30 NEP each, and the popup counts how many charges remain. Store purchases
 * go through OpenStorePacks, which switches to the receipt-returning store build. The phone stub's
 * paid answer then decides whether a tap credits NEP; a receipt that the store never gave must be
 * refused.
 */
using UnityEngine;
using Xunit;
using Zenrilin.Support;

/// <summary>Buying tune and essence for NEP, and NEP from the store.</summary>
public class ShopTests : GameTest
{
	public ShopTests(ServerFixture fixture) : base(fixture, "buyer") { }

	[Fact]
	public void ATuneChargeTakesItsPriceAndFillsTune()
	{
		SignIn("buyer", "buyer");
		// The server's NEP is read before the charge so that the deduction can be checked exactly.
		int nep = server.world.PlayerOf("buyer").nep;
		Do("call CommonHeader.OnClickTune");
		Until(() => Label("MoneyPopup_TUNE/priceLabel") == "30", "the tune popup");
		// Five charges are shown as remaining before any charge is taken.
		Assert.Equal("5", Label("MoneyPopup_TUNE/remainCountLabel"));
		Do("call MoneyPopup.OnClickChargeButton");
		Until(() => Label("CommonPopup/messageLabel") == "POPUP_COMPLETE_TUNE", "the charge");

		Assert.Equal(nep - 30, server.world.PlayerOf("buyer").nep);
		// After a charge the client's tune equals the server's maximum.
		Assert.Equal(server.world.PlayerOf("buyer").maxTune, Zenrilin.Util.SessionUtil.FindPlayer().tune);

		// Opened again once some tune is spent, the popup counts the charge taken.
		Zenrilin.Util.SessionUtil.FindPlayer().tune -= 50;
		Do("call CommonPopup.OnClickOk", "call CommonHeader.OnClickTune");
		// One charge taken, so the count drops from 5 to 4.
		Until(() => Label("MoneyPopup_TUNE/remainCountLabel") == "4", "the charges left");
	}

	[Fact]
	public void WithTooLittleNepTheChargeOffersTheNepPopup()
	{
		SignIn("poor", "poor");
		// 10 NEP on the server is below the 30 the essence charge costs.
		server.world.PlayerOf("poor").nep = 10;
		Do("call CommonHeader.OnClickEssence");
		Until(() => Label("MoneyPopup_ESSENCE/priceLabel") == "30", "the essence popup");
		Do("call MoneyPopup.OnClickChargeButton");
		Until(() => Label("CommonPopup/messageLabel") == "POPUP_LACK_OF_NEP", "the refusal");
		Do("call CommonPopup.OnClickOk");
		Until(() => Active<NepPopup>() != null, "the NEP popup");
		// The refusal leaves the server's NEP untouched.
		Assert.Equal(10, server.world.PlayerOf("poor").nep);
	}

	/// <summary>Signs in on the build for the store whose purchases come back with a receipt and opens its NEP packs; the NEP held before.</summary>
	int OpenStorePacks(string name)
	{
		SignIn(name, name);
		// Appending ".google" to the package name selects the store build described above.
		Constant.packageName += ".google";
		int nep = server.world.PlayerOf(name).nep;
		Do("call CommonHeader.OnClickNep");
		// Waiting for the first product ensures the pack list has loaded before any tap.
		Until(() => Host.Program.Find("Product0") != null, "the packs");
		return nep;
	}

	[Fact]
	public void AStorePurchaseAddsNothingUnpaidAndThePacksNepPaid()
	{
		int nep = OpenStorePacks("spender");
		Do("tap Product0");
		// The tap is not answered as paid, so nothing is credited, no LastPayment is saved and the
		// NEP popup stays open.
		PlayerLoop.RunSeconds(3);
		Assert.Equal(nep, server.world.PlayerOf("spender").nep);
		Assert.False(PlayerPrefs.HasKey("LastPayment"));
		Assert.NotNull(Active<NepPopup>());

		// From here the phone stub answers purchases as paid.
		com.unity3d.player.PhoneActivity.AnswerPaid(true);
		Do("tap Product0");
		Until(() => Label("CommonPopup/messageLabel") == "CHARGE_NEP_SUCCESS", "the purchase");
		// Product0 is expected to credit 60 NEP.
		Assert.Equal(nep + 60, server.world.PlayerOf("spender").nep);
	}

	[Fact]
	public void AReceiptNoStoreGaveForAPaidPurchaseIsRefused()
	{
		int nep = OpenStorePacks("forger");
		// The completion callback is invoked directly with a product id and a receipt text the
		// store never issued.
		Do("tap Product0", "call IAPobject.GOOGLE_OnComplete {\"productId\":\"nep_60\"}|||forged");
		Until(() => Label("CommonPopup/messageLabel") == "IAP_PURCHASE_CANCEL", "the refusal");
		Assert.Equal(nep, server.world.PlayerOf("forger").nep);
	}
}
