using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// What a WebRequest to a host the game's code names (its card and resource servers) gets:
	/// the request goes where PlayerLoop.redirects says, as the player's network would resolve
	/// it, and its answer is a stream that takes the read timeouts the code sets on it.
	/// </summary>
	class Redirected : IWebRequestCreate
	{
		public WebRequest Create(Uri uri) { return new Request(uri); }

		class Request : WebRequest
		{
			static readonly HttpClient client = new HttpClient();
			readonly Uri uri;

			public Request(Uri uri) { this.uri = uri; }

			public override Uri RequestUri { get { return uri; } }
			public override int Timeout { get; set; } = 100000;

			public override WebResponse GetResponse() { return GetResponseAsync().GetAwaiter().GetResult(); }

			public override async Task<WebResponse> GetResponseAsync()
			{
				HttpResponseMessage answer = await client.GetAsync(PlayerLoop.Redirect(uri.ToString()));
				if (!answer.IsSuccessStatusCode)
					throw new WebException((int)answer.StatusCode + " " + answer.ReasonPhrase, WebExceptionStatus.ProtocolError);
				return new Response(uri, await answer.Content.ReadAsByteArrayAsync());
			}

			public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
			{
				Task<WebResponse> task = GetResponseAsync();
				var source = new TaskCompletionSource<WebResponse>(state);
				task.ContinueWith(t =>
				{
					if (t.IsFaulted) source.SetException(t.Exception.InnerExceptions);
					else source.SetResult(t.Result);
					if (callback != null) callback(source.Task);
				});
				return source.Task;
			}

			public override WebResponse EndGetResponse(IAsyncResult result) { return ((Task<WebResponse>)result).GetAwaiter().GetResult(); }
		}

		class Response : WebResponse
		{
			readonly Uri uri;
			readonly byte[] bytes;

			public Response(Uri uri, byte[] bytes) { this.uri = uri; this.bytes = bytes; }

			public override Uri ResponseUri { get { return uri; } }
			public override long ContentLength { get { return bytes.Length; } set { } }
			public override Stream GetResponseStream() { return new Body(bytes); }
		}

		/// <summary>The answer's bytes, read with or without a timeout.</summary>
		class Body : MemoryStream
		{
			public Body(byte[] bytes) : base(bytes, false) { }

			public override bool CanTimeout { get { return true; } }
			public override int ReadTimeout { get; set; }
			public override int WriteTimeout { get; set; }
		}
	}
}
