using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The monster list ("inventory") and the monster picker ("MonsterInventoryPanel"): the
/// inventory's monsters as cards, limited by what the mode picks (param[0], BROWSE when none) and
/// by the opener's MonsterInventoryParams (param[1]: excluded ones left out, disabled ones shown
/// but not pickable, band tags, a monsterNum or rarity). A single pick goes back to the opener
/// through GoBack(monster), a multiple pick (up to five feeds or yard workers, or a combat deck's three) through
/// GoBack(list) on OnApply; browsing opens a card's monster info.
/// </summary>
public class MonsterInventoryPanel : PanelBase
{
	public const int MaxPicks = 5;
	public const int DeckSlots = 3;

	public UIGrid grid;
	public GameObject cardPrefab;

	MonsterInventoryMode mode;
	MonsterInventoryParams options;
	readonly List<MonsterCard> cards = new List<MonsterCard>();
	readonly List<Monster> picked = new List<Monster>();

	public List<MonsterCard> Cards { get { return cards; } }

	public override void Show(params object[] param)
	{
		mode = param.Length > 0 && param[0] is MonsterInventoryMode ? (MonsterInventoryMode)param[0] : MonsterInventoryMode.BROWSE;
		options = (param.Length > 1 ? param[1] as MonsterInventoryParams : null) ?? new MonsterInventoryParams();
		picked.Clear();
		if (options.selected != null)
			picked.AddRange(options.selected);
		base.Show();
		Refresh();
	}

	public override void Restore(object param)
	{
		base.Restore(param);
		Refresh();
	}

	public override void OnSyncInventoryData(ResultModifyContainer data)
	{
		Refresh();
	}

	bool MultiplePick
	{
		get { return mode == MonsterInventoryMode.GROW_SOURCE_MULTI_SELECT || mode == MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT || mode == MonsterInventoryMode.COMBAT_DECK_SELECT || mode == MonsterInventoryMode.YARD_DECK_SELECT; }
	}

	/// <summary>Whether the mode and the opener's limits let a monster be listed.</summary>
	bool Lists(Monster m)
	{
		if (options.excluded != null && options.excluded.Exists(e => e.playerMonsterNum == m.playerMonsterNum))
			return false;
		switch (mode)
		{
			case MonsterInventoryMode.GROW_SOURCE_SINGLE_SELECT:
			case MonsterInventoryMode.GROW_SOURCE_MULTI_SELECT:
				return m.isFreeMonster;
			case MonsterInventoryMode.UPGRADE_TARGET_NORMAL:
			case MonsterInventoryMode.UPGRADE_TARGET_PREMIUM:
				return m.upgradable;
			case MonsterInventoryMode.UPGRADE_SOURCE_SINGLE_SELECT:
			case MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT:
				// A normal upgrade feeds the same monster, or one that feeds any of its rarity.
				return m.isFreeMonster && (options.monsterNum == null || m.monsterNum == options.monsterNum
					|| m.useUpgradeSource && m.rarity == options.upgradeMonsterRarity);
			case MonsterInventoryMode.MIX_SINGLE_SELECT:
				return m.mixable && m.isFreeMonster && (options.monsterRarity == null || m.rarity == options.monsterRarity);
			case MonsterInventoryMode.YARD_DECK_SELECT:
				return !m.isCombatMonster;
		}
		return true;
	}

	void Refresh()
	{
		cards.ForEach(c => Destroy(c.gameObject));
		cards.Clear();
		if (SceneManager.Inventory == null)
			return;
		foreach (Monster m in SceneManager.Inventory.monsters)
		{
			if (!Lists(m))
				continue;
			MonsterCard card = NGUITools.AddChild(grid.gameObject, cardPrefab).GetComponent<MonsterCard>();
			card.gameObject.name = "monster" + m.playerMonsterNum;
			card.gameObject.SetActive(true);
			card.Monster = m;
			card.Selectable = options.disabled == null || !options.disabled.Exists(d => d.playerMonsterNum == m.playerMonsterNum);
			card.Selected = picked.Exists(p => p.playerMonsterNum == m.playerMonsterNum);
			string tag;
			if (options.tags != null && options.tags.TryGetValue(m.playerMonsterNum, out tag))
				card.BandText = tag;
			card.ClickAction = OnClickCard;
			card.LongPressAction = c => SceneManager.ShowPanel("MonsterInfoPanel", c.Monster);
			cards.Add(card);
		}
		grid.Reposition();
	}

	void OnClickCard(MonsterCard card)
	{
		if (mode == MonsterInventoryMode.BROWSE)
		{
			SceneManager.ShowPanel("MonsterInfoPanel", card.Monster);
			return;
		}
		if (!card.Selectable)
			return;
		if (!MultiplePick)
		{
			SceneManager.GoBack(card.Monster);
			return;
		}
		Monster m = picked.Find(p => p.playerMonsterNum == card.Monster.playerMonsterNum);
		if (m != null)
			picked.Remove(m);
		else if (picked.Count < (mode == MonsterInventoryMode.COMBAT_DECK_SELECT ? DeckSlots : MaxPicks))
			picked.Add(card.Monster);
		card.Selected = m == null && picked.Contains(card.Monster);
	}

	/// <summary>The tutorials pick the first card.</summary>
	void OnClickFirstcard()
	{
		if (cards.Count > 0)
			OnClickCard(cards[0]);
	}

	void OnApply()
	{
		SceneManager.GoBack(new List<Monster>(picked));
	}
}
