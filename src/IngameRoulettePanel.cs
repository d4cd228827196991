/*
 * Runs the tower search roulette. InitAndShow fills three hidden card slots from the enemy list
 * and starts RoulettePlay, which reveals the enemies one at a time. When the sequence ends, it
 * hides the panel and sets rouletteShowEnd on the ingame manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class IngameRoulettePanel : MonoBehaviour {
	public IngameManager ingameManager;
	public tk2dSpriteAnimator rouletteAnimator;
	public MonsterCard selectedMonster;
	public UILabel rouletteCenterLabel;
	public List<MonsterCard> cards;
	public List<GameObject> newLabels;
	public List<UILabel> names;
	public List<GameObject> highlihgts;
	public AudioSource rouletteSound;

	/// <summary>
	/// Indexes enemies 0 to 2, so the list needs at least three entries; any further entries are
	/// ignored.
	/// </summary>
	public void InitAndShow(List<Enemy> enemies){
		for(int i=0; i<3; i++){
			cards[i].transform.parent.gameObject.SetActive(false);
			cards[i].ShowDefaultFrame(enemies[i]);
			names[i].text = enemies[i].monsterName;
			newLabels[i].SetActive(false);
			names[i].gameObject.SetActive(false);
			highlihgts[i].SetActive(false);
		}
		rouletteCenterLabel.text = Localization.Localize("TOWER_SEARCH");
		selectedMonster.gameObject.SetActive(false);
		rouletteAnimator.Play();
		gameObject.SetActive(true);
		StartCoroutine("RoulettePlay");
	}

	/// <summary>
	/// The sequence lasts 7.6 s in total. A spin sound starts each round, followed by 1 s before
	/// the first reveal and 0.8 s before the second and third. Each reveal then stays for 1 s,
	/// except the last, which stays for 3 s.
	/// </summary>
	IEnumerator RoulettePlay(){
		if(ingameManager.configSFX){ rouletteSound.Play();}
		yield return new WaitForSeconds(1f);

		rouletteSetting(0);
		yield return new WaitForSeconds(1f);

		selectedMonster.gameObject.SetActive(false);
		if(ingameManager.configSFX){ rouletteSound.Play();}
		yield return new WaitForSeconds(0.8f);

		rouletteSetting(1);
		yield return new WaitForSeconds(1f);

		selectedMonster.gameObject.SetActive(false);
		if(ingameManager.configSFX){ rouletteSound.Play();}
		yield return new WaitForSeconds(0.8f);
		
		rouletteSetting(2);
		rouletteCenterLabel.text = Localization.Localize("TOWER_SEARCH_END");
		yield return new WaitForSeconds(3f);

		gameObject.SetActive(false);
		ingameManager.rouletteShowEnd = true;
	}

	/// <summary>
	/// Shows the enemy at index in the centre and in its slot. Rarity EPIC or above adds a
	/// highlight and the large card sound, and the new label appears when IsNewCard reports the
	/// card as new.
	/// </summary>
	void rouletteSetting(int index){
		selectedMonster.Enemy = cards[index].Enemy;
		selectedMonster.FrameVisible = false;
		selectedMonster.gameObject.SetActive(true);
		names[index].text = cards[index].Enemy.monsterName;
		names[index].gameObject.SetActive(true);
		cards[index].transform.parent.gameObject.SetActive(true);
		if((int) cards[index].Enemy.monsterRarity >= (int) Monster.MONSTER_RARITY.EPIC){
			highlihgts[index].SetActive(true);
			if(ingameManager.configSFX){		
				AudioSource.PlayClipAtPoint(ingameManager.largeCardPop[1], gameObject.transform.position);
			}
		}
		if(ingameManager.IsNewCard(index)){
			newLabels[index].SetActive(true);
		}
	}
}
