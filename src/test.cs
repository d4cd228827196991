/*
 * Logs every download event, then downloads a zip into "zentazo/" with the default DOWNLOAD type,
 * saving it unextracted. On completion it logs the MD5 of a file under persistentDataPath.
 */
using UnityEngine;
using System.Diagnostics;

public class test : MonoBehaviour 
{
	void Start () 
	{
		FileDownloader.OnDownloadStart += (url) => 
		{
			UnityEngine.Debug.Log("Start : " + url);
		};

		FileDownloader.OnDownloadComplete += (url) =>
		{
			UnityEngine.Debug.Log("Complete : " + url);
			UnityEngine.Debug.Log(FileDownloader.GetFileHash(
				System.IO.Path.Combine(Application.persistentDataPath, "zentazo/" + System.IO.Path.GetFileName(url).Replace(".zip", ""))));
		};

		FileDownloader.OnDownloadProgressChanged += (filename, progress) =>
		{
			UnityEngine.Debug.Log(progress);
		};

		// Rethrows the stored exception on the main thread, inside the event call within
		// PerformDownload.
		FileDownloader.OnDownloadError += (state) => 
		{
			throw state.internalException;
		};

		FileDownloader.DownloadFile("http://resources.example/packs/2000.monster.large.1.android.pack.zip", "zentazo/");
	}
}
