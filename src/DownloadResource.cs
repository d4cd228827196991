/*
 * Downloads a bundle's zipped file from bundle.Url plus ".zip" to bundle.Path plus ".zip",
 * extracts it into bundle.Path on a worker thread, and reports progress, completion and errors
 * through three events. Download is a coroutine: the WebClient callbacks only record state in
 * locals, and the coroutine loop passes it on to listeners at most once per frame. The unzip
 * thread and the coroutine share unzipFilename and errorOccurred. The coroutine sets the first
 * before starting the thread and reads the second only after the thread has joined. Both the error
 * path and the final completion destroy this GameObject.
 */
using System;
using System.IO;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;

using SystemInfo = UnityEngine.SystemInfo;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using UnityEngine;

/// <summary>
/// Downloader of reomote resource bundles.
/// </summary>
public class DownloadResource : MonoBehaviour {
	
    #region callbacks
    /// <summary>
    /// Callback handler for download progress event.
    /// </summary>
    /// <param name="progress">float value between 0.0 and 1.0</param>
    public delegate void onDownloadProgressChangedEventDelegate(float progress);
    public event onDownloadProgressChangedEventDelegate onDownloadProgressChangedEvent;

    /// <summary>
    /// unzipping is true for the first notification, sent once the zip is on disk and extraction is
    /// about to start. It is false for the final one after extraction, which also destroys the
    /// object.
    /// </summary>
    public delegate void onDownloadCompletedEventDelegate(bool unzipping);
    public event onDownloadCompletedEventDelegate onDownloadCompletedEvent;

    public delegate void onDownloadErrorEventDelegate(string error);
    public event onDownloadErrorEventDelegate onDownloadErrorEvent;
    #endregion	
	/// <summary>
	/// on Awake Set GameObject Active to recive unity callbacks.
	/// </summary>
	private void Awake () {
		gameObject.SetActive(true);
	}

    // download process
	public IEnumerator Download ( ZeusAssetBundle bundle ) {
        if ( bundle != null ) {
            var bundleFilename = bundle.Path; // "/dlc/StageThemeBg/1.unity3d";
            Debug.LogWarning ( "[Resource] Start downloading... " + bundleFilename );

            // Deletes any earlier bundle file and zip before downloading, so the later File.Exists
            // check only sees a file written by this attempt.
            CleanBundlefile ( bundle, false );
            var downloadFilename = bundle.Url + ".zip";
			Debug.Log(downloadFilename);

            using ( var client = new WebDownload() )
            {
                var progress = 0f;
                var needUpdateProgress = false;
                var complete = false;

				client.Headers[System.Net.HttpRequestHeader.Accept] =
					"text/html, image/png, image/jpeg, image/gif, */*;q=0.1";
				client.Headers[System.Net.HttpRequestHeader.UserAgent] =
					"Mozilla/5.0 (Windows; U; Windows NT 6.1; de; rv:1.9.2.12) Gecko/20101026 Firefox/3.6.12";
				client.DownloadProgressChanged       += (sender, e) =>
				{
					// ProgressPercentage is an integer from 0 to 100, so 45 becomes 0.45. The flag
					// is raised only when the value changes.
					var newProgress = e.ProgressPercentage/100f;
					if ( progress != newProgress )
					{
						progress           = newProgress;
						needUpdateProgress = true;
					}
				};
                // Errors are only logged here. Success or failure is judged afterwards by whether
                // the zip file exists.
                client.DownloadFileCompleted         += (sender, e) =>
                {
                    if ( e.Error != null )
                    {
                        Debug.LogWarning ( e.Error.Message );
                        Debug.LogWarning ( e.Error.StackTrace );
                    }
                    Debug.Log("Complete");
                    complete = true;
                };
                client.DownloadFileAsync ( new Uri ( downloadFilename ), bundleFilename+".zip" );	// download zip file.
                
                // Keeps waiting until the client is idle and the completed callback has run.
                while ( client.IsBusy || !complete )
                {
                    yield return null;
                    if ( needUpdateProgress ) {
                        needUpdateProgress = false;
                        onProgressChanged(progress);
                    }
                }
            }

            if ( File.Exists ( bundleFilename+".zip" ) ) {
                Debug.LogWarning("[Resource] Download complete. unzipping...");
                
                onProgressChanged(1f);          // 100 percent.
                onCompleted(true);
                
                // Two end-of-frame waits give listeners of the unzipping notification time to draw
                // before the worker thread starts.
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
				
				unzipFilename = bundleFilename;
				System.Threading.Thread worker = new System.Threading.Thread(UnzipCompressedfile);
				worker.Start();
                // Join(0) returns at once, so the coroutine checks the worker every frame without
                // blocking the main thread.
                while ( !worker.Join(0) ) {
                    yield return null;
                }
                // On failure both the bundle file and the zip are deleted. On success only the zip
                // is removed, which leaves the extracted bundle in place.
                if ( errorOccurred ) {
                    errorOccurred = false;
                    CleanBundlefile(bundle);
                    onError("zipfile error");
                } else {
                    CleanBundlefile(bundle, true );

                    onCompleted();
                }
            } else {
                CleanBundlefile(bundle);  
                // When no zip file was saved, listeners receive an empty error string, unlike the
                // "zipfile error" sent for a failed extraction.
                onError(string.Empty);
            }
        }
	}

	private string unzipFilename;
	private bool errorOccurred = false;
	
	/// <summary>
	/// Runs on the worker thread. It returns without setting errorOccurred if no name is set or the
	/// zip is missing.
	/// </summary>
	private void UnzipCompressedfile() {

		if ( string.IsNullOrEmpty(unzipFilename) ) {
			return;
		}
		string compressedFilename = unzipFilename + ".zip";
		string outputPath = unzipFilename;
		
		if (!File.Exists(compressedFilename)) {
			return;
		}

		try {
			errorOccurred = false;
			using (FileStream streamToUnzip = new FileStream(compressedFilename, FileMode.Open)) {
				using (ZipInputStream zipInput = new ZipInputStream(streamToUnzip)) {
					ZipEntry entry;
					
					// Entries with no file-name part, such as directory entries, are skipped.
					// Every other entry is written to the same outputPath, and File.Create
					// truncates it each time, so the bytes of the last such entry remain.
					while ((entry = zipInput.GetNextEntry()) != null) {
						string fileName = Path.GetFileName(entry.Name);
						if (string.IsNullOrEmpty(fileName) == false) {
							using (FileStream streamWriter = File.Create(outputPath)) {
								int size = 2048;
								byte[] data = new byte[2048];
								// Copies the entry in 2048-byte chunks until Read returns 0 at the
								// end of the entry.
								while ( true ) {
									size = zipInput.Read(data, 0, data.Length);
									if (size > 0) {
										streamWriter.Write(data, 0, size);
									} else {
										break;
									}
								}
							}
						}
					}
				}
			}
		} catch {
			// Any exception during extraction is reported only through this flag.
			errorOccurred = true;
		}
	}
	
	private void onError(string error) {
        if ( onDownloadErrorEvent != null ) {
            onDownloadErrorEvent(error);
        }
		Destroy(this.gameObject);
	}

    private void onProgressChanged ( float progress ) {
        if ( onDownloadProgressChangedEvent != null ) {
            onDownloadProgressChangedEvent(progress);
        }
    }

    private void onCompleted ( bool unzipping = false ) {
        if ( onDownloadCompletedEvent != null ) {
            onDownloadCompletedEvent(unzipping);
        }

		if ( unzipping == false ) {
			Destroy(this.gameObject);
		}
	}

    /// <summary>
    /// Makes sure persistentDataPath/dlc exists. It then deletes files matching PathPattern unless
    /// zipfileOnly is set, and in either case deletes matches of the pattern plus ".zip".
    /// </summary>
    private void CleanBundlefile(ZeusAssetBundle bundle, bool zipfileOnly = false) {

		string directory = Path.Combine(Application.persistentDataPath, "dlc");
		if ( Directory.Exists(directory) == false ) {
			Directory.CreateDirectory (directory);	
		}

        var pattern = bundle.PathPattern;
        if ( !zipfileOnly ) {
            DeleteFiles(pattern);
        }
        pattern += ".zip";
        DeleteFiles(pattern);
    }

    private void DeleteFiles ( string pattern ) {
        // The directory part of the pattern is searched, and its file-name part is used as the
        // Directory.GetFiles search pattern.
        var files = Directory.GetFiles(Path.GetDirectoryName(pattern), Path.GetFileName(pattern));
        foreach ( var file in files ) {
            if ( File.Exists ( file ) ) {
                File.Delete ( file );
            }
        }
    }

}

public class WebDownload : System.Net.WebClient
{
    /// <summary>
    /// The default timeout of 6,000,000 ms is 100 minutes.
    /// </summary>
    public WebDownload() : this(6000000)
    {}
    public WebDownload(int timeout)
    {
        Timeout = timeout;
    }

    public int Timeout { get; set; }

    protected override System.Net.WebRequest GetWebRequest ( Uri address )
    {
        // Gives every request WebClient creates this Timeout, in milliseconds.
        var request = base.GetWebRequest(address);
        if ( request != null )
        {
            request.Timeout = Timeout;
        }
        return request;
    }
}
