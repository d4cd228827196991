/*
 * Handles the end-of-stage and in-combat callbacks for IngameManager, plus the StageStartParam
 * container that panels pass in to describe a stage. The callbacks cover the result-screen
 * coroutine that reveals personal and global best scores, animation-end hooks that hide effects,
 * captured-card info and lock toggling, pausing when the app resumes, and the auto-combat
 * countdown with automatic pad play. Most handlers read state held on the manager, such as
 * configSFX, stageStatus, stageParam and the stage start and end results, so that state must be
 * set before they fire. Sounds play only when the SFX setting is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;

public partial class IngameManager : CombatPlayManager {

	#region private functions
	
	/// <summary>
	/// Coroutine run after the score count finishes. It first enables the result buttons. It shows
	/// the best-score flag when there is no earlier personal record or the new sum beats it; for
	/// example, a record of 900 and a sum of 1000 lights the flag. After 0.8 s the personal best
	/// label shows the larger of the two values. After another 0.5 s the global best label shows
	/// the larger of the sum and the stage best, followed by the nickname of whoever holds it.
	/// </summary>
	IEnumerator SumScoreShowEnd(){
		// Championship progress is initialised only in normal dungeons while a rally still has
		// time left, comparing the old and new player snapshots.
		if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.NORMAL &&
		   player.playerRallyHistory != null && player.playerRallyHistory.leftTime > 0){
			championshipRecord.Init(oldPlayer, player);
		}

		CountSoundOff();
		combatEndConfirmButton.isEnabled = true;
		combatEndReStageButton.isEnabled = true;
		// Re-hunting controls are offered only in tower dungeons.
		if(ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER){
			reHuntingButton.isEnabled = true;
			reHuntingCountLabel.gameObject.SetActive(true);
			reHuntingBackAnimator.gameObject.SetActive(true);
		}
		captureMonsterDragPanel.enabled = true;
		
		if(stageEndResult.playerCombatRecord != null){
			if(combatResult.GetScoreSum() > stageEndResult.playerCombatRecord.score){
				bestScoreFlag.SetActive(true);
				bestScoreHighLigt.SetActive(true);
				if(configSFX){
					AudioSource.PlayClipAtPoint(bestScoreSound, transform.position);	
				}
			}
		}else{
			bestScoreFlag.SetActive(true);
			bestScoreHighLigt.SetActive(true);
			if(configSFX){
				AudioSource.PlayClipAtPoint(bestScoreSound, transform.position);	
			}
		}
		yield return new WaitForSeconds(0.8f);
		if(stageEndResult.playerCombatRecord != null){
			if(combatResult.GetScoreSum() > stageEndResult.playerCombatRecord.score){
				bestPlayerCombatRecordLabel.text = combatResult.GetScoreSum().ToString();
			}else{
				bestPlayerCombatRecordLabel.text = stageEndResult.playerCombatRecord.score.ToString();
			}
			
		}else{
			bestPlayerCombatRecordLabel.text = combatResult.GetScoreSum().ToString();
		}
		yield return new WaitForSeconds(0.5f);
		if(stageEndResult.bestCombatRecord != null){
			if(combatResult.GetScoreSum() > stageEndResult.bestCombatRecord.bestScore){
				// The bracketed hex value is label colour markup, so the nickname after the score
				// is drawn in that colour.
				bestCombatRecordLabel.text = combatResult.GetScoreSum().ToString() + "[11ffff](" + player.nickname + ")";
			}else{
				bestCombatRecordLabel.text = stageEndResult.bestCombatRecord.bestScore.ToString() + "[11ffff](" + stageEndResult.bestCombatRecord.nickname + ")";
			}
		}else{
			bestCombatRecordLabel.text = combatResult.GetScoreSum().ToString() + "[11ffff](" + player.nickname + ")";
		}
	}

	/// <summary>
	/// Stops the looping count sound, which is only started when SFX is on.
	/// </summary>
	public void CountSoundOff(){
		if(configSFX){
			expCountSound.Stop();
		}
	}

	/// <summary>
	/// The signature matches a tk2d animation-completed callback; it hides the bait smoke once the
	/// clip ends.
	/// </summary>
	public void BaitAnimatorEnd(tk2dSpriteAnimator anim , tk2dSpriteAnimationClip clip){
		baitSmokeAnimator.gameObject.SetActive(false);
	}

	public void DefeatCardShowEnd() {
		deadMonsterCard.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs when the throw animation finishes. It hides the bait and its panel, then consumes one
	/// unit of the selected bait from the stage's bait products.
	/// </summary>
	public void ThrowBaitEnd(){
		baitObject.SetActive(true);
		baitObject.SetActive(false);
		
		baitPanel.SetActive(false);
		
		// BaitNum yields 0 when no bait is set, so this then looks for a product whose baitNum is
		// 0.
		ingamePanel.stageParam.stage.baitProducts.Find(x => x.baitNum == ingamePanel.stageParam.BaitNum).amount --;
	}

	/// <summary>
	/// Plays the one-shot warning and starts rageWarnSound, which MonsterSkillEffectEnd later
	/// stops.
	/// </summary>
	public void PlayRageSound(bool val){
		if (configSFX) {
			AudioSource.PlayClipAtPoint(rageWarnSoundOneShot, transform.position);
			rageWarnSound.Play();
		}
	}

	/// <summary>
	/// Waits 0.5 s, then picks clip 0 for rarity values up to 3 and clip 1 for higher ones; for
	/// example, rarity 4 plays largeCardPop[1].
	/// </summary>
	public IEnumerator PlayLargeCardPopSound() {
		yield return new WaitForSeconds(0.5f);
		int index = 0;
		if ((int)deadMonsterCard.Enemy.monsterRarity <= 3)
			index = 0;
		else
			index = 1;
		if (configSFX) {
			AudioSource.PlayClipAtPoint(largeCardPop[index], transform.position);
		}
	}
	
	/// <summary>
	/// Button handlers for the three captured cards, mapped to list indices 0 to 2.
	/// </summary>
	public void CaptureCard1Click(){
		ShowCaptureCardInfo(0);
	}

	public void CaptureCard2Click(){
		ShowCaptureCardInfo(1);
	}

	public void CaptureCard3Click(){
		ShowCaptureCardInfo(2);
	}

	/// <summary>
	/// Fills the info panel and the enlarged card from the captured card at num. The lock button is
	/// shown, with its checkbox ticked when lockSell is 1, while the sell button and table are
	/// hidden. The panel collider is enabled here and disabled again in CaptureMonsterInfoOff.
	/// </summary>
	void ShowCaptureCardInfo(int num){
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster = captureMonsterCard[num].Monster;
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().ButtonPanel.SetActive(true);
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().LockButton.SetActive(true);
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().LockCheckBox.isChecked = captureMonsterCard[num].Monster.lockSell == 1;
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().SellButton.gameObject.SetActive(false);
		captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().table.gameObject.SetActive(false);
		captureMonsterInfoPanel.SetActive(true);
		captureMonsterInfoCard.GetComponent<MonsterCard>().Monster = captureMonsterCard[num].Monster;
		captureMonsterInfoCard.SetActive(true);
		captureMonsterPanel.GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Closes the info view and copies the monster's lock state back to the lock icon of the
	/// captured card with the same playerMonsterNum. lockSell values other than 0 or 1 leave that
	/// icon unchanged.
	/// </summary>
	public void CaptureMonsterInfoOff(){
		if(captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster.lockSell == 0){
			captureMonsterCard.Find(m => m.Monster.playerMonsterNum == captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster.playerMonsterNum).cardLock.SetActive(false);
		}else if(captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster.lockSell == 1){
			captureMonsterCard.Find(m => m.Monster.playerMonsterNum == captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster.playerMonsterNum).cardLock.SetActive(true);
		}
		captureMonsterInfoPanel.SetActive(false);
		captureMonsterInfoCard.SetActive(false);
		captureMonsterPanel.GetComponent<BoxCollider>().enabled = false;
	}

	/// <summary>
	/// Unity calls this with pause set to false when the app resumes. A pending review reward is
	/// claimed and announced, and its flag is cleared when the popup closes. If a live,
	/// non-tutorial combat is running with neither the pause panel nor the first-combat helper
	/// open, the combat is paused on return.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(reviewSASComback == true && pause == false){
			StartCoroutine("CallRewardCommentEventApi");
			ingamePanel.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "REVIEW_EVENT_REWARD", () => {
				reviewSASComback = false;
			}, null);
		}
		if(!isTutorial
		   && isCombatEnd == false
		   && stageStatus != StageStatus.LOADING
		   && stageStatus != StageStatus.FINISH
		   && stageStatus != StageStatus.FAIL
		   && stageStatus != StageStatus.FAIL_WAIT
		   && pause == false
		   && pausePanel.activeSelf == false
		   && firstCombatHelperPanel.activeSelf == false){
			
			Pause();
		}
	}
	#region destroy

	void OnDestroy()
	{
	}

	#endregion

	#endregion

	#region util functions

	/// <summary>
	/// Deactivates every fail focus marker, then shows only the one at index.
	/// </summary>
	public void FailMonsterFocusOn(int index){
		foreach(GameObject focus in failMonsterFocus){
			focus.SetActive(false);
		}
		failMonsterFocus[index].SetActive(true);
	}

	public void MonsterSkillEffectEnd(){
		monsterSkillEffect.SetActive(false);
		rageWarnSound.Stop();
	}

	public void DefenceCutSceneEnd(){
		defenceCutScenePanel.SetActive(false);
	}

	/// <summary>
	/// Only sets gemAniPassed; nothing here clears it.
	/// </summary>
	public void GemAniPassed() {
		gemAniPassed = true;
	}

	/// <summary>
	/// Routes the Nep button by state. On failure it pauses the defeat countdown, disables retry
	/// and opens the Nep shop with the fail callbacks. After a finished stage with re-hunting
	/// shown, it opens the shop with the re-hunt callbacks. Otherwise the click is forwarded to the
	/// header. The charging flags record which flow the popup belongs to.
	/// </summary>
	public void OnClickNep(){
		if(stageStatus == StageStatus.FAIL) {
			isNepCharging = true;
			retryButton.isEnabled = false;
			if(configSFX) { defeatCountDownSound.Pause();	}
			ingamePanel.SceneManager.Popup<NepPopup>("NepPopup").ShopPopup(null, NepPopupOk, NepPopupCancel);
			return;
		}
		if(reHuntingButtonObject.activeSelf && stageStatus == StageStatus.FINISH){
			ingamePanel.SceneManager.Popup<NepPopup>("NepPopup").ShopPopup(null, ReHuntNepPopupOk, ReHuntNepPopupCancel);
			isReHuntNepCharging = true;
			return;
		}

		ingamePanel.header.gameObject.SendMessage("OnClickNep");
	}

	/// <summary>
	/// On the first tower entry (towerRetryCount below 1), this reloads the sound and vibration
	/// settings and resets both background sprite sets to theme 0. When BGM is on, the raid-ready
	/// music then loops at half volume, including on retries.
	/// </summary>
	public void SetTowerBg(){
		if(towerRetryCount < 1){
			configBGM = Constant.Configuration("bgm");
			configSFX = Constant.Configuration("sfx");
			configVibrate = Constant.Configuration("vibrate");
			
			string mbg = "ingamebg0";
			GameObject bg0 = Resources.Load<GameObject>("IngameBackground/IngameBgTheme0");
			UIAtlas bgAtlas0 = bg0.GetComponent<UIAtlas>();

			for(int i = 0 ; i < bgSprite.Length; i++) {
				bgSprite[i].atlas = bgAtlas0;
				bgSprite[i].spriteName = mbg;
			}
			for(int i = 0 ; i < bgSpriteOdd.Length; i++) {
				bgSpriteOdd[i].atlas = bgAtlas0;
				bgSpriteOdd[i].spriteName = mbg;
			}
			
			bgColorEffect.SetOriginColor();
		}

		if(configBGM){
			gameObject.GetComponent<AudioSource>().clip = Resources.Load("Sound/Raid/raid_ready_bgm") as AudioClip;
			gameObject.GetComponent<AudioSource>().loop = true;
			gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
			gameObject.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Returns the new flag for the enemy at index only when the array holds at least three
	/// entries, so indices 0 to 2 are in range. Otherwise every card counts as not new.
	/// </summary>
	public bool IsNewCard(int index){
		if(stageStartResult.newFlags != null && stageStartResult.newFlags.Length > 2){
			return stageStartResult.newFlags[index];
		}
		return false;
	}

	/// <summary>
	/// Marks every enemy in the start result as unique.
	/// </summary>
	void SetAllUniqueEnemy () {
		for(int i=0; i<stageStartResult.enemies.Count;i++) stageStartResult.enemies[i].unique = true;
	}

	void OnClickGem() {
		ingamePanel.SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(stageStartResult.gem); 
	}

	/// <summary>
	/// True only in a normal dungeon of the rally's theme, when the rally reports the stage gem's
	/// number and level as a target.
	/// </summary>
	public bool CheckChampionshipTargetGem(){
		if(player.playerRallyHistory != null && ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.NORMAL
		   && ingamePanel.stageParam.ThemeNum == player.playerRallyHistory.themeNum){
			return player.playerRallyHistory.IsTargetGem(stageStartResult.gem.gemNum, stageStartResult.gem.gemLevel);
		}

		return false;
	}

	#endregion

	#region AutoCombat
	
	/// <summary>
	/// A positive time starts auto combat with that many seconds on the timer. Zero or a negative
	/// time only hides the timer and leaves autoCombat as it was.
	/// </summary>
	public void AutoCombatOn(int time){
		if(time > 0) {
			autoCombatTimer.SetActive(true);
			autoCombatTime = time;
			autoCombat = true;
		} else {
			autoCombatTimer.SetActive(false);
		}
	}
	
	/// <summary>
	/// Resets both timer values and restores the label's green colour (132, 216, 19 on a 0–255
	/// scale).
	/// </summary>
	public void AutoCombatOff(){
		autoCombatTimer.SetActive(false);
		autoCombatTime = 0;
		autoCombatTimeInt = 0;
		autoCombatTimeLabel.color = new Color(132f/255f,216f/255f,19f/255f);
		autoCombat = false;
	}
	
	/// <summary>
	/// Called while auto combat runs. The label changes only when the rounded-up time changes; for
	/// example, 5.3 s and 4.01 s both show 5. As a result, the tick sound and the red pulsing scale
	/// tween fire once per displayed count, for counts of 5 and below. Each live pad waiting for a
	/// touch is then resolved automatically: a finger effect plays at its position, slice pads are
	/// sliced, and all other pads are cleared as touched.
	/// </summary>
	public void AutoCombatUpdate(){
		if(Mathf.CeilToInt(autoCombatTime) != autoCombatTimeInt) {
			autoCombatTimeInt = Mathf.CeilToInt(autoCombatTime);
			autoCombatTimeLabel.text = autoCombatTimeInt.ToString();
			if(autoCombatTimeInt < 6) {
				if(ingamePanel.stageParam.configSFX) {
					AudioSource.PlayClipAtPoint(Resources.Load("Sound/Button/se__button_select_2") as AudioClip, gameObject.transform.position);
				}
				if(autoCombatTimeInt <= 5) {
					autoCombatTimeLabel.color = new Color(216f/255f,19f/255f,19f/255f);
					autoCombatTimeLabel.gameObject.GetComponent<TweenScale>().Reset();
					autoCombatTimeLabel.gameObject.GetComponent<TweenScale>().Play(true);
				}
			}
		}

		for(int i=0; i<padsList.Count; i++){
			if(padsList[i].IsLive() && padsList[i].status == PadStatus.POSSIBLE_TOUCH_DELAY){
				padEffectManager.AutoFingerPlay(i, padsList[i].direction, padsList[i].transform.localPosition);

				if(padsList[i].padType != PadType.SLICE) {
					padsList[i].ClearTouched(0f, 0f);
				} else {
					padsList[i].Sliced();
				}
			}
		}
	}

	#endregion

	#region CashLock
	/// <summary>
	/// Toggles the lock of the enlarged captured card. lockSell 0 sends a lock request and lockSell
	/// 1 sends an unlock, each for a one-element array holding its playerMonsterNum. The checkbox,
	/// lockSell and lock icon are updated right after the request coroutine starts, with no
	/// callback for the response.
	/// </summary>
	void OnCardLock()
	{
		var monsterNums = new long[1];

		if(captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.lockSell == 0){
			monsterNums[0] = captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.playerMonsterNum;
			captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().LockCheckBox.isChecked = true;
			StartCoroutine(ApiRequestFactory.CardLock(monsterNums).Send<object>(null));
			captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.lockSell = 1;
			captureMonsterInfoCard.GetComponent<MonsterCard>().cardLock.SetActive(true);
		}else if(captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.lockSell == 1){
			monsterNums[0] = captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.playerMonsterNum;
			captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().LockCheckBox.isChecked = false;
			StartCoroutine(ApiRequestFactory.CardUnlock(monsterNums).Send<object>(null));
			captureMonsterInfoCard.GetComponent<MonsterCard>().Monster.lockSell = 0;
			captureMonsterInfoCard.GetComponent<MonsterCard>().cardLock.SetActive(false);
		}

	}
	#endregion
}

/// <summary>
/// Parameters handed to the ingame panel to start a stage: dungeon type, stage, deck and bait,
/// sound and vibration settings, elixir flags, cost values, and raid or tower data.
/// </summary>
public class StageStartParam {

	public DungeonType dungeonType;
	
	public Stage stage;
	public DeckType deckType;
	public Bait bait;
	
	public bool configBGM;
	public bool configSFX;
	public bool configVibrate;
	
	public bool elixirPower = false;
	public bool elixirHp = false;
	public bool elixirShield = false;
	public bool elixirTime = false;
	
	public int autoCombat = 0;

	public bool tutorial = false;
	public bool hard = false;

	public int costTune;
	public int costNep;
	public VIP_GIFT_TYPE vipFreeChance;

	public enum DungeonType
	{
		NORMAL,
		ESSENCE,
		RAID,
		TOWER,
		ESSENCE_PRACTICE,
		/// <summary>
		/// AMETHYST shares the value of ESSENCE_PRACTICE, so the two cannot be told apart at
		/// runtime.
		/// </summary>
		AMETHYST = ESSENCE_PRACTICE,
	}
	
	/// <summary>
	/// These setters discard the assigned value; the getters always read from stage, deckType and
	/// bait.
	/// </summary>
	public int ThemeNum{ get{ return stage.themeNum; } set { }}
	public int StageNum{ get{ return stage.stageNum; } set { }}
	public int CombatDeckNum{ get{ return (int)deckType; } set { }}
	/// <summary>
	/// Yields 0 rather than null when no bait is set.
	/// </summary>
	public int? BaitNum{ get{ return bait == null ? 0 : bait.baitNum; } set { }}

	public RaidInfo raidInfo;
	public int joinCount;

	public TowerInTheSkyInformation towerInformation;
}
