using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The combat deck settings; the deck panels hand their entries over as a
/// CacheOriginalCombatDeck, the monsters by slot.
/// </summary>
public class CombatDeckSettingPanel : MonoBehaviour
{
	public class CacheOriginalCombatDeck
	{
		public Dictionary<int, Monster> monsters = new Dictionary<int, Monster>();

		public void AddMonster(int slot, Monster monster)
		{
			monsters[slot] = monster;
		}
	}
}
