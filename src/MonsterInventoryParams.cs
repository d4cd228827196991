using System.Collections.Generic;
using Zenrilin.Model;

/// <summary>
/// What the monster picker shows: monsters left out, shown but not pickable, already picked, the
/// one to focus, a tag text by playerMonsterNum, and the monsterNum or rarity it is limited to.
/// </summary>
public class MonsterInventoryParams
{
	public Monster focus;
	public List<Monster> excluded;
	public List<Monster> disabled;
	public List<Monster> selected;
	public Dictionary<long, string> tags;
	public int? monsterNum;
	public MonsterRarity? monsterRarity;
	public MonsterRarity? upgradeMonsterRarity;
}
