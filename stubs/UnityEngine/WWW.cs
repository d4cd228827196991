// Stand-in for the Unity engine (UnityEngine): WWW, a download over real HTTP (System.Net) that a
// coroutine can wait on. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		readonly bool wantsBundle;
		byte[] data = new byte[0];
		Texture2D textureValue;
		AssetBundle bundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		/// <summary>
		/// Gives only 0 or 1 in this stub, unlike Unity, where it follows the share of the upload
		/// already sent.
		/// </summary>
		public float uploadProgress { get { return isDone ? 1f : 0f; } }

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, bool bundle)
		{
			this.url = url;
			wantsBundle = bundle;
			task = Task.Run(() => Fetch(postData, headers));
			PlayerLoop.AwaitIO(task);
		}

		void Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, PlayerLoop.Redirect(url));
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
				data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Fixed at 0.5 until done in this stub, unlike Unity, where it follows the bytes received.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.5f; } }
		public byte[] bytes { get { return data; } }
		public int bytesDownloaded { get { return data.Length; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }

		public Texture2D texture
		{
			get
			{
				if (textureValue == null)
				{
					textureValue = new Texture2D(2, 2);
					textureValue.LoadImage(data);
				}
				return textureValue;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				// Gives an empty bundle named after the URL's last path segment instead of loading
				// one from the downloaded bytes, as Unity does.
				if (bundle == null && error == null && isDone) bundle = new AssetBundle { name = url.Substring(url.LastIndexOf('/') + 1) };
				return bundle;
			}
		}

		/// <summary>
		/// The version is ignored and nothing is cached in this stub, unlike Unity, which keeps
		/// downloaded bundles in its cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, true); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}
}
