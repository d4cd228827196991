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
	/// it, and its answer is a stream that takes the read timeouts the code sets on it. The frame
	/// waits for it, as for the game's other requests, until the game has closed the answer (a
	/// thread of the game's own may read it).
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
				var closed = new TaskCompletionSource<bool>();
				PlayerLoop.AwaitIO(closed.Task);
				try
				{
					HttpResponseMessage answer = await client.GetAsync(PlayerLoop.Redirect(uri.ToString()));
					if (!answer.IsSuccessStatusCode)
						throw new WebException((int)answer.StatusCode + " " + answer.ReasonPhrase, WebExceptionStatus.ProtocolError);
					return new Response(uri, await answer.Content.ReadAsByteArrayAsync(), closed);
				}
				catch
				{
					closed.TrySetResult(true);
					throw;
				}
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
			readonly TaskCompletionSource<bool> closed;

			public Response(Uri uri, byte[] bytes, TaskCompletionSource<bool> closed) { this.uri = uri; this.bytes = bytes; this.closed = closed; }

			public override Uri ResponseUri { get { return uri; } }
			public override long ContentLength { get { return bytes.Length; } set { } }
			public override Stream GetResponseStream() { return new Body(bytes, closed); }
			public override void Close() { closed.TrySetResult(true); }
		}

		/// <summary>The answer's bytes, read with or without a timeout.</summary>
		class Body : MemoryStream
		{
			readonly TaskCompletionSource<bool> closed;

			public Body(byte[] bytes, TaskCompletionSource<bool> closed) : base(bytes, false) { this.closed = closed; }

			protected override void Dispose(bool disposing)
			{
				closed.TrySetResult(true);
				base.Dispose(disposing);
			}

			public override bool CanTimeout { get { return true; } }
			public override int ReadTimeout { get; set; }
			public override int WriteTimeout { get; set; }
		}
	}
}
