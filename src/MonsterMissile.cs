using UnityEngine;

/// <summary>
/// The monster's missile flying at a defence pad: it reaches the pad after its flight time, unless
/// it is stopped first (the pad broke). The hit itself is the pad's to call (MonsterMoveManager).
/// </summary>
public class MonsterMissile : MonoBehaviour
{
	public Vector3 target;
	public float flightTime;
	public float flown;
	public bool paused;

	public void Fire(Vector3 targetScreenPos, float time)
	{
		target = targetScreenPos;
		flightTime = time;
		flown = 0f;
		paused = false;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (paused)
			return;
		flown += Time.deltaTime;
		if (flown >= flightTime)
			Stop();
	}

	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	public void Stop()
	{
		gameObject.SetActive(false);
	}
}
