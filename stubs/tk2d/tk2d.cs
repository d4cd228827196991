// Stand-in for the tk2d sprite kit: sprites and the sprite animator. Not tk2d's code; only the
// members the game calls. Nothing is drawn. A clip runs its frames at its fps on the frame loop;
// a clip that does not loop calls AnimationCompleted when its frames have run. No animation
// library ships, so a clip asked for by name is a blank one of 15 frames at 30 fps.
using System;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public int spriteId;
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Once;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[15];

	public float Duration { get { return frames.Length / fps; } }
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name) { return Array.Find(clips, c => c.name == name); }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int spriteId;
	public string CurrentSpriteName { get; private set; } = "";

	/// <summary>
	/// Only records the name in this stub; tk2d also looks the name up in the sprite collection and
	/// changes spriteId.
	/// </summary>
	public void SetSprite(string spriteName) { CurrentSpriteName = spriteName; }
	public void SetSprite(int id) { spriteId = id; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	/// <summary>
	/// Never invoked in this stub; tk2d calls it when playback reaches a frame that carries an
	/// event.
	/// </summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip current;
	float clipTime;
	bool paused, playing;
	float fps;

	public tk2dSpriteAnimationClip CurrentClip { get { return current; } }
	public bool Playing { get { return playing; } }
	public bool Paused { get { return paused; } }
	public int CurrentFrame { get { return current == null ? 0 : Math.Min(current.frames.Length - 1, (int)(clipTime * fps)); } }

	public float ClipFps
	{
		get { return fps; }
		set { fps = value > 0f ? value : fps; }
	}

	public tk2dSpriteAnimationClip DefaultClip
	{
		get { return Library != null && DefaultClipId < Library.clips.Length ? Library.clips[DefaultClipId] : null; }
	}

	void Start()
	{
		if (playAutomatically && DefaultClip != null) Play(DefaultClip);
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
		return clip ?? new tk2dSpriteAnimationClip { name = name };
	}

	public bool IsPlaying(string name) { return playing && current != null && current.name == name; }
	public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && current == clip; }

	public void Play() { Play(current ?? DefaultClip ?? GetClipByName("default")); }
	public void Play(string name) { Play(GetClipByName(name)); }
	public void Play(tk2dSpriteAnimationClip clip) { PlayFromFrame(clip, 0); }
	public void PlayFromFrame(int frame) { PlayFromFrame(current ?? DefaultClip ?? GetClipByName("default"), frame); }
	public void PlayFromFrame(string name, int frame) { PlayFromFrame(GetClipByName(name), frame); }

	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		current = clip;
		fps = clip.fps;
		clipTime = frame / fps;
		playing = true;
		paused = false;
	}

	public void SetFrame(int frame)
	{
		if (current != null) clipTime = frame / Math.Max(0.001f, fps);
	}

	public void Stop() { playing = false; }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	void Update()
	{
		if (!playing || paused || current == null) return;
		clipTime += Time.deltaTime;
		if (current.wrapMode != tk2dSpriteAnimationClip.WrapMode.Once) return;
		if (clipTime * fps < current.frames.Length) return;
		playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, current);
	}
}
