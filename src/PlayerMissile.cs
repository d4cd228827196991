using UnityEngine;

/// <summary>
/// The player's missile from a broken offence pad to the monster: when it lands, the monster takes
/// the player's damage (critical when the pad was).
/// </summary>
public class PlayerMissile : MonoBehaviour
{
	public const float FLIGHT_TIME = 0.3f;

	public Vector3 origin;
	public bool critical;
	public bool paused;
	float flown;
	CombatPlayManager gameManager;

	public void FireFromPadPosition(Vector3 padScreenPos, bool isCritical, CombatPlayManager manager)
	{
		origin = padScreenPos;
		critical = isCritical;
		gameManager = manager;
		flown = 0f;
		paused = false;
		gameObject.SetActive(true);
	}

	/// <summary>The tutorial's missile: it only flies; the tutorial deals its own damage.</summary>
	public void FireFromPadPositionTutorial(Vector3 padScreenPos)
	{
		FireFromPadPosition(padScreenPos, false, null);
	}

	void Update()
	{
		if (paused)
			return;
		flown += Time.deltaTime;
		if (flown < FLIGHT_TIME)
			return;
		gameObject.SetActive(false);
		if (gameManager != null)
			gameManager.DamageToEnemy(critical);
	}

	public void Pause() { paused = true; }
	public void Resume() { paused = false; }
}
