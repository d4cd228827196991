/*
 * Receives the start parameters when the ingame panel opens and pushes the sound, vibration and
 * tutorial settings into whichever combat manager is attached. A StageStartParam starts the
 * regular flow. A TowerInTheSkyInformation instead builds a hard tower parameter, sets the tower
 * background and music, and fetches the stage from the API before handing over to the deck select
 * panel. Start sets sceneManagerLoaded once SceneManager exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class IngamePanel : PanelBase {
	public CombatPlayManager ingameManager;
	public GameObject CommonHeaderPrefab;
	public CommonHeader.HeaderOptions headerOption;
	public CommonHeader header;
	public StageStartParam stageParam;

	#region panel functions

	public bool sceneManagerLoaded = false;
	public bool panelInit = false;

	TowerInTheSkyInformation paramTower;
	public override void Show(params object[] param) {

		// Any first parameter other than a tower object takes the regular path; a tower object or
		// an empty parameter list goes to the else branch.
		if(param.Length != 0 && param[0] is TowerInTheSkyInformation == false){
			#region absolute manager
			if(ingameManager is IngameManager) {
				// A first parameter that is not a StageStartParam gives null here and falls
				// through to the debug defaults.
				StageStartParam paramp = param.Length == 0 ? null : param[0] as StageStartParam;

				stageParam = paramp;
				if(paramp != null) {
					ingameManager.isTutorial = paramp.tutorial;
					ingameManager.configBGM = paramp.configBGM;
					ingameManager.configSFX = paramp.configSFX;
					ingameManager.configVibrate = paramp.configVibrate;
				} else {
					// DEBUG

					stageParam = new StageStartParam();
					stageParam.stage = new Zenrilin.Model.Stage();

					// These two setters discard their values, so the stage numbers take effect
					// only through the direct assignments below.
					stageParam.ThemeNum = 1;
					stageParam.StageNum = 1;
					stageParam.stage.themeNum = 1;
					stageParam.stage.stageNum = 1;
					stageParam.BaitNum = 0;
					stageParam.elixirHp = false;
					stageParam.elixirPower = false;
					stageParam.elixirShield = false;
					stageParam.elixirTime = false;
					stageParam.hard = false;
					stageParam.deckType = DeckType.COMBAT1;

					ingameManager.configBGM = true;
					ingameManager.configSFX = true;
					ingameManager.configVibrate = false;
					ingameManager.isTutorial = false;
				}
			}
			#endregion

			#region essence dungeon manager
			else if(ingameManager is EssenceDungeonManager) {
				StageStartParam paramp = param.Length == 0 ? null : param[0] as StageStartParam;
				
				stageParam = paramp;
				if(paramp != null) {
					ingameManager.configBGM = paramp.configBGM;
					ingameManager.configSFX = paramp.configSFX;
					ingameManager.configVibrate = paramp.configVibrate;
					ingameManager.isTutorial = false;
				} else {
					// DEBUG
					
					stageParam = new StageStartParam();
					stageParam.deckType = DeckType.COMBAT1;
					
					ingameManager.configBGM = true;
					ingameManager.configSFX = true;
					ingameManager.configVibrate = false;
					ingameManager.isTutorial = false;
				}
			}
			#endregion

			#region raid combat manager
			else if(ingameManager is RaidCombatManager) {
				StageStartParam paramp = param.Length == 0 ? null : param[0] as StageStartParam;
				
				stageParam = paramp;
				if(paramp != null) {
					ingameManager.configBGM = paramp.configBGM;
					ingameManager.configSFX = paramp.configSFX;
					ingameManager.configVibrate = paramp.configVibrate;
				} else {
					// DEBUG
					
					stageParam = new StageStartParam();
					stageParam.deckType = DeckType.COMBAT1;
					
					ingameManager.configBGM = true;
					ingameManager.configSFX = true;
					ingameManager.configVibrate = false;
				}
			}
			#endregion

			// When the smart advice popup closes, the manager's flags record that it is no longer
			// open and has finished.
			this.SceneManager.onCloseSmartAdviceGameObject = x => {
				ingameManager.smartAdvicePop = false;
				ingameManager.smartAdvicePopEnd = true;
				Debug.Log("AdviceClose");
			};

			panelInit = true;
		}
		// Param null, TowerInTheSkyInformation
		else
		{
			// With no parameters there is nothing to start, so the scene returns to main.
			if(param == null || param.Length == 0) {
				this.SceneManager.GoToScene("main");
				return;
			}

			paramTower = param[0] as TowerInTheSkyInformation;
			gameObject.SetActive(true);
			stageParam = new StageStartParam();

			stageParam.hard = true;
			stageParam.dungeonType = StageStartParam.DungeonType.TOWER;

			// The tower path assumes the attached manager is an IngameManager.
			IngameManager im = ingameManager as IngameManager;
			im.SetTowerBg();

			// Returns without calling base.Show; the deck select panel opens once the stage data
			// arrives.
			StartCoroutine("WaitStageInfo");

			return;
		}
		base.Show(param);
	}

	/// <summary>
	/// Waits for the stage request to finish, then hides the loading panel and opens deck select
	/// with the tower data. It also resets the panel history, and the back button now leads to the
	/// theme scene.
	/// </summary>
	IEnumerator WaitStageInfo(){
		yield return StartCoroutine("CallStageInfo");

		ingameManager.loadingPanel.SetActive(false);
		stageParam.towerInformation = paramTower;

		this.SceneManager.ShowPanel("CombatDeckSelectPanel", new object[]{ stageParam });
		this.SceneManager.ResetPanelHistory();

		this.SceneManager.HeaderPanel.BackAction = () => {
			this.SceneManager.GoToScene("theme");
		};
	}

	IEnumerator CallStageInfo()
	{
		return ApiRequestFactory.GetStage(101, 101, true).Send<StageContainer>(r => { InitStageList(r); }, GetStageError);
	}
	
	/// <summary>
	/// Code 3500 shows the server message in an OK popup and returns true to mark it handled; all
	/// other codes return false.
	/// </summary>
	bool GetStageError(int code, string msg)
	{
		switch(code)
		{
		case 3500: 
			this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies the received stage into stageParam; a null container or stage leaves it unset. Costs
	/// from the play history are stored negated (tune 30 gives playFee -30), and the join count is
	/// kept.
	/// </summary>
	void InitStageList(StageContainer container = null)
	{
		if(container == null) {
			return;
		}
		if(container.stage == null) {
			return;
		}
		container.stage.possibleCombat = container.possibleCombat;
		if(container.playerHoleHistory != null)
		{
			container.stage.playFee = -(int)container.playerHoleHistory.tune;
			container.stage.playFeeNep = -(int)container.playerHoleHistory.nep;
			stageParam.joinCount = (int) container.playerHoleHistory.joinCount;
		}
		stageParam.stage = container.stage;
	}
	#endregion

	#region unity functions
	IEnumerator Start() {
		while(this.SceneManager == null){
			yield return null;
		}
		sceneManagerLoaded = true;
	}

	#endregion
}
