using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The deck change of a fight: one row (Ingame_Deck) for each combat deck the player can use, the
/// skills of the deck picked, and OK to fight on with it.
/// </summary>
public class Ingame_DeckChangePanel : MonoBehaviour
{
	/// <summary>One skill of the picked deck.</summary>
	public class SkillInfo : MonoBehaviour
	{
		public UISprite icon;
		public UILabel nameLabel;

		public void SetSkill(CombatSkill skill)
		{
			icon.spriteName = SpriteName.CombatSkillIcon(skill);
			nameLabel.text = skill.skillName;
		}

		public void NoneSkill()
		{
			icon.spriteName = SpriteName.CombatSkillIcon(null);
			nameLabel.text = string.Empty;
		}
	}

	public CombatPlayManager gameManager;
	public GameObject deckPrefab;
	public UIGrid deckGrid;
	public List<SkillInfo> skillInfoList = new List<SkillInfo>();

	public DeckType selectDeckType;

	readonly List<Ingame_Deck> decks = new List<Ingame_Deck>();

	public void SetDeck(int usableDeckCount, DeckType current)
	{
		foreach (Ingame_Deck deck in decks)
			Destroy(deck.gameObject);
		decks.Clear();
		while (skillInfoList.Count < 3)
			skillInfoList.Add(NGUITools.AddChild<SkillInfo>(gameObject));
		selectDeckType = DeckType.MAIN;
		Inventory inventory = InventoryData.Inventory;
		for (int i = 1; i <= usableDeckCount; i++)
		{
			Ingame_Deck deck = NGUITools.AddChild(deckGrid.gameObject, deckPrefab).GetComponent<Ingame_Deck>();
			deck.deckChangePanel = this;
			deck.SetDeck(inventory.GetDeck((DeckType)i), (DeckType)i);
			decks.Add(deck);
		}
		deckGrid.Reposition();
		Ingame_Deck currentDeck = decks.Find(d => d.deckType == current);
		if (currentDeck != null)
			currentDeck.Selected();
	}

	/// <summary>The deck tapped becomes the one picked; the others are let go.</summary>
	public void Select(DeckType type)
	{
		selectDeckType = type;
		foreach (Ingame_Deck deck in decks)
			if (deck.deckType != type)
				deck.UnSelected();
	}

	void OnClickOk()
	{
		gameObject.SetActive(false);
		gameManager.ChangeDeck(selectDeckType);
	}
}
