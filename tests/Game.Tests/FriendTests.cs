/*
 * Two accounts are driven against one server. The taker signs in through the game's panels and
 * sends a friend request from the friend screen. The giver's session id is kept from before the
 * reset, and SendAs uses it to accept the request and send a gift through the game's own requests.
 * SendAs swaps the static session id, runs the request as a coroutine on the scene manager and
 * steps frames until Then's callback flags it done. The checks compare the reloaded friend screen
 * and the header with the points the server now holds.
 */
using System.Collections;
using UnityEngine;
using Xunit;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>Friends: a request through the friend screen, accepted by the other account, whose gift reaches the header.</summary>
public class FriendTests : GameTest
{
	public FriendTests(ServerFixture fixture) : base(fixture, "giver") { }

	/// <summary>A request of the game's own, sent with another account's session.</summary>
	static void SendAs(string sid, ApiRequest request)
	{
		// The session id is static and shared with the running game, so the taker's id is kept and
		// put back afterwards; without the restore, later panel calls would go out with the
		// giver's session.
		string own = SessionUtil.SessionID;
		SessionUtil.SessionID = sid;
		bool done = false;
		// Then runs the request's coroutine to its end before setting done, which Until waits for,
		// naming a timeout after the request's path.
		SceneManager.Instance.StartCoroutine(Then(request.Send<object>(null), () => done = true));
		Until(() => done, request.Path);
		SessionUtil.SessionID = own;
	}

	static IEnumerator Then(IEnumerator first, System.Action then)
	{
		yield return first;
		then();
	}

	[Fact]
	public void ARequestAcceptedMakesFriendsAndTheirGiftReachesTheHeader()
	{
		SignIn("giver", "Giver");
		string giverSid = SessionUtil.SessionID;
		int giver = server.world.PlayerOf("giver").playerNum;
		// giverSid is read before ResetSession clears the static session, and the prefs are wiped
		// too, so the second SignIn is made as a new account.
		ResetSession();
		PlayerPrefs.DeleteAll();
		SignIn("taker", "Taker");
		int taker = server.world.PlayerOf("taker").playerNum;

		Do("call MainPanel.OnClickFriend", "type friend/searchInput Nobody", "call FriendPanel.OnClickSearch");
		Until(() => Label("CommonPopup/messageLabel") == "FRIEND_NO_USER", "the search's refusal");
		Do("call CommonPopup.OnClickOk", "type friend/searchInput Giver", "call FriendPanel.OnClickSearch");
		Until(() => Host.Program.Find("searchGrid/search" + giver) != null, "the player found");
		Do("call FriendPanel.OnClickRequest " + giver);
		Until(() => Label("friend/pendingGrid/pending" + giver) == "Giver", "the request sent");

		int points = server.world.PlayerOf("taker").gatcharPoint;
		SendAs(giverSid, ApiRequestFactory.AcceptFriend(taker));
		SendAs(giverSid, ApiRequestFactory.SendFriendGacha(taker));
		Do("call FriendPanel.Load");
		Until(() => Label("friend/friendGrid/friend" + giver) == "Giver", "the friend");

		Assert.Equal("1/10", Label("friend/friendCountLabel"));
		Assert.Equal("0", Label("friend/pendingCountLabel"));
		// The gift adds 10 gacha points: with 90 before, the server must hold 100 and the header
		// label must begin "100/".
		Assert.Equal(points + 10, server.world.PlayerOf("taker").gatcharPoint);
		Assert.StartsWith((points + 10) + "/", Label("HeaderPanel/GachaPanel/label"));
	}
}
