using UnityEngine;

/// <summary>
/// Shakes the fight's 3D camera around its rest position; Pause holds it there.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public Vector3 originPosition;
	public float shakeAmount = 0.05f;
	public bool paused;

	void Awake()
	{
		originPosition = transform.localPosition;
	}

	public void SetOriginPosition(Vector3 position)
	{
		originPosition = position;
		transform.localPosition = position;
	}

	public void Pause()
	{
		paused = true;
		transform.localPosition = originPosition;
	}

	public void Resume()
	{
		paused = false;
	}
}
