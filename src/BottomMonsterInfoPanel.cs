using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Under the gacha capsules: the monster of the capsule in the middle.
/// </summary>
public class BottomMonsterInfoPanel : MonoBehaviour
{
	public MonsterItem monsterItem;

	public void Show(Monster monster)
	{
		gameObject.SetActive(true);
		monsterItem.Monster = monster;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
