/*
 * Drives the login scene as a new player would, from the terms through the phone's sign-in and the
 * server list to the nickname panel. ToNicknamePanel shares these steps, and SignIn covers the
 * full path to the home screen.
 */
using UnityEngine;
using Xunit;

/// <summary>The first job: sign in with the phone's account, then the home screen.</summary>
public class SignInTests : GameTest
{
	public SignInTests(ServerFixture fixture) : base(fixture, "alice") { }

	/// <summary>From the start to the nickname panel: terms, the phone's sign-in, the server.</summary>
	static void ToNicknamePanel(string account)
	{
		// The phone stub's account is set before the scene loads, so the sign-in returns this
		// account.
		com.unity3d.player.PhoneActivity.account = account;
		PlayerLoop.LoadScene("login");
		Until(() => Active<TermsConditionsPanel>() != null, "the terms");
		// Both terms boxes are ticked before agreeing.
		Do("tap checkbox1", "tap checkbox2", "call TermsConditionsPanel.OnClickAgree");
		Until(() => Active<SelectLoginMethodPanel>() != null, "the sign-in choice");
		Do("call SelectLoginMethodPanel.OnClickNeptune");
		Until(() => Active<ServerStatusPanel>() != null, "the server list");
		// A server bar is selected before OK confirms it.
		Do("call ServerStatusBar.OnClickBar", "call ServerStatusPanel.OnClickOK");
		Until(() => Active<InputNicknamePanel>() != null, "the nickname panel");
	}

	[Fact]
	public void NewAccountReachesTheHomeScreenWithItsNickname()
	{
		SignIn("alice", "Alice");

		Assert.Equal("Alice", Label("UIPanel/id"));
		Assert.Equal("main", Application.loadedLevelName);
	}

	[Fact]
	public void AnEmptyNicknameIsRefused()
	{
		ToNicknamePanel("nobody");
		// Submitting without typing anything must be refused.
		Do("call InputNicknamePanel.onChangeNickName");
		PlayerLoop.RunFrames(5);

		Assert.Equal("INPUT_NICKNAME", Label("CommonPopup/messageLabel"));
		// The input button stays disabled after the refusal.
		Assert.False(Host.Program.Find("Panel7_InputCharacter/inputButton").GetComponent<UIImageButton>().isEnabled);
	}
}
