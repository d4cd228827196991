using UnityEngine;

/// <summary>
/// Takes every missile out of the air (a deck change clears the field).
/// </summary>
public class MissileManager : MonoBehaviour
{
	public MonsterMoveManager monsterMoveManager;

	public void RemoveMissiles()
	{
		foreach (GameObject m in monsterMoveManager.monsterMissileList) m.SetActive(false);
		foreach (GameObject m in monsterMoveManager.playerMissileList) m.SetActive(false);
	}
}
