using UnityEngine;

/// <summary>
/// Slides its slider from one value to another over a time, after a delay; with wrap, going past
/// the end (a level up) starts again from zero.
/// </summary>
public class CommonSliderEffect : MonoBehaviour
{
	UISlider slider;
	float from, to, duration, startAt;
	bool wrap, sliding;

	public void StartSliding(float start, float target, float time, float delay, bool wrapOver)
	{
		slider = GetComponent<UISlider>();
		from = start;
		to = wrapOver && target < start ? target + 1f : target;
		duration = time;
		startAt = Time.time + delay;
		wrap = wrapOver;
		sliding = true;
		slider.sliderValue = from;
	}

	void Update()
	{
		if (!sliding || Time.time < startAt)
			return;
		float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startAt) / duration);
		float value = from + (to - from) * t;
		slider.sliderValue = wrap && value > 1f ? value - 1f : Mathf.Min(value, 1f);
		if (t >= 1f)
			sliding = false;
	}
}
