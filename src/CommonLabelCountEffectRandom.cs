using UnityEngine;

/// <summary>
/// Shows random numbers on its label, with a prefix and a suffix, for a time after a delay, then
/// the value itself with the given decimals.
/// The scene's eventReceiver is told callWhenFinished when the count ends.
/// </summary>
public class CommonLabelCountEffectRandom : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;

	UILabel label;
	int decimals;
	string prefix, suffix;
	float value, startAt, endAt;
	bool counting;

	public void StartLabelCounting(int decimalCount, string before, float target, string after, float delay, float time)
	{
		label = GetComponent<UILabel>();
		decimals = decimalCount;
		prefix = before;
		suffix = after;
		value = target;
		startAt = Time.time + delay;
		endAt = startAt + time;
		counting = true;
	}

	void Update()
	{
		if (!counting || Time.time < startAt)
			return;
		bool done = Time.time >= endAt;
		float shown = done ? value : Random.Range(0f, Mathf.Max(1f, value * 2f));
		if (label != null)
			label.text = prefix + shown.ToString("F" + decimals) + suffix;
		if (done)
		{
			counting = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}
}
