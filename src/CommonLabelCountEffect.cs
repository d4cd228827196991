using UnityEngine;

/// <summary>
/// Counts the number on its label from one value to another over a time, after a delay.
/// The scene's eventReceiver is told callWhenFinished when the count ends.
/// </summary>
public class CommonLabelCountEffect : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;

	UILabel label;
	bool comma;
	float from, to, duration, startAt;
	bool counting;

	public void StartLabelCounting(bool withComma, float target, float start, float time, float delay = 0f)
	{
		label = GetComponent<UILabel>();
		comma = withComma;
		from = start;
		to = target;
		duration = time;
		startAt = Time.time + delay;
		counting = true;
		Show(from);
	}

	void Update()
	{
		if (!counting || Time.time < startAt)
			return;
		float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startAt) / duration);
		Show(from + (to - from) * t);
		if (t >= 1f)
		{
			counting = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Show(float value)
	{
		int shown = Mathf.RoundToInt(value);
		if (label != null)
			label.text = comma ? shown.ToString("N0") : shown.ToString();
	}
}
