// Stand-in for the Unity engine (UnityEngine): the player's clock, log, settings store, screen,
// device and input. Not Unity's code. The platform answers Android, the phone this build was made
// for; settings are kept in a file under the data folder that PlayerLoop.dataPath names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored in this stub; Unity uses it to highlight that object in
		/// the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }

		/// <summary>
		/// Break and both DrawLine overloads do nothing here; Unity pauses the editor and draws the
		/// line in the Scene view.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static void Write(LogType type, object message)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
			lock (PlayerLoop.log) PlayerLoop.log.Add(line);
			if (PlayerLoop.echoLog) Console.WriteLine(line);
		}
	}

	public static partial class PlayerLoop
	{
		/// <summary>Every log line since the last TakeLog.</summary>
		public static readonly List<string> log = new List<string>();

		/// <summary>Whether Debug.Log also writes to the console.</summary>
		public static bool echoLog = true;

		/// <summary>The folder behind Application.persistentDataPath (PlayerPrefs, device id); env GAME_DATA.</summary>
		public static string dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "data");

		public static List<string> TakeLog()
		{
			lock (log)
			{
				var lines = new List<string>(log);
				log.Clear();
				return lines;
			}
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return PlayerLoop.loadedLevelName; } }
		public static int loadedLevel { get { return PlayerLoop.loadedLevel; } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static bool isQuitting { get; private set; }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(PlayerLoop.dataPath);
				return PlayerLoop.dataPath;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(PlayerLoop.dataPath, "cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		/// <summary>
		/// This stub gives the persistent data folder; Unity's dataPath names the game's own data
		/// folder, which is separate from persistentDataPath.
		/// </summary>
		public static string dataPath { get { return persistentDataPath; } }

		public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name); }

		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name); }

		/// <summary>
		/// This stub only sets isQuitting and logs; Unity's Quit closes the player.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
			Debug.Log("Application.Quit");
		}

		/// <summary>
		/// This stub logs the URL instead of opening it, as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

	}

	/// <summary>A scene load in progress; it holds at 0.9 while allowSceneActivation is false.</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly string level;
		readonly int startFrame;
		bool loaded;

		internal AsyncOperation(string level)
		{
			this.level = level;
			startFrame = Time.frameCount;
		}

		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public float progress
		{
			get
			{
				if (loaded) return 1f;
				return Math.Min(0.9f, (Time.frameCount - startFrame) * 0.3f);
			}
		}

		public bool isDone
		{
			get
			{
				// Reading isDone is what loads the scene here, once progress reaches 0.9 (0.3 per
				// frame, so from the third frame on); in Unity the load runs by itself and isDone
				// only reports it.
				if (!loaded && allowSceneActivation && progress >= 0.9f)
				{
					loaded = true;
					PlayerLoop.RequestLevel(level);
				}
				return loaded;
			}
		}

		internal override bool Ready() { return isDone; }
	}

	/// <summary>Settings kept in a file under the data folder; written on Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(PlayerLoop.dataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					values = new Dictionary<string, string>();
					loadedFrom = FilePath;
					if (File.Exists(loadedFrom))
						foreach (string line in File.ReadAllLines(loadedFrom))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }

		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }

		public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v; float f; return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue; }

		public static void Save()
		{
			Directory.CreateDirectory(PlayerLoop.dataPath);
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, string> p in Values) sb.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		/// <summary>
		/// Width and height are settable here with fixed defaults; in Unity they are read-only and
		/// report the real screen.
		/// </summary>
		public static int height { get; set; } = 720;
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}

		public static string deviceModel { get { return "Stand-in phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// This stub only logs; Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27, Return = 13, Space = 32, Menu = 319, Home = 278 }

	/// <summary>Touches fed by the host or a test: Press/Release at screen points, seen on the next frame.</summary>
	public static class Input
	{
		static readonly List<Touch> touches = new List<Touch>();
		static readonly List<Touch> queued = new List<Touch>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static int touchFrame = -1;
		static int keyFrame = -1;

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { Sync(); return touches.Count; } }

		public static Touch GetTouch(int index) { Sync(); return touches[index]; }

		public static Touch[] touchesArray { get { Sync(); return touches.ToArray(); } }

		/// <summary>
		/// Mouse buttons always read false here; Unity on a phone reports touches as mouse input by
		/// default.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetMouseButton(int button) { return false; }

		public static bool GetKeyDown(KeyCode key) { return keyFrame == Time.frameCount && keys.Contains(key); }
		/// <summary>
		/// GetKeyUp is always false, and GetKey is true only on the frame of the press, unlike
		/// Unity, where GetKey stays true while the key is held.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKey(KeyCode key) { return GetKeyDown(key); }

		/// <summary>A finger down at a screen point on the next frame, up on the frame after.</summary>
		public static void Tap(float x, float y) { Swipe(x, y, x, y); }

		/// <summary>A finger down at one point on the next frame and up at another on the frame after.</summary>
		public static void Swipe(float x1, float y1, float x2, float y2)
		{
			int id = 10 + queued.Count;
			queued.Add(new Touch { fingerId = id, position = new Vector2(x1, y1), phase = TouchPhase.Began, tapCount = 1 });
			queued.Add(new Touch { fingerId = id, position = new Vector2(x2, y2), phase = TouchPhase.Ended, tapCount = 1 });
			mousePosition = new Vector3(x2, y2, 0f);
		}

		/// <summary>A key pressed on the next frame (the phone's back button is Escape).</summary>
		public static void PressKey(KeyCode key)
		{
			keys.Clear();
			keys.Add(key);
			keyFrame = Time.frameCount + 1;
		}

		static void Sync()
		{
			if (touchFrame == Time.frameCount) return;
			touchFrame = Time.frameCount;
			touches.Clear();
			var taken = new HashSet<int>();
			for (int i = 0; i < queued.Count; i++)
			{
				if (taken.Contains(queued[i].fingerId)) continue;
				taken.Add(queued[i].fingerId);
				touches.Add(queued[i]);
				queued.RemoveAt(i--);
			}
		}

		internal static void Reset()
		{
			touches.Clear();
			queued.Clear();
			keys.Clear();
			touchFrame = keyFrame = -1;
		}
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>No physics scene is simulated: nothing has a collider shape, so rays hit nothing.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { hit = default(RaycastHit); return false; }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class AudioSettings
	{
		/// <summary>The audio clock in seconds; it runs with the real time of the loop.</summary>
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
