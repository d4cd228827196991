using UnityEngine;

/// <summary>
/// Slides its slider from one value to another over a time, after a delay; with wrap, going past
/// the end (a level up) starts again from zero, and the scene's eventReceiver is told
/// callWhenWrapped.
/// </summary>
public class CommonSliderEffect : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenWrapped;

	UISlider slider;
	float from, to, duration, startAt;
	bool crossing, crossed, sliding;

	public void StartSliding(float start, float target, float time, float delay, bool wrapOver)
	{
		slider = GetComponent<UISlider>();
		from = start;
		crossing = wrapOver && target < start;
		crossed = false;
		to = crossing ? target + 1f : target;
		duration = time;
		startAt = Time.time + delay;
		sliding = true;
		slider.sliderValue = from;
	}

	void Update()
	{
		if (!sliding || Time.time < startAt)
			return;
		float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startAt) / duration);
		float value = from + (to - from) * t;
		if (crossing && value >= 1f)
		{
			crossing = false;
			crossed = true;
			if (eventReceiver != null)
				eventReceiver.SendMessage(callWhenWrapped, SendMessageOptions.DontRequireReceiver);
		}
		slider.sliderValue = crossed ? value - 1f : Mathf.Min(value, 1f);
		if (t >= 1f)
			sliding = false;
	}
}
