// Stand-in for the rest of the outside HTTP library whose Headers is src/HTTP/Headers.cs:
// HTTP.Request and HTTP.Response, written from their callers (src/Zenrilin/Support/ApiRequest.cs).
// Real HTTP/1.1 over System.Net; Send runs on a worker so that a coroutine can poll isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		public static readonly byte[] EOL = { (byte)'\r', (byte)'\n' };

		static readonly HttpClient client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = UnityEngine.PlayerLoop.Trusts }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		public string method;
		public Uri uri;
		public Headers headers = new Headers();
		public byte[] bytes;
		public float timeout = 20f;
		public Response response;
		public Exception exception;

		volatile bool done;
		float progress;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(UnityEngine.PlayerLoop.Redirect(uri));
		}

		public bool isDone { get { return done; } }

		public float Progress { get { return progress; } }

		public void Send()
		{
			done = false;
			exception = null;
			response = null;
			UnityEngine.PlayerLoop.AwaitIO(Run());
		}

		/// <summary>
		/// The request on the network. The timeout is the game's, in game time: as a frame waits
		/// for a request in flight, game time stands still while it travels, so a running server's
		/// answer always comes however slow this machine is; a server that is not there refuses
		/// at once.
		/// </summary>
		async Task Run()
		{
			try { response = await Fetch(); }
			catch (Exception e) { exception = e; }
			progress = 1f;
			done = true;
		}

		async Task<Response> Fetch()
		{
			var message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
			if (bytes != null) message.Content = new ByteArrayContent(bytes);
			foreach (string name in headers.Keys)
				foreach (string value in headers.GetAll(name))
					if (!message.Headers.TryAddWithoutValidation(name, value))
					{
						if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
						message.Content.Headers.TryAddWithoutValidation(name, value);
					}
			HttpResponseMessage answer = await client.SendAsync(message);
			progress = 0.5f;
			var result = new Response
			{
				status = (int)answer.StatusCode,
				Bytes = await answer.Content.ReadAsByteArrayAsync(),
			};
			foreach (var h in answer.Headers)
				foreach (string v in h.Value) result.headers.Add(h.Key, v);
			foreach (var h in answer.Content.Headers)
				foreach (string v in h.Value) result.headers.Add(h.Key, v);
			return result;
		}
	}

	public class Response
	{
		public int status = 200;
		public Headers headers = new Headers();
		public byte[] Bytes = new byte[0];

		public Stream Stream { get { return new MemoryStream(Bytes); } }
	}
}
