using UnityEngine;

/// <summary>
/// Sends a small monster from its launch point to the monster of the fight; when it arrives the
/// monster grows (the fight's nextEnemyEnter).
/// </summary>
public class MonsterLauncher : MonoBehaviour
{
	const float FLIGHT_TIME = 0.5f;

	public CombatPlayManager gameManager;

	public void NewMonsterPop(int kind)
	{
		Invoke("MonsterArrived", FLIGHT_TIME);
	}

	void MonsterArrived()
	{
		gameManager.nextEnemyEnter = true;
	}
}
