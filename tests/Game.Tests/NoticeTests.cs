/*
 * The constructor gives this class's server one web notice before any test signs in, so the notice
 * is waiting when the new account has taken its daily reward. The test follows the reward into the
 * notice, presses its link and close, and reads the engine log for the opened address and the
 * start of the following step. It then opens the list again from home.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenrilin.Model;

/// <summary>The notices: shown before the home screen, closed into it, listed from its menu.</summary>
public class NoticeTests : GameTest
{
	public NoticeTests(ServerFixture fixture) : base(fixture, "reader")
	{
		server.world.data.notices = new List<Notice> { new Notice { num = 7, title = "Welcome", content = "Hello.", url = "http://news.example/7", urlType = new StructWrapper<NoticeUrlType>(NoticeUrlType.WEB) } };
	}

	[Fact]
	public void ANoticeComesBeforeTheHomeAndClosingGoesOnToIt()
	{
		CreateCharacter("reader", "Reader");
		Until(() => Active<RewardContinue>() != null, "the daily reward");
		PlayerLoop.RunSeconds(3);
		Do("call RewardContinue.OnClickReward");
		Until(() => Active<NoticePanel>() != null, "the notice");
		Assert.Equal("Welcome", Label("NoticePanel/titleLabel"));
		PlayerLoop.TakeLog();
		Do("call NoticePanel.OnClickLink", "call NoticePanel.OnClickClose");
		Until(() => Active<MainPanel>() != null, "the home screen");
		PlayerLoop.RunFrames(2);
		List<string> log = PlayerLoop.TakeLog();
		Assert.Contains("Application.OpenURL http://news.example/7", log);
		Assert.Contains("*** start android init", log);

		Do("call MainPanel.MoveNotice");
		Until(() => Active<NoticePanel>() != null, "the notice list");
		Until(() => Label("NoticePanel/countLabel") == "1", "the list's count");
		Assert.Equal("Welcome", Label("NoticePanel/grid/notice7"));
	}
}
