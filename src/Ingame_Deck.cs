/*
 * Displays one selectable combat deck in the deck change panel. SetDeck places up to three
 * monsters by slot, and Selected and UnSelected switch the deck's look. Selected also reports the
 * choice to the panel and fills the panel's skill list.
 */
using System.Collections.Generic;
using System.Linq;
using Zenrilin.Model;
using Zenrilin.Support;
using UnityEngine;


public class Ingame_Deck : MonoBehaviour {
	public Ingame_DeckChangePanel deckChangePanel;
	public List<MonsterCard> cards;
	public UISprite backgroundSprite;
	public UISprite swordSprite;
	public UILabel deckNumLabel;
	public GameObject selectLabel;

	public DeckType deckType;
	bool selected = false;

	public void SetDeck(List<Monster> monsters, DeckType type){
		deckType = type;
		deckNumLabel.text = ((int)type).ToString ();
		
		for (int i = 0; i < 3; i++)
		{
			// Slot numbers run 1 to 3, so card i holds the monster in slot i+1; an empty slot
			// shows the no-monster text, dimmed.
			var monster = monsters.Find(m => m.GetSlotNumber(deckType) == i+1);
			if(monster != null) {
				cards[i].showCardLock = false;
				cards[i].Monster = monster;
				cards[i].StatLabel.text = monster.monsterName;
				cards[i].StatLabel.enabled = true;
			} else {
				NonOrganize(cards[i]);
			}
			
		}
	}

	public void Selected(){
		// Acts only once until UnSelected is called, and only if the panel has not already chosen
		// this deck type.
		if(selected == false && deckChangePanel.selectDeckType != deckType) {
			deckChangePanel.selectDeckType = deckType;
			backgroundSprite.spriteName = "button_common_blue0";
			swordSprite.alpha = 0.5f;
			deckNumLabel.gameObject.SetActive(false);
			selectLabel.SetActive(true);

			deckChangePanel.Select(deckType);
			// Each of the three skill rows shows the card's combat skill, or none for an empty
			// card or one without a skill.
			for(int i=0;i<3;++i){
				if (cards[i].Monster != null && cards[i].Monster.combatSkill != null){
					deckChangePanel.skillInfoList[i].SetSkill(cards[i].Monster.combatSkill);
				} else {
					deckChangePanel.skillInfoList[i].NoneSkill();
				}
			}

			selected = true;
		}
	}

	public void UnSelected(){
		if(selected == true){
			backgroundSprite.spriteName = "button_common_gray0";
			swordSprite.alpha = 1f;
			deckNumLabel.gameObject.SetActive(true);
			selectLabel.SetActive(false);
			
			selected = false;
		}
	}

	void NonOrganize(MonsterCard card){
		card.CenterText = Localization.Localize("DECK_NO_MONSTER");
		card.Dimmed = true;
		card.StatLabel.enabled = false;
	}
}
