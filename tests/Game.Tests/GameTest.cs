using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using Zenrilin.Model;
using UnityEngine;
using Xunit;
using Zenrilin.Support;

/// <summary>The server stand-in, started once for a test class on a free port of 127.0.0.1.</summary>
public sealed class ServerFixture : IDisposable
{
	public readonly GameServer.Server server;

	public ServerFixture()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer.Server(port) { clock = () => Time.realtimeSinceStartup };
		server.Start();
	}

	public void Dispose() { server.Stop(); }
}

/// <summary>
/// A game started as the host starts it (its scene builders, the server stand-in, a phone signed
/// in as the test's account), with the game's static session cleared between tests.
/// </summary>
public abstract class GameTest : EngineTest, IClassFixture<ServerFixture>
{
	protected readonly GameServer.Server server;

	protected GameTest(ServerFixture fixture, string account)
	{
		server = fixture.server;
		ResetSession();
		Host.Scenes.Setup(server.Host, account, dataDir);
	}

	/// <summary>Clears the game's static session: the player, the server choice, the inventory, the panel history, the card downloads.</summary>
	public static void ResetSession()
	{
		Constant.CurrentPlayer = null;
		Constant.naverPlayer = null;
		Constant.qqAuthData = null;
		Constant.serverList = null;
		Constant.selectedServerHost = null;
		Constant.clientVIPInformation = null;
		Constant.dailyEvent = null;
		Constant.packageName = null;
		Zenrilin.Util.SessionUtil.SessionID = null;
		com.unity3d.player.PhoneActivity.AnswerPaid(false);
		typeof(InventoryData).GetProperty("Inventory").SetValue(null, null);
		var history = typeof(SceneManager).GetField("history", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		history.GetType().GetMethod("Clear").Invoke(history, null);
		typeof(SceneManager).GetField("pending", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// A card download that an earlier test's reset cut off leaves the cache waiting for it.
		FieldInfo cardState = typeof(MonsterCardCacheManager).GetField("downloadState", BindingFlags.Static | BindingFlags.NonPublic);
		cardState.SetValue(null, Enum.Parse(cardState.FieldType, "WAITING"));
		((System.Collections.IList)typeof(MonsterCardCacheManager).GetField("downloadQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
	}

	/// <summary>A new account through the terms, the phone's sign-in and the server list, to its new character.</summary>
	protected static void CreateCharacter(string account, string nickname)
	{
		com.unity3d.player.PhoneActivity.account = account;
		PlayerLoop.LoadScene("login");
		Until(() => Active<TermsConditionsPanel>() != null, "the terms");
		Do("tap checkbox1", "tap checkbox2", "call TermsConditionsPanel.OnClickAgree");
		Until(() => Active<SelectLoginMethodPanel>() != null, "the sign-in choice");
		Do("call SelectLoginMethodPanel.OnClickNeptune");
		Until(() => Active<ServerStatusPanel>() != null, "the server list");
		Do("call ServerStatusBar.OnClickBar", "call ServerStatusPanel.OnClickOK");
		Until(() => Active<InputNicknamePanel>() != null, "the nickname panel");
		Do("type Panel7_InputCharacter/nickname " + nickname, "call InputNicknamePanel.onChangeNickName");
		PlayerLoop.RunFrames(5);
		Do("call InputNicknamePanel.OnClickOK");
	}

	/// <summary>A new account signed in through the game's panels, at the home screen.</summary>
	protected static void SignIn(string account, string nickname)
	{
		CreateCharacter(account, nickname);
		Until(() => Active<RewardContinue>() != null, "the daily reward");
		PlayerLoop.RunSeconds(3);
		Do("call RewardContinue.OnClickReward");
		Until(() => Active<MainPanel>() != null, "the home screen");
		PlayerLoop.RunFrames(2);
	}

	/// <summary>A new account at the deck screen of its first stage, picked on the theme and stage lists.</summary>
	protected static void ToDeck(string account)
	{
		SignIn(account, account);
		OpenFirstStage();
	}

	/// <summary>From the home screen, the deck screen of the first stage, picked on the theme and stage lists.</summary>
	protected static void OpenFirstStage()
	{
		Do("call MainPanel.MoveTheme");
		Until(() => Host.Program.Find("theme1") != null, "the theme list");
		Do("tap theme1");
		Until(() => Host.Program.Find("stage1") != null, "the stage list");
		Do("tap stage1");
		Until(() => Active<CombatDeckSelectPanel>() != null, "the deck screen");
	}

	/// <summary>A new account's first stage, started from the deck screen, at its first fight.</summary>
	protected IngameManager StartStage(string account)
	{
		ToDeck(account);
		return Go();
	}

	/// <summary>The stage of the deck screen started, at its first fight.</summary>
	protected static IngameManager Go()
	{
		PlayerLoop.RunFrames(2);
		Do("call CombatDeckSelectPanel.OnClickGo");
		Until(() => Active<IngameManager>() != null && Active<IngameManager>().stageStatus == StageStatus.PHASE, "the first fight");
		return Active<IngameManager>();
	}

	/// <summary>The help shown at the first hit the player takes, read through to its end.</summary>
	protected static void CloseHelp(IngameManager fight)
	{
		if (!fight.firstCombatHelperPanel.activeSelf)
			return;
		PlayerLoop.RunSeconds(2.1f);
		Do("call FirstCombatHelperPanel.Step1Click", "call FirstCombatHelperPanel.Step2Click", "call FirstCombatHelperPanel.Step3Click");
	}

	/// <summary>Taps the pads that can be broken, one a frame, as a player's finger would.</summary>
	protected static void TapPads(IngameManager fight)
	{
		CloseHelp(fight);
		Pad pad = fight.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY && p.phaseType == Phase.OFFENCE);
		if (pad != null)
			Input.Tap(pad.screenPos.x, pad.screenPos.y);
		PlayerLoop.Step();
	}

	/// <summary>The fight played to its end, each attack pad tapped as it comes.</summary>
	protected static void PlayToTheEnd(IngameManager fight)
	{
		for (int i = 0; i < 5000 && fight.stageStatus != StageStatus.FINISH; i++)
			TapPads(fight);
	}

	protected static void Do(params string[] commands)
	{
		foreach (string c in commands) Host.Program.Run(c);
	}

	/// <summary>Runs frames until the condition holds (at most a minute of game time).</summary>
	protected static void Until(Func<bool> condition, string what)
	{
		if (!PlayerLoop.RunUntil(condition, 1800))
			Assert.Fail("timed out waiting for " + what + "\n" + Host.Program.Show());
	}

	/// <summary>The active component of that type, or null.</summary>
	protected static T Active<T>() where T : Component
	{
		foreach (T c in UnityEngine.Object.FindObjectsOfType<T>())
			if (c.gameObject.activeInHierarchy) return c;
		return null;
	}

	protected static string Label(string path)
	{
		GameObject go = Host.Program.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}
}
