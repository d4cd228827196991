/*
 * The tests check ApiRequest and the SceneManager panel history against a small local server
 * rather than the full game server. The constructor resets the session, registers the scenes,
 * points ApiHost at an unused port, installs a signed-in player and an empty inventory, and loads
 * the main scene. Answer starts an https front and an HttpListener on a background thread that
 * replies with a fixed envelope and a Player header. Run wraps a request coroutine in Then and
 * pumps the loop until it finishes or the limit is reached. Dispose closes the listener and the
 * front and resets the session again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>The app shell: ApiRequest against a server, and the panel history.</summary>
public class ShellTests : EngineTest
{
	/// <summary>
	/// Answer sets listener and front; tests that don't call it leave them null, which is why
	/// Dispose checks them.
	/// </summary>
	HttpListener listener;
	GameServer.Front front;
	string host;

	public ShellTests()
	{
		GameTest.ResetSession();
		Host.Scenes.Register();
		// Nothing answers here until a test's own server does.
		Constant.ApiHost = "127.0.0.1:" + FreePort();
		// A signed-in player, else the home screen sends the game back to the login.
		Constant.CurrentPlayer = new Player { nickname = "T", level = 10, tutorialStatus = TutorialStatus.COMPLETE };
		// The static Inventory property is set through reflection, with empty monster and gem
		// lists.
		typeof(InventoryData).GetProperty("Inventory").SetValue(null, new Inventory { monsters = new System.Collections.Generic.List<Monster>(), playerGems = new System.Collections.Generic.List<Gem>() });
		PlayerLoop.LoadScene("main");
	}

	public override void Dispose()
	{
		if (listener != null) listener.Close();
		if (front != null) front.Stop();
		GameTest.ResetSession();
		base.Dispose();
	}

	/// <summary>
	/// Binding port 0 lets the OS choose a free port, which is released again on Stop, so another
	/// socket could still take it before it is used.
	/// </summary>
	static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>A server answering the path with this envelope (any other with an empty 200), and a Player header.</summary>
	void Answer(string path, string envelope)
	{
		int port = FreePort();
		host = "127.0.0.1:" + port;
		// The API comes over https: the stand-in's front takes it with a certificate that the phone trusts.
		front = new GameServer.Front(port);
		front.Start();
		PlayerLoop.trustedCertificate = front.certificate;
		listener = new HttpListener();
		listener.Prefixes.Add(front.listenerPrefix);
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					// The nickname goes in the header Base64-encoded, and the session is expected
					// to decode it as "Bo".
					string nick = Convert.ToBase64String(Encoding.UTF8.GetBytes("Bo"));
					c.Response.Headers["Player"] = "{\"nickname\":\"" + nick + "\",\"tutorialStatus\":\"COMPLETE\",\"nep\":42}";
					// The given path gets the envelope, and every other path gets an empty 200
					// envelope.
					byte[] body = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath == path ? envelope : "{\"code\":200,\"msg\":\"OK\"}");
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		// The requests go to this host, so only a test that calls Answer reaches a server.
		Constant.selectedServerHost = host;
	}

	/// <summary>
	/// done runs only after the inner routine completes, so a request that never ends leaves the
	/// flag false.
	/// </summary>
	static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action done)
	{
		yield return SceneManager.Instance.StartCoroutine(routine);
		done();
	}

	static bool Run(System.Collections.IEnumerator send)
	{
		bool finished = false;
		SceneManager.Instance.StartCoroutine(Then(send, () => finished = true));
		// Returns whether the request finished within the 300 limit of RunUntil.
		return PlayerLoop.RunUntil(() => finished, 300);
	}

	static string PopupMessage()
	{
		CommonPopup popup = SceneManager.Instance.Popup("CommonPopup");
		// A hidden popup reads as null, which stands for no message shown.
		return popup.gameObject.activeSelf ? popup.Message : null;
	}

	[Fact]
	public void AnAnswerGivesItsResultAndThePlayerHeaderBecomesTheSession()
	{
		Answer("/api/term", "{\"code\":200,\"msg\":\"OK\",\"result\":{\"useTermContent\":\"terms\"}}");
		TermAndCondition term = null;
		Assert.True(Run(ApiRequestFactory.GetTerm().Send<TermAndCondition>(r => term = r)));

		Assert.Equal("terms", term.useTermContent);
		Assert.Equal("Bo", SessionUtil.FindPlayer().nickname);
		Assert.Equal(42, SessionUtil.FindPlayer().nep);
		// The session id and the game's data travel over TLS.
		Assert.StartsWith("https://" + host + "/api/term", ApiRequestFactory.GetTerm().RequestUrl);
	}

	[Fact]
	public void AnErrorGoesToTheHandlerFirstAndToTheShellWhenItDeclines()
	{
		Answer("/api/player/check/nickname", "{\"code\":2502,\"msg\":\"DUPLICATE_NAME\"}");
		int seen = 0;
		bool called = false;
		// A handler that returns true consumes the error: the success callback is not called and
		// no popup appears.
		Assert.True(Run(ApiRequestFactory.CheckNickname("x").Send<object>(r => called = true, (code, msg) => { seen = code; return true; })));
		Assert.Equal(2502, seen);
		Assert.False(called);
		Assert.Null(PopupMessage());

		// A handler that returns false hands the error to the shell, which shows the server's msg
		// in the popup.
		Assert.True(Run(ApiRequestFactory.CheckNickname("x").Send<object>(null, (code, msg) => false)));
		Assert.Equal("DUPLICATE_NAME", PopupMessage());
	}

	[Fact]
	public void ARefusedConnectionIsANetworkErrorWithItsPopup()
	{
		// A fresh free port has nothing listening, so the connection is refused.
		Constant.selectedServerHost = "127.0.0.1:" + FreePort();
		int seen = 0;
		bool finished = false;
		SceneManager.Instance.StartCoroutine(Then(ApiRequestFactory.GetTerm().Send<object>(null, (code, msg) => { seen = code; return true; }), () => finished = true));
		PlayerLoop.RunUntil(() => PopupMessage() != null, 300);

		Assert.Equal("INTERNET_PROBLEM", PopupMessage());
		// The handler never sees a network error (seen stays 0), and the send never completes.
		Assert.Equal(0, seen);
		Assert.False(finished);
	}

	[Fact]
	public void GoingBackWalksThePanelHistory()
	{
		// The frames let the main scene settle first, so its first panel is the one that is there
		// before achievement.
		PlayerLoop.RunFrames(2);
		SceneManager manager = SceneManager.Instance;
		manager.GoToScene("achievement");
		manager.GoToScene("monsterBook");
		Assert.IsType<MonsterBookPanel>(manager.GetCurrentPanel());

		// Going back hides monsterBook and returns to achievement, and going back again returns to
		// the RewardPanel shown before it.
		manager.GoBack();
		Assert.IsType<AchievementPanel>(manager.GetCurrentPanel());
		Assert.False(manager.GetPanel("monsterBook").gameObject.activeSelf);
		manager.GoBack();
		Assert.IsType<RewardPanel>(manager.GetCurrentPanel());
	}
}
