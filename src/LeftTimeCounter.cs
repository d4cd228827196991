using System;
using UnityEngine;

/// <summary>
/// Counts a time down on its label in real time and calls its end action when it reaches zero.
/// leftSeconds and timeLastUpdated tell where it is, so a later screen can go on from there
/// (InitSync).
/// </summary>
public class LeftTimeCounter : MonoBehaviour
{
	public UILabel label;

	public float leftSeconds;
	public float timeLastUpdated;

	Action<float> onTick;
	Action onEnd;

	public void Init(float seconds, Action<float> tickAction, Action endAction)
	{
		InitSync(seconds, tickAction, endAction, Time.realtimeSinceStartup);
	}

	/// <summary>seconds were left at lastUpdated (a Time.realtimeSinceStartup).</summary>
	public void InitSync(float seconds, Action<float> tickAction, Action endAction, float lastUpdated)
	{
		leftSeconds = seconds;
		timeLastUpdated = lastUpdated;
		onTick = tickAction;
		onEnd = endAction;
		Tick();
	}

	void Update()
	{
		Tick();
	}

	void Tick()
	{
		if (onEnd == null && onTick == null && leftSeconds <= 0f)
			return;
		float now = Time.realtimeSinceStartup;
		leftSeconds = Mathf.Max(0f, leftSeconds - (now - timeLastUpdated));
		timeLastUpdated = now;
		if (label != null)
		{
			TimeSpan left = TimeSpan.FromSeconds(Mathf.CeilToInt(leftSeconds));
			label.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
		if (onTick != null)
			onTick(leftSeconds);
		if (leftSeconds > 0f)
			return;
		Action end = onEnd;
		onEnd = null;
		onTick = null;
		if (end != null)
			end();
	}
}
