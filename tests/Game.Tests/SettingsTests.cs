using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>The settings screen's logout, and the inquiry form.</summary>
public class SettingsTests : GameTest
{
	public SettingsTests(ServerFixture fixture) : base(fixture, "leaver") { }

	[Fact]
	public void LogoutClearsTheSavedSessionAndReturnsToTheLoginScene()
	{
		SignIn("leaver", "leaver");
		Assert.True(PlayerPrefs.HasKey("sid"));
		Do("call MainPanel.MoveConfig");
		Until(() => Active<ConfigPanel>() != null, "the settings");
		Do("call ConfigPanel.OnClickLogout x", "call CommonPopup.OnClickOk");
		Until(() => Application.loadedLevelName == "login", "the login scene");

		Assert.False(PlayerPrefs.HasKey("sid"));
		Assert.Null(Zenrilin.Util.SessionUtil.FindPlayer());
	}

	[Fact]
	public void AnInquiryWithoutATitleIsRefusedAndAFullOneIsSent()
	{
		SignIn("asker", "asker");
		var config = new ConfigurationResult { appVersion = "1.0.1", questionTypes = new[] { "BUG" }, iapProductTypes = new[] { "NEP_60" } };
		SceneManager.Instance.ShowPanel("InquiryPanel", config);
		Until(() => Active<InquiryPanel>() != null, "the inquiry form");
		Do("type InquiryPanel/inqBody The raid boss froze.", "type InquiryPanel/inqEmail asker@example.org", "tap InquiryPanel/inqCheckbox", "call InquiryPanel.onClickRegister");
		Assert.Equal("INQ_NEED_INPUT", Label("CommonPopup/messageLabel"));
		Assert.Empty(server.world.questions);

		Do("call CommonPopup.OnClickOk", "type InquiryPanel/inqTitle Frozen boss", "call InquiryPanel.onClickRegister");
		Until(() => Label("CommonPopup/messageLabel") == "INQ_THANKYOU", "the thanks");
		CustomerRequestData sent = server.world.questions[0];
		Assert.Equal("Frozen boss", sent.title);
		Assert.Equal("The raid boss froze.", sent.content);
		Assert.Equal("asker@example.org", sent.replyMail);
	}
}
