/*
 * Runs a paged confirmation popup. step indexes pages and backgrounds, and setting it shows only
 * that pair and updates the previous and next buttons. Show loads a fixed sample monster into the
 * card and sets the star sprite and reward label from the player's revive count before opening. On
 * page 4, Next needs the checkbox; it then disables the buttons, plays the finish effect and calls
 * the server. FinishObjectPlayEnd waits for a confirmed result before ReLoadMain goes to the main
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

public class ReincarnationPopup : MonoBehaviour {
	
	public List<GameObject> pages;
	public List<GameObject> backgrounds;
	public GameObject finishObject;
	public UICheckbox checkBox;
	public UISprite starSprite;
	public UIImageButton nextButton;
	public UIImageButton beforeButton;
	public UIImageButton backButton;
	
	public MonsterCard monster;
	
	public UILabel rewardNepLabel;

	private bool reincarnationConfirm = false;
	
	private int _step;
	/// <summary>
	/// Out-of-range values are ignored, so stepping back from 0 does nothing; backgrounds needs at
	/// least as many entries as pages.
	/// </summary>
	private int step {
		get {
			return _step;
		}
		set {
			if (value >= 0 && value < pages.Count)
			{
				_step = value;
				SetPages();
			}
		}
	}

	// Use this for initialization
	void Start () {
		step = 0;
	}

	public void Show(Home home) {
		step = 0;
		Monster monsterData = new Monster();

		monsterData.monsterNum = 1;
		monsterData.monsterRarity = "R1";
		monsterData.monsterGrade = MonsterGrade.B;
		monsterData.level = 16;
		monsterData.maxLevelByGrade = 16;
		monsterData.deckCost = 2;
		monsterData.combatSkillNum = 1;

		CombatSkill combatSkill = new CombatSkill();
		combatSkill.skillNum = 1;
		monsterData.combatSkills = new List<CombatSkill>();
		monsterData.combatSkills.Add(combatSkill);

		monster.Monster = monsterData;

		Player player = Zenrilin.Util.SessionUtil.FindPlayer();
		// Runs only when reviveCount is below 5: the sprite suffix is count + 1, so a count of 2
		// gives "icon_card_s_star_3", and the reward is reviveCost at index reviveCount, or "0"
		// when that list is empty. With no player or a count of 5 or more, the popup is not shown.
		if(player != null && player.reviveCount < 5){
			starSprite.spriteName = "icon_card_s_star_" + (player.reviveCount + 1);

			rewardNepLabel.text = (home.reviveCost.Count > 0)? home.reviveCost[player.reviveCount].ToString() : "0";
		}else return;
		
		gameObject.SetActive (true);	
	}
	
	private void SetPages(){
		for (int i = 0; i < pages.Count; i++)
		{
			pages[i].SetActive(false);
			backgrounds[i].SetActive(false);
		}
		pages[step].SetActive(true);
		backgrounds[step].SetActive(true);
		
		if(step == 0)	beforeButton.gameObject.SetActive(false);
		else			beforeButton.gameObject.SetActive(true);
		
		// Page 4 is the final confirmation: the checkbox is cleared and Next stays disabled until
		// OnCheck enables it.
		if(step == 4){
			checkBox.isChecked = false;
			nextButton.isEnabled = false;
		}else{
			nextButton.isEnabled = true;
		}
		
	}
	
	void OnClickNext(){
		if(step == 4){
			nextButton.isEnabled = false;
			beforeButton.isEnabled = false;
			backButton.isEnabled = false;
			
			finishObject.SetActive(true);
			// Sound plays only when the "sfx" setting is on; music is switched off either way and
			// switched back on by ReLoadMain or by a failed call.
			if(Zenrilin.Support.Constant.Configuration("sfx")){
				AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Gacha/se_scene_changeA"), this.gameObject.transform.position);			
				finishObject.GetComponent<AudioSource>().Play();			
			}
			MusicManager.Instance.gameObject.SetActive(false);
			
			StartCoroutine("CallReincarnationApi");
				
		}else{
			step ++;			
		}
	}
	
	void OnClickBefore(){
		step --;
	}
	
	void OnCheck(bool check){
		if(check) nextButton.isEnabled = true;
		else  	  nextButton.isEnabled = false;
	}
	
	void OnClickBack(){
		gameObject.SetActive(false);
	}
	
	IEnumerator FinishObjectPlayEnd(){
		// Waits at least one second, then checks every frame until the call has confirmed.
		yield return new WaitForSeconds(1.0f);

		while(!reincarnationConfirm) yield return null;
		
		ReLoadMain();
	}
	
	IEnumerator CallReincarnationApi(){
		// Only a bool result sets reincarnationConfirm; otherwise it stays false and the buttons
		// come back, with Next following the checkbox.
		yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.Reincarnation().Send<object>((r) => {
			if(r is bool){
				reincarnationConfirm = (bool)r;
			}
		}));
		if(!reincarnationConfirm){
			finishObject.SetActive(false);
			MusicManager.Instance.gameObject.SetActive(true);
			nextButton.isEnabled = checkBox.isChecked;
			beforeButton.isEnabled = true;
			backButton.isEnabled = true;
		}
	}
	
	void ReLoadMain(){
		MusicManager.Instance.gameObject.SetActive(true);
		SceneManager.Instance.GoToScene ("main", "Reincarnation");
	}
}
