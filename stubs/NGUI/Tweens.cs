// Stand-in for the NGUI kit: tweens and the spring. Not NGUI's code. A tween moves its value from
// `from` to `to` over `duration` on the frame loop, then disables itself and calls its finished
// callbacks (onFinished, then eventReceiver.callWhenFinished).
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public delegate void OnFinished(UITweener tween);

	/// <summary>
	/// Nothing reads this here, so every tween moves linearly; NGUI shapes the factor by the chosen
	/// easing method before sampling.
	/// </summary>
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	/// <summary>
	/// Not read here; in NGUI it picks which tweens a UIPlayTween starts.
	/// </summary>
	public int tweenGroup;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished = "";
	public OnFinished onFinished;

	float factorValue;
	float direction = 1f;
	float startAt = -1f;

	public float factor { get { return factorValue; } }
	public float amountPerDelta { get { return duration > 0f ? 1f / duration : 1000f; } }

	void Start() { Update(); }

	void Update()
	{
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (startAt < 0f) startAt = now + delay;
		if (now < startAt) return;
		factorValue += amountPerDelta * delta * direction;
		if (style == Style.Loop && factorValue > 1f) factorValue -= Mathf.Floor(factorValue);
		else if (style == Style.PingPong && (factorValue > 1f || factorValue < 0f))
		{
			factorValue = factorValue > 1f ? 2f - factorValue : -factorValue;
			direction = -direction;
		}
		bool finished = style == Style.Once && (factorValue > 1f || factorValue < 0f);
		factorValue = Mathf.Clamp01(factorValue);
		Sample(factorValue, finished);
		if (!finished) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	void OnDisable() { startAt = -1f; }

	public void Sample(float f, bool isFinished) { OnUpdate(f, isFinished); }

	protected abstract void OnUpdate(float f, bool isFinished);

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		startAt = -1f;
		enabled = true;
	}

	public void Play() { Play(true); }

	public void Toggle()
	{
		direction = -direction;
		enabled = true;
	}

	public void Reset()
	{
		factorValue = direction > 0f ? 0f : 1f;
		startAt = -1f;
		Sample(factorValue, false);
	}

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.factorValue = 0f;
		tween.direction = 1f;
		tween.style = Style.Once;
		tween.delay = 0f;
		tween.startAt = -1f;
		tween.eventReceiver = null;
		tween.callWhenFinished = "";
		tween.onFinished = null;
		tween.enabled = true;
		if (duration <= 0f)
		{
			tween.Sample(1f, true);
			tween.enabled = false;
		}
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float f, bool isFinished) { position = from * (1f - f) + to * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		Vector3 start = go.transform.localPosition;
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = start;
		t.to = pos;
		if (duration <= 0f) t.position = pos;
		return t;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float f, bool isFinished) { scale = from * (1f - f) + to * f; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		Vector3 start = go.transform.localScale;
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = start;
		t.to = scale;
		if (duration <= 0f) t.scale = scale;
		return t;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float f, bool isFinished) { rotation = Quaternion.Euler(from * (1f - f) + to * f); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		Vector3 start = go.transform.localEulerAngles;
		TweenRotation t = Begin<TweenRotation>(go, duration);
		t.from = start;
		t.to = rot.eulerAngles;
		if (duration <= 0f) t.rotation = rot;
		return t;
	}
}

/// <summary>Fades the alpha of the widgets on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.alpha : 1f;
		}
		set
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value;
		}
	}

	protected override void OnUpdate(float f, bool isFinished) { alpha = Mathf.Lerp(from, to, f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.alpha;
		t.to = alpha;
		if (duration <= 0f) t.alpha = alpha;
		return t;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a UIWidget on the object takes the colour here; NGUI's TweenColor also colours a
	/// renderer's material or a light on the object.
	/// </summary>
	public Color color
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float f, bool isFinished) { color = Color.Lerp(from, to, f); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		t.from = t.color;
		t.to = color;
		if (duration <= 0f) t.color = color;
		return t;
	}
}

/// <summary>Moves its object to a target a fraction of the way each frame, then calls onFinished.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public GameObject eventReceiver;
	public string callWhenFinished = "";
	public OnFinished onFinished;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 current = worldSpace ? transform.position : transform.localPosition;
		// Each frame closes strength × delta of the remaining gap, clamped to all of it: strength
		// 10 at 60 frames a second closes about a sixth. NGUI eases with a spring step that does
		// not depend on the frame rate.
		Vector3 next = Vector3.Lerp(current, target, Mathf.Clamp01(strength * delta));
		// A fixed 0.01 ends the spring here, where NGUI stops within a threshold scaled from the
		// starting distance.
		bool done = (next - target).magnitude < 0.01f;
		if (done) next = target;
		if (worldSpace) transform.position = next;
		else transform.localPosition = next;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
