/*
 * Exercises the settings screen end to end through the game's own panels: logout, the inquiry
 * form, the push toggles and the password change. Each test signs in its own account and drives
 * the panels with scripted Do commands ("call", "type", "tap"). It waits on conditions with Until,
 * then checks both the client's state and the server fixture's world. OpenSettings is the shared
 * entry point, and On reads one toggle's checked state from the open ConfigPanel.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>The settings screen's logout, toggles and password, and the inquiry form.</summary>
public class SettingsTests : GameTest
{
	public SettingsTests(ServerFixture fixture) : base(fixture, "leaver") { }

	[Fact]
	public void LogoutClearsTheSavedSessionAndReturnsToTheLoginScene()
	{
		SignIn("leaver", "leaver");
		// The saved "sid" key must exist after sign-in, so its absence at the end proves that
		// logout removed it.
		Assert.True(PlayerPrefs.HasKey("sid"));
		Do("call MainPanel.MoveConfig");
		Until(() => Active<ConfigPanel>() != null, "the settings");
		// Logout asks for confirmation, so the common popup's OK has to follow before the scene
		// changes.
		Do("call ConfigPanel.OnClickLogout x", "call CommonPopup.OnClickOk");
		Until(() => Application.loadedLevelName == "login", "the login scene");

		// Both the persisted session key and the in-memory player are expected to be gone.
		Assert.False(PlayerPrefs.HasKey("sid"));
		Assert.Null(Zenrilin.Util.SessionUtil.FindPlayer());
	}

	[Fact]
	public void AnInquiryWithoutATitleIsRefusedAndAFullOneIsSent()
	{
		SignIn("asker", "asker");
		OpenSettings();
		Do("call ConfigPanel.OnClickInquiry");
		Until(() => Active<InquiryPanel>() != null, "the inquiry form");
		// Every field but the title is filled and the terms box is ticked once, so the missing
		// title is the only reason for refusal.
		Do("type InquiryPanel/inqType INQ_T_BUG", "type InquiryPanel/inqBody The raid boss froze.", "type InquiryPanel/inqEmail asker@example.org", "tap InquiryPanel/inqCheckbox", "call InquiryPanel.onClickRegister");
		// Checked without waiting, since the refusal is expected from the client before any
		// request; the empty question list confirms nothing was sent.
		Assert.Equal("INQ_NEED_INPUT", Label("CommonPopup/messageLabel"));
		Assert.Empty(server.world.questions);

		// Only the title is typed now; the other fields keep what was entered before the refusal.
		Do("call CommonPopup.OnClickOk", "type InquiryPanel/inqTitle Frozen boss", "call InquiryPanel.onClickRegister");
		Until(() => Label("CommonPopup/messageLabel") == "INQ_THANKYOU", "the thanks");
		CustomerRequestData sent = server.world.questions[0];
		Assert.Equal("Frozen boss", sent.title);
		Assert.Equal("The raid boss froze.", sent.content);
		Assert.Equal("asker@example.org", sent.replyMail);
		// Choosing INQ_T_BUG in the form is expected to arrive on the server as the type "BUG".
		Assert.Equal("BUG", sent.type);

		Do("call CommonPopup.OnClickOk", "call ConfigPanel.OnClickInquiry");
		Until(() => Active<InquiryPanel>() != null, "the inquiry form again");
		// The checkbox is tapped twice, leaving the terms unticked, so this submission must be
		// refused for the terms even with every field filled.
		Do("type InquiryPanel/inqTitle Again", "type InquiryPanel/inqBody Still frozen.", "type InquiryPanel/inqEmail asker@example.org", "tap InquiryPanel/inqCheckbox", "tap InquiryPanel/inqCheckbox", "call InquiryPanel.onClickRegister");
		Assert.Equal("INQ_NEED_TERM", Label("CommonPopup/messageLabel"));
		// Still only the first inquiry, so the refused one never reached the server.
		Assert.Single(server.world.questions);
	}

	/// <summary>The settings screen, once its configuration has come (it lets clicks through then).</summary>
	static void OpenSettings()
	{
		Do("call MainPanel.MoveConfig");
		// Waiting for the click blocker to go inactive keeps later clicks from landing before the
		// configuration arrives.
		Until(() => Active<ConfigPanel>() != null && !SceneManager.Instance.ClickBlocker.activeSelf, "the settings");
	}

	/// <summary>
	/// First throws if no toggle carries the key, so a misspelt key fails the test instead of
	/// reading false.
	/// </summary>
	static bool On(string key) { return Active<ConfigPanel>().toggleButtons.First(t => t.key == key).isChecked; }

	[Fact]
	public void TheAllToggleTurnsEveryPushToggleItsWayAndSendsThem()
	{
		SignIn("toggler", "toggler");
		OpenSettings();
		string[] push = { "YARD1", "YARD2", "YARD3", "YARD4", "RAID", "EVENT" };
		// Turning a single yard toggle off leaves YARD_ALL on.
		Do("call ConfigPanel.onClickTune1");
		Assert.False(On("YARD1"));
		Assert.True(On("YARD_ALL"));

		Do("call ConfigPanel.onClickTuneAll");
		Assert.False(On("YARD_ALL"));
		// Each push toggle must be off in the panel and in Constant.Configuration; bgm is not
		// among them and stays on.
		Assert.All(push, key => Assert.False(On(key) || Constant.Configuration(key)));
		Assert.True(On("bgm"));
		// A few frames let the update request reach the server before its last body is read.
		PlayerLoop.RunFrames(3);
		Assert.False(JsonParser.Parse<PushSettingUpdateData>(server.world.lastBodies["/api/setting/update"]).essenceYardPush);

		// The second click turns every push key back on, including YARD1, which was off before the
		// first.
		Do("call ConfigPanel.onClickTuneAll");
		Assert.All(push, key => Assert.True(On(key) && Constant.Configuration(key)));
		PlayerLoop.RunFrames(3);
		Assert.True(JsonParser.Parse<PushSettingUpdateData>(server.world.lastBodies["/api/setting/update"]).tuneYardPush);
	}

	[Fact]
	public void AWrongCurrentPasswordIsRefusedAndTheRightOneChangesIt()
	{
		SignIn("keeper", "keeper");
		OpenSettings();
		// 9999 is a wrong current password; 1234 on the next try is the right one.
		Do("call ConfigPanel.OnClickChangePassword", "type ChangePasswordPanel/passwordInput 9999", "type ChangePasswordPanel/newPasswordInput secret", "call ChangePasswordPanel.OnClickOK");
		Until(() => Label("CommonPopup/messageLabel") == "WRONG_PASSWORD", "the refusal");

		Do("call CommonPopup.OnClickOk", "type ChangePasswordPanel/passwordInput 1234", "type ChangePasswordPanel/newPasswordInput secret", "call ChangePasswordPanel.OnClickOK");
		Until(() => Label("CommonPopup/messageLabel") == "CHANGE_PASSWORD_COMPLETE", "the change");
		// After the change, 1234 is the old password and must now be refused.
		Do("call CommonPopup.OnClickOk", "call ConfigPanel.OnClickChangePassword", "type ChangePasswordPanel/passwordInput 1234", "type ChangePasswordPanel/newPasswordInput again", "call ChangePasswordPanel.OnClickOK");
		Until(() => Label("CommonPopup/messageLabel") == "WRONG_PASSWORD", "the old password refused");
	}
}
