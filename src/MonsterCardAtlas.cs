using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The monster card art: the large cards come from the card cache (MonsterCardCacheManager), the
/// small ones from the atlas built for the inventory's monsters at sign-in.
/// </summary>
public class MonsterCardAtlas : MonoBehaviour
{
	static readonly Dictionary<int, Texture2D> smallCards = new Dictionary<int, Texture2D>();

	/// <summary>Makes the small card of each monster the player holds.</summary>
	public void CreateMonsterAtlas(List<Monster> monsters)
	{
		foreach (Monster m in monsters)
			if (!smallCards.ContainsKey(m.monsterNum))
				smallCards[m.monsterNum] = new Texture2D(64, 64) { name = "S_" + m.monsterNum };
	}

	public static void LoadLargeMonsterCard(UITexture texture, SimpleMonster monster)
	{
		texture.mainTexture = MonsterCardCacheManager.GetTexture(monster.monsterNum, monster.awaken ? MonsterCardCache.CardType.AWAKEN : MonsterCardCache.CardType.NORMAL);
	}

	public static void LoadSmallMonsterCard(UITexture texture, SimpleMonster monster)
	{
		Texture2D card;
		texture.mainTexture = monster != null && smallCards.TryGetValue(monster.monsterNum, out card) ? card : null;
	}

	public static void UnloadLargeMonsterCard(UITexture texture)
	{
		texture.mainTexture = null;
	}

	public static void UnloadSmallMonsterCard(UITexture texture)
	{
		texture.mainTexture = null;
	}
}
