using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The program's start, the Unity player's part: starts the server stand-in (or takes
	/// --server), registers the scene builders, loads "login" and runs the frame loop as the typed
	/// commands (standard input, or the file named by --commands) say.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = null, account = null, data = null, commands = null;
			bool tutorial = false;
			int port = GameServer.Server.DefaultPort;
			for (int i = 0; i < args.Length; i += 2)
			{
				if (args[i] == "--tutorial")
				{
					tutorial = true;
					i--;
					continue;
				}
				if (i + 1 == args.Length)
				{
					Console.WriteLine("option " + args[i] + " needs a value");
					return 2;
				}
				switch (args[i])
				{
					case "--server": server = args[i + 1]; break;
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--account": account = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--commands": commands = args[i + 1]; break;
					case "--package": com.unity3d.player.PhoneActivity.packageName = args[i + 1]; break;
					default: Console.WriteLine("unknown option " + args[i]); return 2;
				}
			}

			GameServer.Server stand = null;
			if (server == null)
			{
				stand = new GameServer.Server(port);
				// The stand-in runs on the game's clock, so what takes time (the yard) follows the frames.
				stand.clock = () => Time.realtimeSinceStartup;
				// New characters begin the first-run tutorial (the data file's start skips it).
				if (tutorial)
					stand.world.data.player.tutorialStatus = Zenrilin.Model.TutorialStatus.NONE;
				try { stand.Start(); }
				catch (System.Net.Sockets.SocketException e)
				{
					// Starts side by side each take a port of their own.
					Console.WriteLine("can't listen on " + stand.Url + ": " + e.Message + " (give another --port)");
					return 2;
				}
				server = stand.Host;
			}
			PlayerLoop.echoLog = false;
			Scenes.Setup(server, account, data ?? Path.Combine(Directory.GetCurrentDirectory(), "data"));
			PlayerLoop.LoadScene("login");

			TextReader input = commands != null ? new StreamReader(commands) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Run(line.Trim()))
					break;
			}
			PlayerPrefs.Save();
			if (stand != null)
				stand.Stop();
			return 0;
		}

		/// <summary>One typed command; false on quit.</summary>
		public static bool Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "scene": PlayerLoop.LoadScene(rest); break;
					case "frames": PlayerLoop.RunFrames(int.Parse(rest)); break;
					case "wait": PlayerLoop.RunSeconds(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
					case "tap": Tap(rest); break;
					case "touch": Touch(rest); break;
					case "call": Call(rest); break;
					case "type": Type(rest); break;
					case "show": Console.Write(Show()); break;
					case "quit": return false;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(words[0] + ": " + e.Message);
			}
			return true;
		}

		static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				path = t.gameObject.name + "/" + path;
			return path;
		}

		/// <summary>
		/// The object whose path ends with the given one, an active one first; null when none.
		/// Of several, the index'th (from 1): as show lists the objects of one path.
		/// </summary>
		public static GameObject Find(string path, int index = 1)
		{
			return UnityEngine.Object.FindObjectsOfType<GameObject>()
				.Where(go => PathOf(go) == path || PathOf(go).EndsWith("/" + path))
				.OrderBy(go => go.activeInHierarchy ? 0 : 1)
				.ElementAtOrDefault(index - 1);
		}

		/// <summary>"NAME#N": the name and the index N (1 without it).</summary>
		static string Indexed(string name, out int index)
		{
			int hash = name.LastIndexOf('#');
			index = hash < 0 ? 1 : int.Parse(name.Substring(hash + 1));
			return hash < 0 ? name : name.Substring(0, hash);
		}

		/// <summary>NGUI's click: OnClick to the object (its UIButtonMessages pass it on).</summary>
		public static void Tap(string path)
		{
			int index;
			path = Indexed(path, out index);
			GameObject go = Find(path, index);
			if (go == null) { Console.WriteLine("tap: no object " + path); return; }
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// PATH[#N] [DIRECTION]: a finger on the pad at PATH (at its screen position), or, with a
		/// direction (UP, DOWN, LEFT, RIGHT), across it that way: the touch screen of a fight.
		/// </summary>
		public static void Touch(string rest)
		{
			string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int index;
			string path = Indexed(parts[0], out index);
			GameObject go = Find(path, index);
			Component pad = go == null ? null : go.GetComponents<Component>().FirstOrDefault(c => c is Pad || c is TutorialPad);
			if (pad == null) { Console.WriteLine("touch: no pad " + path); return; }
			Vector3 at = pad is Pad ? ((Pad)pad).screenPos : ((TutorialPad)pad).screenPos;
			Direction way = parts.Length > 1 ? (Direction)Enum.Parse(typeof(Direction), parts[1], true) : Direction.NONE;
			const float reach = 60f;
			float dx = way == Direction.RIGHT ? reach : way == Direction.LEFT ? -reach : 0f;
			float dy = way == Direction.UP ? reach : way == Direction.DOWN ? -reach : 0f;
			Input.Swipe(at.x - dx, at.y - dy, at.x + dx, at.y + dy);
		}

		public static void Type(string rest)
		{
			string[] parts = rest.Split(new[] { ' ' }, 2);
			GameObject go = Find(parts[0]);
			// A popup list takes the text as its selection.
			UIPopupList list = go == null ? null : go.GetComponents<Component>().OfType<UIPopupList>().FirstOrDefault();
			if (list != null) { list.selection = parts.Length > 1 ? parts[1] : ""; return; }
			UIInput input = go == null ? null : go.GetComponent<UIInput>();
			if (input == null) { Console.WriteLine("type: no input " + parts[0]); return; }
			input.text = parts.Length > 1 ? parts[1] : "";
		}

		/// <summary>TYPE.METHOD [ARG...]: the method of the active component of that type, as a wired button calls it.</summary>
		public static void Call(string rest)
		{
			string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int dot = words[0].LastIndexOf('.');
			int index;
			string typeName = Indexed(words[0].Substring(0, dot), out index), methodName = words[0].Substring(dot + 1);
			string[] args = words.Skip(1).ToArray();

			MonoBehaviour target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
				.Where(mb => mb.GetType().Name == typeName || mb.GetType().FullName == typeName)
				.OrderBy(mb => mb.isActiveAndEnabled ? 0 : 1)
				.ElementAtOrDefault(index - 1);
			if (target == null) { Console.WriteLine("call: no " + typeName); return; }

			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			MethodInfo method = null;
			for (System.Type t = target.GetType(); t != null && method == null; t = t.BaseType)
				method = t.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.DeclaringType == t && m.GetParameters().Length == args.Length);
			if (method == null) { Console.WriteLine("call: no " + typeName + "." + methodName + " taking " + args.Length); return; }

			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				values[i] = Convert(args[i], ps[i].ParameterType);
			object result;
			try { result = method.Invoke(target, values); }
			catch (TargetInvocationException e) { Console.WriteLine("call: " + e.InnerException); return; }
			if (result is IEnumerator routine)
				target.StartCoroutine(routine);
		}

		static object Convert(string text, System.Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (Nullable.GetUnderlyingType(type) != null) type = Nullable.GetUnderlyingType(type);
			if (type.IsPrimitive) return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			return null;
		}

		/// <summary>The active objects with what they show, then the log since the last show.</summary>
		public static string Show()
		{
			var sb = new StringBuilder();
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.activeInHierarchy).OrderBy(PathOf))
			{
				var parts = new List<string>();
				foreach (Component c in go.GetComponents<Component>())
				{
					switch (c)
					{
						case UILabel l when !string.IsNullOrEmpty(l.text): parts.Add("label \"" + l.text + "\""); break;
						case UIInput i: parts.Add("input \"" + i.text + "\""); break;
						case UISlider s: parts.Add("slider " + s.sliderValue.ToString("0.##")); break;
						case UICheckbox k: parts.Add("checkbox " + (k.isChecked ? "on" : "off")); break;
						case UIImageButton b when !b.isEnabled: parts.Add("disabled"); break;
						case UISprite sp when !string.IsNullOrEmpty(sp.spriteName): parts.Add("sprite " + sp.spriteName); break;
						case PanelBase p: parts.Add("panel " + p.GetType().Name); break;
						case CommonPopup p: parts.Add("popup " + p.GetType().Name); break;
					}
				}
				if (parts.Count > 0)
					sb.Append(PathOf(go)).Append(": ").Append(string.Join(", ", parts)).Append('\n');
			}
			foreach (string line in PlayerLoop.TakeLog())
				sb.Append("log: ").Append(line).Append('\n');
			return sb.ToString();
		}
	}
}
