/*
 * Downloads a URL on a background thread and reports it through static events. DownloadFile fills
 * a RequestState, creates a persistent GameObject carrying a FileDownloader and starts the
 * PerformDownload coroutine. That coroutine starts DownloadThread and polls it once per frame,
 * raising progress, then error or completion, and finally destroys its own GameObject. The thread
 * either writes the response body to a file under basePath or, for UNZIP, streams it through
 * JHStream into a ZipInputStream and writes each file entry. Both sides share the RequestState:
 * the thread writes the byte counts and any exception, and the coroutine reads them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;

using System.Net;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Ionic.Zlib;


public class FileDownloader : MonoBehaviour
{
	public enum DownloadType { DOWNLOAD, UNZIP };
	private FileDownloader() { }

	/// <summary>
	/// Milliseconds, applied both to the request and to each stream read.
	/// </summary>
	private const int WebReqeustTimeout = 10000;
	/// <summary>
	/// Used for the copy buffer and for the ZipInputStream buffer.
	/// </summary>
	private const int BufferSize = 1024 * 10;	// 10K

	public delegate void OnDownloadProgressChangedDelegate(string filename, float progress);
	public delegate void OnDownloadErrorDelegate(RequestState state);
	public delegate void OnDownloadCompleteDelegate(string url);
	public delegate void OnDownloadStartDelegate(string url);

	/// <summary>
	/// Static, so every subscriber hears about every download; all are raised from the coroutine on
	/// the main thread, not from the worker thread.
	/// </summary>
	public static event OnDownloadProgressChangedDelegate OnDownloadProgressChanged;
	public static event OnDownloadErrorDelegate OnDownloadError;
	public static event OnDownloadCompleteDelegate OnDownloadComplete;
	public static event OnDownloadStartDelegate OnDownloadStart;

	void Awake() 
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Empty body, so every Log call produces no output.
	/// </summary>
	static void Log(object s)
	{
	}

	/// <summary>
	/// Returns true as soon as the coroutine starts, so the result says nothing about success; a
	/// malformed url throws from the Uri constructor before any GameObject is made.
	/// </summary>
	public static bool DownloadFile(string url, string path, DownloadType downloadType = DownloadType.DOWNLOAD, bool overwrite = true)
	{
		RequestState rs = new RequestState();
		rs.Uri = new System.Uri(url);
		rs.Url = url;
		rs.Overwrite = overwrite;
		rs.FileDownloadType = downloadType;
		rs.basePath = path;

		FileDownloader loader = CreateGameobject();
		return loader.StartDownload(rs);
	}
	
	/// <summary>
	/// Each download gets its own GameObject kept across scene loads; PerformDownload destroys it
	/// when done.
	/// </summary>
	static FileDownloader CreateGameobject()
	{
		GameObject go = new GameObject("_bFileDownloader");
		DontDestroyOnLoad(go);
		return go.AddComponent<FileDownloader>();
	}
	
	/// <summary>
	/// Hashes the file content with MD5 and returns 32 lowercase hex characters, e.g. bytes AB 01
	/// become "AB-01" from BitConverter, then "ab01".
	/// </summary>
	public static string GetFileHash(string file)
	{
		string hash = null;
		using (MD5 md5 = MD5.Create())
		{
			using (FileStream stream = File.OpenRead(file))
			{
				hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
			}
		}
		
		return hash;
	}
	
	/// <summary>
	/// Same format as GetFileHash, computed over the UTF-8 bytes of the string.
	/// </summary>
	public static string GetStringHash(string str)
	{
		string hash = null;
		using (MD5 md5 = MD5.Create())
		{
			hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str))).Replace("-", string.Empty).ToLower();
		}
		
		return hash;
	}

	/// <summary>
	/// byteTotal comes from ContentLength, which is -1 when the server gives no length; progress
	/// then stays 0 until completion.
	/// </summary>
	public class RequestState
	{
		public Exception internalException;

		public long byteDownloaded;
		public long byteTotal;
		public float progressRate;

		public Uri Uri;
		public string Url;
		public string Path;
		public string basePath;
		public bool Overwrite;
		public DownloadType FileDownloadType;

		public RequestState()
		{
			byteDownloaded = 0;
			byteTotal = 0;
		}
	}

	/// <summary>
	/// Thrown by GetFileStream when the target exists and overwrite is false; DownloadThread
	/// catches it into internalException.
	/// </summary>
	public class FileDownloadException : Exception
	{
		public enum ExceptionType
		{
			FileAlreadyExists
		}

		public RequestState State;

		public FileDownloadException(ExceptionType type, Exception innerException = null)
			: base(type.ToString(), innerException)
		{

		}

		public FileDownloadException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{

		}
	}

	private bool StartDownload(RequestState rs)
	{
		if (rs == null)
			return false;

		StartCoroutine(PerformDownload(rs));
		
		return true;
	}
	
	/// <summary>
	/// Join(0) returns at once, so the loop yields a frame before each check. Example: 5120 of
	/// 20480 bytes gives r = 0.25 and rate 25; the progress event fires only when that whole
	/// percent changes.
	/// </summary>
	IEnumerator PerformDownload(RequestState rs)
	{
		if(rs != null) 
		{
			if(OnDownloadStart != null)
				OnDownloadStart(rs.Url);

			Thread thread = new Thread(DownloadThread);
			thread.Priority = System.Threading.ThreadPriority.Highest;
			thread.Start(rs);
			
			int prev = -1;
			while (!thread.Join(0))
			{ 
				yield return null;

				float r = Mathf.Clamp01((rs.byteTotal > 0) ? ((float)rs.byteDownloaded / (float)rs.byteTotal) : 0);
				int rate = (int)(r * 100);
				if (prev != rate)
				{
					prev = rate;
					rs.progressRate = r;

					if (OnDownloadProgressChanged != null)
						OnDownloadProgressChanged(rs.Url, r);
				}
			}
			
			// The worker never throws out; a stored exception is the only sign of failure.
			if (rs.internalException != null) 
			{
				Log("오류발생");
				if(OnDownloadError != null)
					OnDownloadError(rs);
			}
			else 
			{
				Log("다운로드 완료" + rs.Url);
				if(OnDownloadComplete != null)
					OnDownloadComplete(rs.Url);
			}
		}

		// Runs even when rs is null, so the GameObject is always removed.
		Destroy(gameObject);
	}

	/// <summary>
	/// Every exception, including the file-exists case, is stored in rs rather than rethrown on the
	/// worker.
	/// </summary>
	private void DownloadThread(object arg)
	{
		RequestState rs = arg as RequestState;
		if(rs != null) {
			try
			{
				WebRequest rq = WebRequest.Create(rs.Uri);
				rq.Timeout = WebReqeustTimeout;
				
				WebResponse rp = rq.GetResponse();
				rs.byteTotal = rp.ContentLength;
				
				using (System.IO.Stream stream = rp.GetResponseStream())
				{
					stream.ReadTimeout = WebReqeustTimeout;
					
					if (rs.FileDownloadType == DownloadType.DOWNLOAD) 
					{
						rs.byteTotal = rp.ContentLength;
						using(Stream output = GetFileStream(rs.basePath, Path.GetFileName(rs.Uri.ToString()), rs.Overwrite))
						{
							ReadFromStream(rs, stream, output);
						}
					}
					else 
					{
						// In UNZIP mode byteTotal is the compressed length, so counting happens in
						// JHStream on compressed bytes to keep progress on the same scale.
						using (JHStream jhs = new JHStream(rs, stream))
						{
							using (ZipInputStream zs = new ZipInputStream(jhs, BufferSize))
							{
								ZipEntry theEntry;
								while ((theEntry = zs.GetNextEntry()) != null)
								{
									// Throwing here stops the remaining entries; files already
									// written are kept.
									if (!theEntry.IsCompressionMethodSupported())
									{
										throw new Exception("Not supported compression method.");
									}
									
									if (theEntry.IsFile)
									{
										// Directory parts of the entry name are dropped, so
										// same-named entries in different folders map to one path:
										// with overwrite the later wins, otherwise
										// FileDownloadException ends the extraction.
										string fileName = System.IO.Path.GetFileName(theEntry.Name);
										using (Stream output = GetFileStream(rs.basePath, fileName, rs.Overwrite))
										{
											ReadFromStream(rs, zs, output);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				rs.internalException = ex;
			}
		}
	}

	/// <summary>
	/// Copies until Read returns 0. Bytes are counted here only in DOWNLOAD mode, since in UNZIP
	/// mode input yields decompressed bytes and JHStream already counts.
	/// </summary>
	void ReadFromStream(RequestState rs, Stream input, Stream output)
	{
		byte[] buffer = new byte[BufferSize];
		while (true)
		{
			int szRead = input.Read(buffer, 0, buffer.Length);
			if (rs.FileDownloadType == DownloadType.DOWNLOAD)
				rs.byteDownloaded += szRead;

			if (szRead > 0)
				output.Write(buffer, 0, szRead);
			else
				break;
		}
	}

	/// <summary>
	/// Creates basePath if needed. An existing file is deleted before File.OpenWrite, which does
	/// not truncate, so no stale trailing bytes remain; without overwrite it throws instead.
	/// </summary>
	Stream GetFileStream(string basePath, string filename, bool overwrite)
	{
		if (string.IsNullOrEmpty(filename))
			throw new Exception("No filename");
		
		if(!Directory.Exists(basePath))
			Directory.CreateDirectory(basePath);
		
		string path = Path.Combine(basePath, filename);
		
		if (File.Exists(path)) 
		{
			if (overwrite)
				File.Delete(path);
			else
				throw new FileDownloadException(string.Empty);
		}
		
		return File.OpenWrite(path);		
	}

	/// <summary>
	/// Read-only pass-through that adds each read count to byteDownloaded; CanSeek is false, and
	/// the other members throw NotImplementedException.
	/// </summary>
	private class JHStream : Stream
	{
		readonly RequestState mRequestState;
		Stream baseStream;

		public JHStream(RequestState rs, Stream stream)
		{
			mRequestState = rs;
			baseStream = stream;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int ret = baseStream.Read(buffer, offset, count);
			mRequestState.byteDownloaded += ret;
			return ret;
		}

		/// <summary>
		/// Swallows errors from closing the base stream and clears it, so a second Close does
		/// nothing.
		/// </summary>
		public override void Close()
		{
			if (baseStream != null)
			{
				try
				{
					baseStream.Close();
					baseStream.Dispose();
				}
				catch
				{
				}
			}
			baseStream = null;
		}

		#region  Dummy

		public override void Flush()
		{
			throw new NotImplementedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotImplementedException();
		}

		public override void SetLength(long value)
		{
			throw new NotImplementedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotImplementedException();
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotImplementedException(); }
		}

		public override long Position
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		#endregion
	}
}
