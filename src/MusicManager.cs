/*
 * Keeps one music object alive across scene loads. When another one loads with a different
 * musicName, it replaces the current instance; with the same name, the current instance stays and
 * the newcomer is destroyed. Background music is switched through the static SetBGM from the bgm
 * setting, and one-shot effects play through PlaySoundOneShot while the sfx setting is on.
 */
using System.Collections;
using Zenrilin.Support;
using UnityEngine;

//This is a persistent singleton game manager
[AddComponentMenu ("Scripts/Music Manager")]
public class MusicManager : MonoBehaviour {
	public string musicName;

	private static MusicManager instance = null;
	private void Awake() {
		if(instance!= null && instance != this)
		{
			if(instance.musicName != musicName)
			{
				Destroy(instance.gameObject);
				instance = this;
			}
			else 
			{
				Destroy(gameObject);
			}
		}
		else
		{
			instance = this;
		}
		// This still runs on an object just passed to Destroy, because Unity destroys it at the
		// end of the frame.
		SetBGM(Constant.Configuration("bgm"));
		DontDestroyOnLoad (gameObject);
	}

	public static MusicManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Does nothing without an instance or without an AudioSource on it. Playback starts or stops
	/// only when the state differs, and volume becomes 0.6 when enabled and 0 otherwise.
	/// </summary>
	public static void SetBGM(bool enabled)
	{
		if(instance == null)
			return;

		var audio = instance.gameObject.GetComponent<AudioSource>();
		if(audio == null)
			return;

		audio.playOnAwake = false;
		if(audio.isPlaying && !enabled)
		{
			audio.Stop();
		}
		else if(!audio.isPlaying && enabled)
		{
			audio.Play();
		}
		audio.volume = (enabled) ? 0.6f : 0f;
	}

	public void playOneShot(AudioClip clip)
	{
		if (Constant.Configuration("sfx"))
		{
			StartCoroutine(PlaySound(clip));
		}
	}

	/// <summary>
	/// Each clip gets its own temporary AudioSource, checked once per frame and removed when
	/// playback ends, so overlapping sounds do not cut each other off.
	/// </summary>
	IEnumerator PlaySound(AudioClip clip)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.Play();
		while(source.isPlaying)
		{
			yield return null;	
		}
		Destroy(source);
	}

	public static void PlaySoundOneShot(AudioClip clip)
	{
		if (instance == null)
			return;

		instance.playOneShot(clip);
	}
}
