// Stand-in for the game's server, not the server itself: an HttpListener on 127.0.0.1, behind the
// Front that takes https and http on the one port, that answers the paths of
// src/Zenrilin/Support/ApiRequestFactory.cs that the jobs call, with the envelope ApiRequest.Send
// parses (code, msg, result, modifyData) and, on 200, the Player header.
// The answers are the client's own model classes (Game.csproj) written as JSON; the state they
// come from is World's: one in-memory player and inventory, started from data.json. Files for
// the download jobs are served by name from a folder filled at start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using LitJson;
using Zenrilin.Model;
using Zenrilin.Support;

namespace GameServer
{
	/// <summary>An answer other than 200: the client's error handlers switch on the code.</summary>
	public class ApiError : Exception
	{
		public readonly int code;

		public ApiError(int code, string message) : base(message)
		{
			this.code = code;
		}
	}

	/// <summary>One request: its arguments, its body and the account of its session.</summary>
	public class Call
	{
		public string path;
		public NameValueCollection query;
		public string body;
		public string sid;
		public string device;		// the "device" cookie: a client before it has a session
		public Account account;
		public ResultModifyContainer modify;

		public string Arg(string name) { return query[name]; }
		public int Int(string name) { string v = query[name]; return string.IsNullOrEmpty(v) ? 0 : int.Parse(v); }
		public bool Bool(string name) { return string.Equals(query[name], "true", StringComparison.OrdinalIgnoreCase); }

		public long[] Longs(string name)
		{
			string[] values = query.GetValues(name) ?? new string[0];
			return Array.ConvertAll(values, long.Parse);
		}

		/// <summary>The posted JSON as a client model.</summary>
		public T Body<T>() { return JsonParser.Parse<T>(body); }

		/// <summary>The signed-in account; a call without one is refused as the server does.</summary>
		public Account Player
		{
			get
			{
				if (account == null || account.player == null)
					throw new ApiError(2007, "no session");
				return account;
			}
		}

		public ResultModifyContainer Modify
		{
			get { return modify ?? (modify = new ResultModifyContainer()); }
		}
	}

	public class Server
	{
		public const int DefaultPort = 8099;

		public readonly int port;
		public readonly World world;
		public readonly string filesDir;
		/// <summary>The server's clock in seconds: the machine's, or the game's frame clock when the start runs both.</summary>
		public Func<double> clock;
		HttpListener listener;
		Thread thread;
		public readonly Front front;

		public Server(int port, string dataFile = null)
		{
			this.port = port;
			filesDir = Path.Combine(Path.GetTempPath(), "gameserver-files-" + port);
			DateTime started = DateTime.UtcNow;
			clock = () => (DateTime.UtcNow - started).TotalSeconds;
			world = new World(this, dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
			front = new Front(port);
		}

		/// <summary>host:port as the client's server list and settings name it.</summary>
		public string Host { get { return "127.0.0.1:" + port; } }

		public string Url { get { return "https://" + Host + "/"; } }

		public void Start()
		{
			world.WriteFiles(filesDir);
			front.Start();
			listener = new HttpListener();
			listener.Prefixes.Add(front.listenerPrefix);
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			if (listener != null)
				listener.Close();
			listener = null;
			front.Stop();
		}

		void Loop()
		{
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				// The listener resets a kept-alive connection after 15 s idle, racing a client
				// that reuses it just then: each answer closes its connection instead.
				context.Response.KeepAlive = false;
				try { Handle(context); }
				catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); }
				finally { context.Response.Close(); }
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			// Anything but the API is a file: the packs, card and banner images the code fetches.
			if (!path.StartsWith("/api/"))
			{
				ServeFile(context.Response, path);
				return;
			}

			var call = new Call
			{
				path = path,
				query = HttpUtility.ParseQueryString(request.Url.Query),
				body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd(),
				sid = request.Headers[Constant.REQUEST_SID],
				device = request.Cookies["device"] != null ? request.Cookies["device"].Value : null,
			};
			string device = call.device;

			int code = 200;
			string msg = "OK";
			object result = null;
			string player;
			lock (world)
			{
				call.account = world.Session(call.sid);
				world.lastBodies[path] = call.body;
				try { result = world.Answer(call); }
				catch (ApiError e) { code = e.code; msg = e.Message; }
				// Every 200 carries a Player; before there is a character it is an empty one.
				player = Json(call.account != null && call.account.player != null ? world.PlayerHeader(call.account) : new Player { nickname = "" });
			}

			var envelope = new JsonWriter();
			envelope.WriteObjectStart();
			envelope.WritePropertyName("code");
			envelope.Write(code);
			envelope.WritePropertyName("msg");
			envelope.Write(msg);
			envelope.WritePropertyName("result");
			Write(envelope, result);
			envelope.WritePropertyName("modifyData");
			Write(envelope, call.modify);
			envelope.WriteObjectEnd();
			if (call.device != device)
				context.Response.AppendHeader("Set-Cookie", "device=" + call.device + "; Path=/");
			context.Response.Headers["Player"] = player;
			context.Response.ContentType = "application/json;charset=utf-8";
			byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString());
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		void ServeFile(HttpListenerResponse response, string name)
		{
			string file = Path.Combine(filesDir, Path.GetFileName(name));
			if (!File.Exists(file))
			{
				response.StatusCode = 404;
				return;
			}
			byte[] bytes = File.ReadAllBytes(file);
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		// ---- JSON of the client's models ----

		/// <summary>
		/// A model as JSON: its public fields and its get/set properties. An enum goes as its name
		/// where the client reads it from a name (JsonParser's importers), else as its number.
		/// </summary>
		public static string Json(object value)
		{
			var writer = new JsonWriter();
			Write(writer, value);
			return writer.ToString();
		}

		static void Write(JsonWriter w, object o)
		{
			if (o == null) { w.Write((string)null); return; }
			switch (o)
			{
				case string s: w.Write(s); return;
				case bool b: w.Write(b); return;
				case int i: w.Write(i); return;
				case long l: w.Write(l); return;
				case short sh: w.Write(sh); return;
				case byte by: w.Write(by); return;
				case double d: w.Write(d); return;
				case float f: w.Write((double)f); return;
			}
			Type t = o.GetType();
			if (t.IsEnum)
			{
				if (ReadsName(t)) w.Write(o.ToString());
				else w.Write(Convert.ToInt64(o));
				return;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(StructWrapper<>))
			{
				w.Write(t.GetProperty("Value").GetValue(o).ToString());
				return;
			}
			if (o is IDictionary dictionary)
			{
				w.WriteObjectStart();
				foreach (DictionaryEntry e in dictionary)
				{
					w.WritePropertyName(e.Key.ToString());
					Write(w, e.Value);
				}
				w.WriteObjectEnd();
				return;
			}
			if (o is IEnumerable list)
			{
				w.WriteArrayStart();
				foreach (object e in list) Write(w, e);
				w.WriteArrayEnd();
				return;
			}
			w.WriteObjectStart();
			// Members without a value are left out, as the client reads a missing one as null.
			foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = field.GetValue(o);
				if (value == null) continue;
				w.WritePropertyName(field.Name);
				Write(w, value);
			}
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!p.CanRead || p.GetSetMethod() == null || p.GetIndexParameters().Length > 0)
					continue;
				object value = p.GetValue(o);
				if (value == null) continue;
				w.WritePropertyName(p.Name);
				Write(w, value);
			}
			w.WriteObjectEnd();
		}

		static readonly Dictionary<Type, bool> namedEnums = new Dictionary<Type, bool>();

		static bool ReadsName(Type type)
		{
			lock (namedEnums)
			{
				bool named;
				if (!namedEnums.TryGetValue(type, out named))
				{
					MethodInfo parse = typeof(JsonParser).GetMethod("Parse", new[] { typeof(string) }).MakeGenericMethod(type);
					try { parse.Invoke(null, new object[] { "\"" + Enum.GetNames(type)[0] + "\"" }); named = true; }
					catch (Exception) { named = false; }
					namedEnums[type] = named;
				}
				return named;
			}
		}
	}
}
