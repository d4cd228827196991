using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One monster of the monster book's grid: its card.
/// </summary>
public class MonsterGridViewItem : MonoBehaviour
{
	public MonsterCard Card;

	public MonsterCollectionData MonsterCollectionData
	{
		get { return Card.MonsterCollectionData; }
		set { Card.MonsterCollectionData = value; }
	}

	public SimpleMonster SimpleMonster
	{
		get { return Card.SimpleMonster; }
	}
}
