using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The downloader's zip packs and the card cache.</summary>
public class DownloadTests : GameTest
{
	public DownloadTests(ServerFixture fixture) : base(fixture, "loader") { }

	[Fact]
	public void AnUnzipDownloadWritesThePacksFilesAndTellsItsEnd()
	{
		string dir = Path.Combine(Application.persistentDataPath, "pack");
		// The pack host the sample names, which the host's setting points at the stand-in on 127.0.0.1.
		string url = "http://resources.example/packs/2000.monster.large.1.android.pack.zip";
		string done = null;
		FileDownloader.OnDownloadCompleteDelegate onDone = u => done = u;
		FileDownloader.OnDownloadComplete += onDone;
		try
		{
			FileDownloader.DownloadFile(url, dir, FileDownloader.DownloadType.UNZIP);
			// The download runs on a thread of its own, in real time.
			Until(() => { System.Threading.Thread.Sleep(5); return done != null; }, "the download");
		}
		finally
		{
			FileDownloader.OnDownloadComplete -= onDone;
		}

		Assert.Equal(url, done);
		Assert.Equal(new[] { "L_1A.png", "L_1B.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
	}

	[Fact]
	public void TheCardCacheRefusesASmallFileAndAMissingOneEndsTheQueueWithANotice()
	{
		SignIn("loader", "loader");
		string card = Path.Combine(server.filesDir, "L_151A.png");
		File.WriteAllBytes(card, new byte[1024]);
		bool cached = false;
		MonsterCardCacheManager.DownloadMonsterCard(151, MonsterCardCache.CardType.NORMAL, n => cached = true);
		// The cache's folder for fetched files, fixed when the game first used the cache.
		string temp = (string)typeof(MonsterCardCacheManager).GetField("TempDirectory", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		string fetched = Path.Combine(temp, "L_151A.png");
		Until(() => { System.Threading.Thread.Sleep(5); return File.Exists(fetched); }, "the fetch");
		PlayerLoop.RunSeconds(1);
		Assert.False(cached);
		Assert.False(MonsterCardCacheManager.IsCached(151, MonsterCardCache.CardType.NORMAL));
		// The refused card leaves the queue: it is not fetched again.
		File.Delete(fetched);
		for (int i = 0; i < 200; i++) { System.Threading.Thread.Sleep(5); PlayerLoop.Step(); }
		Assert.False(File.Exists(fetched));

		File.Delete(card);
		MonsterCardCacheManager.DownloadMonsterCard(151, MonsterCardCache.CardType.NORMAL, n => cached = true);
		Until(() => { System.Threading.Thread.Sleep(5); return Label("CommonPopup/messageLabel") == "CARD_DOWNLOAD_PROBLEM"; }, "the notice");
		Assert.False(MonsterCardCacheManager.IsCached(151, MonsterCardCache.CardType.NORMAL));
	}
}
