// Stand-in for the Unity engine (UnityEngine): assets, sound, animation, particles, cameras and
// colliders. Not Unity's code. Nothing is drawn or heard: each part keeps the state its callers set
// and read (what is playing, which clip, for how long); a clip ends after its length.
// Resources.Load and asset bundles hand out blank placeholders, since no scene or asset is shipped;
// only a text the game ships under Resources/ (its language file) loads as a TextAsset with its text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	/// <summary>A pixel buffer, rows bottom-up as Unity keeps them; LoadImage decodes PNG and JPG with StbImageSharp.</summary>
	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public Color[] GetPixels() { return Array.ConvertAll(pixels, c => (Color)c); }
		public void SetPixels(Color[] colors) { pixels = Array.ConvertAll(colors, c => (Color32)c); }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		/// <summary>
		/// Both Apply overloads do nothing here, while Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		public void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
		}

		/// <summary>
		/// If decoding fails, this stub leaves the texture as it was and returns false; Unity
		/// instead replaces the texture with a small error image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult image;
			try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			width = image.Width;
			height = image.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			return true;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; set; } = "";
		public byte[] bytes { get; set; } = new byte[0];
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	/// <summary>Keeps what plays and for how long; a clip stops after its length unless it loops.</summary>
	public class AudioSource : Behaviour
	{
		float startedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || clip == null) return false;
				if (loop) return true;
				return Time.time - startedAt < clip.length;
			}
		}

		public void Play() { startedAt = Time.time; }
		/// <summary>
		/// The delay is ignored and play starts at once; Unity waits that many samples first.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { startedAt = -1f; }
		/// <summary>
		/// Pause forgets the position just as Stop does, unlike Unity, where UnPause resumes from
		/// where it paused.
		/// </summary>
		public void Pause() { startedAt = -1f; }

		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }

		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c != null) PlayerLoop.sounds.Add(c.name);
		}

		public static void PlayClipAtPoint(AudioClip c, Vector3 position)
		{
			if (c != null) PlayerLoop.sounds.Add(c.name);
		}

		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { PlayClipAtPoint(c, position); }
	}

	public static partial class PlayerLoop
	{
		/// <summary>Names of the one-shot sounds played, for the host's show and the tests.</summary>
		public static readonly List<string> sounds = new List<string>();
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	/// <summary>Keeps the clip that plays; it ends after its length (one second unless set).</summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		float startedAt;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (playing == null) return false;
				AnimationState s = this[playing];
				return s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || Time.time - startedAt < s.length / Math.Max(0.0001f, Math.Abs(s.speed));
			}
		}

		public bool IsPlaying(string name) { return playing == name && isPlaying; }

		/// <summary>
		/// With no clip set, this plays the name "default" and returns true; Unity returns false
		/// when there is no default clip.
		/// </summary>
		public bool Play() { return Play(clip != null ? clip.name : "default"); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name, PlayMode mode) { return Play(name); }

		/// <summary>
		/// This always returns true, while Unity returns false for a name that has no clip.
		/// </summary>
		public bool Play(string name)
		{
			playing = name;
			startedAt = Time.time;
			this[name].enabled = true;
			return true;
		}

		/// <summary>
		/// There is no fade here: the named clip takes over at once.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Rewind() { startedAt = Time.time; }
		public void Rewind(string name) { if (playing == name) startedAt = Time.time; }
		public void Sample() { }
	}

	/// <summary>Keeps whether it plays; nothing is emitted.</summary>
	public class ParticleSystem : Component
	{
		bool playing;

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get; private set; }
		public bool loop { get; set; }
		public float duration { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;

		public void Play() { playing = true; isPaused = false; }
		public void Play(bool withChildren) { Play(); }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { Stop(); }
		public void Pause() { playing = false; isPaused = true; }
		public void Pause(bool withChildren) { Pause(); }
		public void Clear() { }
		public void Emit(int count) { }
	}

	/// <summary>No rendering: screen and world points map one to one (x, y), with the camera's position as offset.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any camera found is returned here, while Unity returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		public float orthographicSize { get; set; } = 1f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(p.x - c.x, p.y - c.y, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(p.x + c.x, p.y + c.y, p.z + c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode mode) { }
	}

	/// <summary>Blank placeholder prefabs and assets: one per path, of the type asked for.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>
		/// Untyped, the blank asset is of the kind the project keeps in that folder: sounds under
		/// Sound/, prefabs elsewhere.
		/// </summary>
		public static Object Load(string path) { return Load(path, path.StartsWith("Sound/") ? typeof(AudioClip) : typeof(GameObject)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// This never gives null, unlike Unity, which returns null for a path that holds no asset.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			o = Shipped(path, type) ?? PlayerLoop.BlankAsset(path, type);
			loaded[key] = o;
			return o;
		}

		/// <summary>A text asset shipped beside the program under Resources/ (as Unity's Assets/Resources), or null.</summary>
		static Object Shipped(string path, Type type)
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (type != typeof(TextAsset) || !System.IO.File.Exists(file)) return null;
			return new TextAsset { name = path, text = System.IO.File.ReadAllText(file), bytes = System.IO.File.ReadAllBytes(file) };
		}

		/// <summary>
		/// This gives null, while Unity returns an AsyncOperation that callers can wait on.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return null; }
	}

	public static partial class PlayerLoop
	{
		internal static Object BlankAsset(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(name, true) { placeholder = true };
			if (typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new GameObject(name, true) { placeholder = true };
				return prefab.GetComponent(type);
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}

	/// <summary>A bundle of blank placeholder assets, loaded by name.</summary>
	public class AssetBundle : Object
	{
		public Object mainAsset { get { return Load(name); } }
		public Object Load(string assetName) { return Load(assetName, typeof(GameObject)); }
		public Object Load(string assetName, Type type) { return PlayerLoop.BlankAsset(assetName, type); }
		public Object LoadAsset(string assetName, Type type) { return Load(assetName, type); }
		public T LoadAsset<T>(string assetName) where T : Object { return (T)Load(assetName, typeof(T)); }
		/// <summary>
		/// This is true for every name, while Unity's is true only for assets in the bundle.
		/// </summary>
		public bool Contains(string assetName) { return true; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version) { return false; }
		public static bool CleanCache() { return true; }
	}
}
