using System;
using UnityEngine;

/// <summary>
/// Zooms an item of a scrolled list when it comes to the center, and tells onCenter. A tap brings
/// it there.
/// </summary>
public class CenterZoom : MonoBehaviour
{
	public Action<GameObject> onCenter;
	public float zoom = 1.2f;

	void OnClick()
	{
		if (!enabled)
			return;
		foreach (CenterZoom other in transform.parent.GetComponentsInChildren<CenterZoom>())
			other.transform.localScale = Vector3.one;
		transform.localScale = Vector3.one * zoom;
		if (onCenter != null)
			onCenter(gameObject);
	}
}
