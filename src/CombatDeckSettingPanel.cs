using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

/// <summary>
/// The combat deck settings ("deck"): one of the player's combat decks at a time (paged), its
/// cards and cost. A tap on a slot opens the monster picker with the deck's monsters picked; the
/// picks come back as the deck, in slot order, and OnClickSave saves it (SaveCombatDeck).
/// OnClickExpandDeck buys another deck. Opened with "tutorial" it plays the deck tutorial, whose
/// steps tap a slot, save and long-press a card. The deck panels hand their entries over as a
/// CacheOriginalCombatDeck, the monsters by slot.
/// </summary>
public class CombatDeckSettingPanel : PanelBase
{
	public class CacheOriginalCombatDeck
	{
		public Dictionary<int, Monster> monsters = new Dictionary<int, Monster>();

		public void AddMonster(int slot, Monster monster)
		{
			monsters[slot] = monster;
		}
	}

	public CombatDeckSelectPanel.DeckListPanel DeckList;

	DeckType deckType = DeckType.COMBAT1;

	public DeckType DeckType { get { return deckType; } }

	public override void Show(params object[] param)
	{
		base.Show();
		StartCoroutine(Initialize(param.Length > 0 && "tutorial".Equals(param[0])));
	}

	IEnumerator Initialize(bool tutorial)
	{
		if (SceneManager.Inventory == null)
			yield return StartCoroutine(SceneManager.LoadInventory());

		DeckList.CreateCard();
		foreach (MonsterItem item in DeckList.Monsters)
		{
			item.ClickAction = i => OnClickSlot();
			item.LongPressAction = i => { if (i.Monster != null) SceneManager.ShowPanel("MonsterInfoPanel", i.Monster); };
		}
		Player player = SessionUtil.FindPlayer();
		ShowDeck(player.lastUseCombatDeckNum < 1 ? DeckType.COMBAT1 : (DeckType)player.lastUseCombatDeckNum);

		if (tutorial)
		{
			var play = NGUITools.AddChild(transform.parent.gameObject, Resources.Load<GameObject>("Tutorial/Tutorial_04_Deck")).GetComponent<Tutorial_04_Deck>();
			play.OnClickTutorial += OnClickTutorial;
			play.Play();
		}
	}

	void ShowDeck(DeckType type)
	{
		deckType = type;
		DeckList.SetDeckType(SceneManager.Inventory, type);
		DeckList.Update(DeckList.GetDeck());
	}

	void OnClickTutorial(GameObject sender, string step)
	{
		switch (step)
		{
			case "card":
				OnClickSlot();
				break;
			case "save":
				OnClickSave();
				break;
			case "longpress":
				DeckList.Monsters[0].LongPressAction(DeckList.Monsters[0]);
				break;
		}
	}

	void OnClickSlot()
	{
		SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.COMBAT_DECK_SELECT, new MonsterInventoryParams { selected = DeckList.GetDeck() });
	}

	/// <summary>The picker hands back the deck's monsters, in slot order.</summary>
	public override void Restore(object param)
	{
		base.Restore(param);
		List<Monster> picked = param as List<Monster>;
		if (picked == null)
			return;
		for (int i = 0; i < DeckList.Monsters.Length; i++)
		{
			MonsterItem item = DeckList.Monsters[i];
			item.Monster = i < picked.Count ? picked[i] : null;
			item.UI.Card.gameObject.SetActive(item.Monster != null);
		}
		DeckList.Update(DeckList.GetDeck());
	}

	void OnClickSave()
	{
		var data = new UpdateCombatDeckData { deckNum = (int)deckType, playerMonsterNums = DeckList.GetDeck().ConvertAll(m => m.playerMonsterNum) };
		SceneManager.InventoryData.SaveCombatDeck(data, null, true);
	}

	void PrevDeck()
	{
		ShowDeck((DeckType)Mathf.Max((int)deckType - 1, (int)DeckType.COMBAT1));
	}

	void NextDeck()
	{
		ShowDeck((DeckType)Mathf.Min((int)deckType + 1, SessionUtil.FindPlayer().usableCombatDeckCount));
	}

	void OnClickExpandDeck()
	{
		SceneManager.InventoryData.ExpandCombatDeck(n => ShowDeck(deckType));
	}
}
