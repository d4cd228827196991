// Stand-in for the NGUI kit: NGUITools and Localization. Not NGUI's code. Localization reads the
// game's language file (Resources/English.txt, "KEY = text" lines) and answers a key it lacks with
// the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject("GameObject");
		Attach(go, parent);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(go, parent);
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject go, GameObject parent)
	{
		if (parent == null) return;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform) child.gameObject.SetActive(state);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj) { Object.DestroyImmediate(obj); }

	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
	public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	/// <summary>Records the clip (PlayerLoop.sounds); nothing is heard.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		// Always returns null here, even after recording the clip; NGUI's PlaySound returns the
		// AudioSource that played it.
		if (clip == null || volume * soundVolume <= 0.01f) return null;
		PlayerLoop.sounds.Add(clip.name);
		return null;
	}

	public static int RandomRange(int min, int max) { return min == max ? min : Random.Range(min, max + 1); }

	public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }

	/// <summary>
	/// Does nothing here; NGUI's MarkParentAsChanged tells the widgets under the object that their
	/// parent changed.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }

	public static void Broadcast(string funcName) { Broadcast(funcName, null); }

	public static void Broadcast(string funcName, object param)
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) go.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The text without NGUI's colour tags ([rrggbb] and [-]).</summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return "";
		var sb = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; i++)
			if (!System.Uri.IsHexDigit(s[i])) return false;
		return true;
	}
}

public class Localization
{
	static Localization mInstance;
	readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance { get { return mInstance ?? (mInstance = new Localization((TextAsset)Resources.Load("English", typeof(TextAsset)))); } }

	Localization(TextAsset language)
	{
		foreach (string line in language.text.Split('\n'))
		{
			int equals = line.IndexOf('=');
			if (equals > 0 && !line.StartsWith("//"))
				mDictionary[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
		}
	}

	public string Get(string key)
	{
		string text;
		return key != null && mDictionary.TryGetValue(key, out text) ? text : key;
	}

	public static string Localize(string key) { return instance.Get(key); }
}
