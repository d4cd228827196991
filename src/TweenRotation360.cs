using UnityEngine;

/// <summary>
/// Turns its object a full circle around z over the duration.
/// </summary>
public class TweenRotation360 : UITweener
{
	protected override void OnUpdate(float f, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -360f * f);
	}
}
