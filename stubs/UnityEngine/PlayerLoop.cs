// Stand-in for the Unity engine (UnityEngine): the player's frame loop, scene loading and the
// blank placeholders that stand for what scenes and prefabs would hold. Not Unity's code.
// PlayerLoop is the one public entry for the host and the tests: register scene builders, load a
// scene by name, run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		/// <summary>Seconds of game time that one frame advances (scaled by Time.timeScale).</summary>
		public static float frameTime = 1f / 30f;

		/// <summary>Exceptions thrown by game code inside the loop, logged as Unity does and kept here.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>How deep blank placeholder children are made for serialized fields (a card prefab within a list item's prefab within a panel's prefab).</summary>
		public static int placeholderDepth = 5;

		internal static bool building, filling, makingAsset, inFrame;
		internal static readonly List<Object> destroyQueue = new List<Object>();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<Component> pendingFill = new List<Component>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly Dictionary<GameObject, int> depth = new Dictionary<GameObject, int>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;

		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public Action action;
			public float due, rate;
		}

		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get { return sceneOrder.IndexOf(loadedLevelName); } }

		/// <summary>Registers the builder of a scene: it makes the scene's root objects and components.</summary>
		public static void RegisterScene(string name, Action build)
		{
			builders[name] = build;
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
		}

		public static bool HasScene(string name) { return builders.ContainsKey(name); }

		/// <summary>Loads a scene now: what was not kept by DontDestroyOnLoad (nor an asset) is destroyed, then the builder runs.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!builders.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad && !go.isAsset && !go.destroyed) DestroyNow(go);
			loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			Build(build);
		}

		/// <summary>Runs code that makes objects as a scene would hold them (blank placeholders behind them).</summary>
		public static void Build(Action build)
		{
			bool was = building;
			building = true;
			try { build(); }
			finally { building = was; }
			if (!was) FinishBuild();
		}

		static void FinishBuild()
		{
			while (pendingFill.Count > 0)
			{
				Component[] batch = pendingFill.ToArray();
				pendingFill.Clear();
				foreach (Component c in batch) Fill(c);
			}
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) Refresh(go);
		}

		/// <summary>Drops every object, scene, timer and the clock, and seeds the random numbers anew: a new player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) DestroyNow(go);
			objects.Clear();
			running.Clear();
			timers.Clear();
			destroyQueue.Clear();
			pendingFill.Clear();
			depth.Clear();
			exceptions.Clear();
			pendingLevel = null;
			loadedLevelName = "";
			Time.Reset();
			Input.Reset();
			Random.seed = 1;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Step();
		}

		/// <summary>Runs frames until the condition holds; false if it still doesn't after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		public static void RunSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - 1e-4f) Step();
		}

		/// <summary>
		/// Hosts named in the game's code (its image, card and resource servers) and the host:port
		/// that answers for each here; WWW and the HTTP stand-in ask Redirect before they connect.
		/// </summary>
		public static readonly Dictionary<string, string> redirects = new Dictionary<string, string>();

		public static string Redirect(string url)
		{
			var uri = new Uri(url);
			string to;
			return redirects.TryGetValue(uri.Host, out to) ? "http://" + to + uri.PathAndQuery : url;
		}

		/// <summary>
		/// The certificate of the server stand-in, which the phone trusts beside the usual roots, as
		/// a test device trusts its test server's; the HTTP stand-in asks Trusts of each server's.
		/// </summary>
		public static System.Security.Cryptography.X509Certificates.X509Certificate2 trustedCertificate;

		public static bool Trusts(System.Net.Http.HttpRequestMessage message, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
		{
			return errors == System.Net.Security.SslPolicyErrors.None || (certificate != null && trustedCertificate != null && certificate.Thumbprint == trustedCertificate.Thumbprint);
		}

		static readonly List<System.Threading.Tasks.Task> io = new List<System.Threading.Tasks.Task>();

		/// <summary>
		/// Network work in flight (the HTTP and WWW stand-ins): the next frame waits for it, so
		/// that game time does not run on while a request travels and runs repeat frame by frame.
		/// </summary>
		public static void AwaitIO(System.Threading.Tasks.Task task)
		{
			lock (io) io.Add(task);
		}

		static int idleWorkers = int.MaxValue;

		/// <summary>Worker threads of the pool in use (the game parses answers on them).</summary>
		static int BusyWorkers()
		{
			int max, available, io2;
			System.Threading.ThreadPool.GetMaxThreads(out max, out io2);
			System.Threading.ThreadPool.GetAvailableThreads(out available, out io2);
			// The frame's own thread is not counted: a test may run its frames on a pool thread.
			return max - available - (System.Threading.Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
		}

		/// <summary>
		/// Waits for the network and for work the game handed to the thread pool, so that a frame
		/// sees the same state however fast this machine is.
		/// </summary>
		static void AwaitBackground()
		{
			System.Threading.Tasks.Task[] waiting;
			lock (io) { waiting = io.ToArray(); io.Clear(); }
			if (waiting.Length > 0) System.Threading.Tasks.Task.WaitAll(waiting);
			var watch = System.Diagnostics.Stopwatch.StartNew();
			int busy = BusyWorkers();
			while ((busy > idleWorkers || System.Threading.ThreadPool.PendingWorkItemCount > 0) && watch.ElapsedMilliseconds < 60000)
			{
				System.Threading.Thread.Sleep(1);
				busy = BusyWorkers();
				// Workers busy for seconds with nothing queued are not the game's answers being
				// parsed but another's that stay (a test runner's): they count as idle from now on.
				if (System.Threading.ThreadPool.PendingWorkItemCount == 0 && watch.ElapsedMilliseconds > 5000)
					idleWorkers = busy;
			}
			idleWorkers = Math.Min(idleWorkers, busy);
		}

		public static void Step()
		{
			AwaitBackground();
			Time.Advance(frameTime);
			inFrame = true;
			try
			{
				foreach (MonoBehaviour mb in Behaviours())
					if (Running(mb) && !mb.started)
					{
						mb.started = true;
						object r = Call(mb, "Start");
						if (r is IEnumerator routine) StartCoroutine(mb, routine, "Start");
					}
				foreach (MonoBehaviour mb in Behaviours())
					if (Running(mb) && mb.started) Call(mb, "Update");
				RunTimers();
				foreach (Coroutine c in running.ToArray())
					if (!c.done && !c.endOfFrame && c.Ready()) c.Advance();
				foreach (MonoBehaviour mb in Behaviours())
					if (Running(mb) && mb.started) Call(mb, "LateUpdate");
				foreach (MonoBehaviour mb in Behaviours())
					if (Running(mb) && mb.started) Call(mb, "OnGUI");
				foreach (Coroutine c in running.ToArray())
					if (!c.done && c.endOfFrame) { c.endOfFrame = false; c.Advance(); }
				running.RemoveAll(c => c.done);
				FlushDestroyed();
			}
			finally { inFrame = false; }
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void RequestLevel(string name)
		{
			if (inFrame) pendingLevel = name;
			else LoadScene(name);
		}

		/// <summary>Destroys what Destroy() marked, as Unity does at the end of the frame.</summary>
		public static void FlushDestroyed()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		static bool Running(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.enabledValue && mb.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.isAsset) yield return go;
		}

		// ---- components and their life cycle ----

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform) && !type.ContainsGenericParameters;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (!CanAdd(type)) throw new ArgumentException("Can't add component of type " + type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectValue = go;
			go.components.Add(c);
			if (go.placeholder)
			{
				if (building) { pendingFill.Add(c); return c; }
				Fill(c);
			}
			if (!building) Refresh(go, c);
			return c;
		}

		/// <summary>After an active or enabled change: Awake, OnEnable and OnDisable as Unity runs them.</summary>
		internal static void Refresh(GameObject go) { Refresh(go, null); }

		static void Refresh(GameObject go, Component only)
		{
			if (building || go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (only != null && c != only) continue;
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (active && !mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake");
					if (mb.destroyed || go.destroyed) continue;
				}
				bool run = mb.awoken && active && mb.enabledValue && go.activeInHierarchy;
				if (run && !mb.enableCalled)
				{
					mb.enableCalled = true;
					Call(mb, "OnEnable");
				}
				else if (!run && mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
				}
				if (!go.activeInHierarchy) StopCoroutines(mb);
			}
			if (only != null) return;
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject, null);
		}

		internal static void SetEnabledState(MonoBehaviour mb, bool enabled) { Refresh(mb.gameObject, mb); }

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.parentValue?.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				depth.Remove(go);
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject?.components.Remove(comp);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
				if (mb.awoken) Call(mb, "OnDestroy");
				StopCoroutines(mb);
				timers.RemoveAll(t => t.owner == mb);
			}
			c.destroyed = true;
		}

		// ---- placeholders ----

		internal static GameObject MakeChild(GameObject parent, string name)
		{
			bool was = filling;
			filling = true;
			GameObject child;
			try { child = new GameObject(name); }
			finally { filling = was; }
			child.placeholder = true;
			child.isAsset = parent.isAsset;
			child.explicitlyBuilt = false;
			child.transform.parentValue = parent.transform;
			parent.transform.children.Add(child.transform);
			int d;
			depth.TryGetValue(parent, out d);
			depth[child] = d + 1;
			if (!building && !child.isAsset) Refresh(child);
			return child;
		}

		/// <summary>
		/// A blank child as a scene or prefab holds one (for builders that set what the code
		/// indexes); unlike what a builder makes itself, it never stands in for a field of its type
		/// elsewhere.
		/// </summary>
		public static GameObject MakePlaceholder(GameObject parent, string name)
		{
			return MakeChild(parent, name);
		}

		internal static GameObject SceneFallback(string name, string tag)
		{
			if (loadedLevelName.Length == 0) return null;
			string last = name.Substring(name.LastIndexOf('/') + 1);
			var go = new GameObject(last) { placeholder = true };
			if (tag != null) go.tag = tag;
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (f.Name.Contains("<")) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>
		/// Fills the null serialized fields of a component on a scene or prefab placeholder, as if Unity
		/// had deserialised them: objects get blank children, collections come empty, strings empty.
		/// </summary>
		static void Fill(Component c)
		{
			GameObject go = c.gameObject;
			int d;
			depth.TryGetValue(go, out d);
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object current = f.GetValue(c);
					if (current != null)
					{
						FillSet(current, go, d, 1);
						continue;
					}
					object value = Blank(f.FieldType, f.Name, go, d, 0);
					if (value != null) f.SetValue(c, value);
				}
		}

		static bool SerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>
		/// A [Serializable] value the scene set already (or each one of a row of them) still gets
		/// its empty parts, and so do the values set within it.
		/// </summary>
		static void FillSet(object value, GameObject owner, int d, int nesting)
		{
			if (SerializableClass(value.GetType())) FillFields(value, owner, d, nesting);
			else if (value is IList row)
				foreach (object element in row)
					if (element != null && SerializableClass(element.GetType())) FillFields(element, owner, d, nesting);
		}

		static void FillFields(object o, GameObject owner, int d, int nesting)
		{
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!Serialized(f)) continue;
				object v = f.GetValue(o);
				if (v != null)
				{
					if (nesting < 3 && !(v is Object)) FillSet(v, owner, d, nesting + 1);
					continue;
				}
				v = Blank(f.FieldType, f.Name, owner, d, nesting + 1);
				if (v != null) f.SetValue(o, v);
			}
		}

		static object Blank(Type type, string fieldName, GameObject owner, int d, int nesting)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
				return d < placeholderDepth ? MakeChild(owner, fieldName) : null;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (typeof(MonoBehaviour).IsAssignableFrom(type))
					foreach (GameObject other in objects)
						if (other.explicitlyBuilt && !other.destroyed && !other.isAsset)
							foreach (Component existing in other.components)
								if (type.IsInstanceOfType(existing)) return existing;
				if (!CanAdd(type) && type != typeof(Transform)) return null;
				if (d >= placeholderDepth) return null;
				GameObject child = MakeChild(owner, fieldName);
				if (type == typeof(Transform)) return child.transform;
				return AddComponent(child, type);
			}
			if (typeof(Object).IsAssignableFrom(type))
				return type.IsAbstract ? null : Activator.CreateInstance(type, true);
			if (nesting < 2 && SerializableClass(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(type);
				FillFields(o, owner, d, nesting);
				return o;
			}
			return null;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
			if (!building) Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			bool was = filling;
			filling = true;
			GameObject copy;
			try { copy = new GameObject(source.name); }
			finally { filling = was; }
			copy.placeholder = source.placeholder;
			copy.isAsset = false;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			int d;
			if (depth.TryGetValue(source, out d)) depth[copy] = d;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (parent != null) { copy.transform.parentValue = parent; parent.children.Add(copy.transform); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)c.ShallowCopy();
				cc.gameObjectValue = copy;
				if (cc is Behaviour b) { b.awoken = b.started = b.enableCalled = false; }
				if (cc is MonoBehaviour mb) mb.ResetCoroutines();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				if (!child.gameObject.destroyed) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				RemapFields(c, t, map, 0);
		}

		static void RemapFields(object o, Type t, Dictionary<Object, Object> map, int nesting)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
				object v = f.GetValue(o);
				if (v != null) f.SetValue(o, RemapValue(v, map, nesting));
			}
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// A field's value in the copy: an object of the copied tree becomes its copy; arrays and
		/// lists are copied with their elements so; a [Serializable] class is copied with its own
		/// fields so, as Unity copies what it serialized.
		/// </summary>
		static object RemapValue(object v, Dictionary<Object, Object> map, int nesting)
		{
			Object m;
			if (v is Object o)
				return map.TryGetValue(o, out m) ? m : o;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++)
					if (copy.GetValue(i) != null) copy.SetValue(RemapValue(copy.GetValue(i), map, nesting), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					copy.Add(e == null ? null : RemapValue(e, map, nesting));
				return copy;
			}
			if (nesting < 3 && SerializableClass(v.GetType()))
			{
				object copy = memberwiseClone.Invoke(v, null);
				for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
					RemapFields(copy, t, map, nesting + 1);
				return copy;
			}
			return v;
		}

		// ---- calling game code by name ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) { found = m; break; }
			methods[key] = found;
			return found;
		}

		static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			return m == null ? null : Invoke(mb, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			catch (ArgumentException e) { Report(e); }
			return null;
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}

		/// <summary>
		/// SendMessage's call: a method of that name with no argument or one the value fits; one
		/// that returns an IEnumerator runs as a coroutine.
		/// </summary>
		internal static bool CallByName(MonoBehaviour mb, string name, object value, bool any)
		{
			MethodInfo one = FindMethod(mb.GetType(), name, 1);
			MethodInfo none = FindMethod(mb.GetType(), name, 0);
			object result;
			if (one != null && (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value) || none == null))
				result = Invoke(mb, one, new[] { Convert(value, one.GetParameters()[0].ParameterType) });
			else if (none != null)
				result = Invoke(mb, none, null);
			else
				return false;
			if (result is IEnumerator)
				mb.StartCoroutine((IEnumerator)result);
			return true;
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			try { return System.Convert.ChangeType(value, type); }
			catch (Exception) { return value; }
		}

		// ---- coroutines and timers ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			var c = new Coroutine(owner, routine, methodName);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			owner.coroutines.Add(c);
			running.Add(c);
			c.Advance();
			return c;
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in mb.coroutines.ToArray()) c.Stop();
		}

		internal static void Forget(Coroutine c) { running.Remove(c); }

		/// <summary>Runs the action after that much game time (what a scene's animation event would call).</summary>
		public static void Schedule(float delay, Action action)
		{
			timers.Add(new Timer { action = action, due = Time.time + delay, rate = -1f });
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float rate)
		{
			timers.Add(new Timer { owner = mb, method = method, due = Time.time + delay, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			timers.RemoveAll(t => t.owner == mb && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return timers.Exists(t => t.owner == mb && (method == null || t.method == method));
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (t.due > Time.time + 1e-5f || !timers.Contains(t)) continue;
				if (t.rate > 0f) t.due += t.rate;
				else timers.Remove(t);
				if (t.action != null) { try { t.action(); } catch (Exception e) { Report(e); } continue; }
				if (t.owner.destroyed) { timers.Remove(t); continue; }
				if (!t.owner.gameObject.activeInHierarchy && t.rate <= 0f) continue;
				MethodInfo m = FindMethod(t.owner.GetType(), t.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
				else Invoke(t.owner, m, null);
			}
		}
	}
}
