/*
 * Shows a loading screen while the next scene loads in the background. Show works out the target
 * scene from its first parameter and chooses the screen content: a random showcase monster card,
 * or a help image shown once. It may start the airplane sound loop, then starts LoadLevel.
 * LoadLevel holds the loaded scene back from activating. Update releases it once at least two
 * seconds have passed and loading has reached 0.9, and moves the progress slider in the meantime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

public class LoadingPanel : PanelBase {
	private const int TipLength = 12;

	public enum LoadingShowType {
		CARD = 0,
		HELP = 1,
	}

	public enum HelpType {
		NONE = 0,
		CARD_TYPE = 10,
		LONG_TOUCH = 11,
		GRIP = 12,
		GEM = 13,
	}

	private LoadingShowType loadingShowType;

	public AudioClip soundAirplane1;
	public AudioClip soundAirplane2;
	
	public UILabel tipLabel;
	public UISlider loadingProgress;
	public GameObject monsterIntroduceGroup;
	public MonsterCard monsterCard;
	public UILabel monsterNameLabel;
	public UILabel monsterStoryLabel;
	public UITexture gameHelpTexture;
	public UISprite bait;
	private AudioSource sourceAirplane1;
	private AudioSource sourceAirplane2;
	private double nextTime;
	public GameObject flight;
	
	private string nextSceneName = "main";
	private StageStartParam stageStartParam = null;
	private Zenrilin.Model.TowerInTheSkyInformation towerInTheSkyInformation = null;
	
	private float minTime;
	private AsyncOperation operation;
	private bool loading = false;

	void Awake(){
		nextTime = AudioSettings.dspTime + 5;
		sourceAirplane1 = gameObject.AddComponent<AudioSource>();
		sourceAirplane2 = gameObject.AddComponent<AudioSource>();
		sourceAirplane1.volume = 0.5f;
		sourceAirplane2.volume = 0.5f;
	}
	
	public override void Show(params object[] param)
	{
		// Set from a string param; when present it becomes nextSceneName.
		string nextScene = null;
		InitializeTip();
		
		// Only the first parameter is examined, and its runtime type selects the mode.
		if(param.Length > 0) {
			if ( param[0] is StageStartParam ) {
				stageStartParam = param[0] as StageStartParam;
			} else if ( param[0] is string ) {
				nextScene = param[0] as string;
			} else if ( param[0] is Zenrilin.Model.TowerInTheSkyInformation ) {
				towerInTheSkyInformation = param[0] as Zenrilin.Model.TowerInTheSkyInformation;
			}
		}
		
		// A scene name takes precedence over a stage parameter, which takes precedence over tower
		// information. With none of them, "main" is loaded synchronously and nextSceneName keeps
		// its default.
		if( !string.IsNullOrEmpty(nextScene) ) {
			nextSceneName = nextScene;
		} else if( stageStartParam != null ) {
			// Both essence types share one scene. NORMAL and any unlisted type go to "ingame".
			switch (stageStartParam.dungeonType) {
				case StageStartParam.DungeonType.ESSENCE :
				case StageStartParam.DungeonType.ESSENCE_PRACTICE :
					nextSceneName = "essenceDungeonIngame";
					break;
				case StageStartParam.DungeonType.RAID :
					nextSceneName = "raidIngame";
					break;
				case StageStartParam.DungeonType.NORMAL :
				default :
					nextSceneName = "ingame";
					break;
			}
			if( !string.IsNullOrEmpty(nextSceneName) ) {
				SceneManager.InsertHistory(nextSceneName, stageStartParam);
			}
		} else if( towerInTheSkyInformation !=  null ) {
			nextSceneName = "ingame";
			SceneManager.InsertHistory(nextSceneName, towerInTheSkyInformation);
		} else {
			Application.LoadLevel("main");
		}

		Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();
		bool helpTextShow = false;
		// Help images are considered only for an "ingame" target reached through a
		// StageStartParam, and only when a player is found.
		if(player != null && nextSceneName == "ingame" && param.Length > 0 && param[0] is StageStartParam ) {
			if( stageStartParam.tutorial == false ) {
				if (stageStartParam.ThemeNum == 1 && stageStartParam.StageNum == 1 ){
					// Each key ends with the player number, so player 1234 on stage 1-1 uses
					// "HelpTypeGrip_1-11234". Storing 1 and saving makes each image show once per
					// player per stage. The theme and stage pairs below are all different, so at
					// most one of them applies.
					if( PlayerPrefs.HasKey("HelpTypeGrip_1-1" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeGrip_1-1" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.GRIP);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 2 && stageStartParam.StageNum == 1 ){
					if( PlayerPrefs.HasKey("HelpTypeGrip_2-1" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeGrip_2-1" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.GRIP);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 1 && stageStartParam.StageNum == 2 ){
					if( PlayerPrefs.HasKey("HelpTypeCardType_1-2" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeCardType_1-2" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.CARD_TYPE);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 2 && stageStartParam.StageNum == 2 ){
					if( PlayerPrefs.HasKey("HelpTypeCardType_2-2" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeCardType_2-2" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.CARD_TYPE);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 1 && stageStartParam.StageNum == 3 ){
					if( PlayerPrefs.HasKey("HelpTypeLongTouch_1-3" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeLongTouch_1-3" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.LONG_TOUCH);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 2 && stageStartParam.StageNum == 3 ){
					if( PlayerPrefs.HasKey("HelpTypeLongTouch_2-3" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeLongTouch_2-3" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.LONG_TOUCH);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 1 && stageStartParam.StageNum == 5 ){
					if( PlayerPrefs.HasKey("HelpTypeGem_1-5" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeGem_1-5" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.GEM);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 2 && stageStartParam.StageNum == 5 ){
					if( PlayerPrefs.HasKey("HelpTypeGem_2-5" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeGem_2-5" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.GEM);
						helpTextShow = true;
					}
				}
				if (stageStartParam.ThemeNum == 3 && stageStartParam.StageNum == 5 ){
					if( PlayerPrefs.HasKey("HelpTypeGem_3-5" + player.playerNum)== false){
						PlayerPrefs.SetInt("HelpTypeGem_3-5" + player.playerNum, 1);
						PlayerPrefs.Save();
						SetLoadingShowType(LoadingShowType.HELP, HelpType.GEM);
						helpTextShow = true;
					}
				}
			} else {
				// Tutorial runs fetch these three cards if they are not cached, and always show
				// the grip help.
				if( !MonsterCardCacheManager.IsCached( 84, MonsterCardCache.CardType.NORMAL )) {
					MonsterCardCacheManager.DownloadMonsterCard ( 84, MonsterCardCache.CardType.NORMAL, null );
				}
				if( !MonsterCardCacheManager.IsCached( 117, MonsterCardCache.CardType.NORMAL )) {
					MonsterCardCacheManager.DownloadMonsterCard ( 117, MonsterCardCache.CardType.NORMAL, null );
				}
				if( !MonsterCardCacheManager.IsCached( 48, MonsterCardCache.CardType.NORMAL )) {
					MonsterCardCacheManager.DownloadMonsterCard ( 48, MonsterCardCache.CardType.NORMAL, null );
				}
				SetLoadingShowType(LoadingShowType.HELP, HelpType.GRIP);
				helpTextShow = true;
			}
		}
		// Without a help image the screen shows a random monster card instead.
		if (helpTextShow == false) {
			SetLoadingShowType(LoadingShowType.CARD, HelpType.NONE);
		}
		
		base.Show(param);
		
		if(Zenrilin.Support.Constant.Configuration("bgm", null)){
			StartCoroutine(PlayBackgroundSound());
		}

		// The screen stays up for at least two seconds even if loading finishes sooner.
		minTime = Time.time + 2;
		StartCoroutine(LoadLevel());
	}
	
	private void InitializeTip()
	{
		int tipIndex = NGUITools.RandomRange(1, TipLength);
		// The index is padded to three digits, so 7 becomes the key "TIP_007".
		tipLabel.text = Localization.Localize(string.Format("TIP_{0:000}", tipIndex));
		
		Debug.Log(tipLabel.text);
	}
	
	IEnumerator LoadLevel() {
		// Waiting one frame lets the panel appear before the async load begins.
		yield return null;
		
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		operation = Application.LoadLevelAsync(nextSceneName);  
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		// With activation disabled, Unity stops the operation's progress at 0.9 until
		// allowSceneActivation becomes true, which Update sets.
		operation.allowSceneActivation  = false;
		loading = true;
		
		yield return operation;
	}
	
	void Update() {
		if( loading && Time.time > minTime && operation != null && operation.progress >= 0.9f ) {
			// Clearing loading makes activation happen a single time.
			loading = false;
			operation.allowSceneActivation = true;
		}
		
		if( operation != null) {
			// Adding 0.1 makes the bar full at the 0.9 hold point. For example, progress 0.45
			// shows 0.55.
			loadingProgress.sliderValue = operation.progress + 0.1f;
		}
	}

	IEnumerator PlayBackgroundSound(){
			sourceAirplane1.clip = soundAirplane1;
			sourceAirplane1.loop = false;
			sourceAirplane2.clip = soundAirplane2;
			sourceAirplane2.loop = false;
			
			// Loops for the panel's lifetime. Each round plays the first clip 2 or 3 times,
			// because Random.Range excludes its int maximum. Every play restarts the clip at 0.2 s
			// and then waits the second clip's length minus 1.79 s. After the round it yields one
			// frame before starting the next.
			while( true ) {
				yield return null;
				int playTimes = UnityEngine.Random.Range(2, 4);

				while(playTimes > 0) {
					sourceAirplane1.time = 0.2f;  // 앞부분에서 정적음이 있어 생략
					sourceAirplane1.Play();
					yield return new WaitForSeconds(soundAirplane2.length - 1.79f);
					playTimes--;
				}
			}
	}
	/// <summary>
	/// CARD fills in the monster card and labels and shows the flight object. HELP hides both and
	/// loads a texture from Resources named by the help type's number, so GRIP (12) gives
	/// "Tutorial/HelpImage_12". bait is hidden in both modes.
	/// </summary>
	private void SetLoadingShowType(LoadingShowType type, HelpType helpType)
	{
		loadingShowType = type;
		if ( type == LoadingShowType.CARD ) {
			Monster monster = RandomMonster();
			monsterCard.Monster = monster;
			monsterNameLabel.text = monster.monsterName;
			monsterStoryLabel.text = monster.monsterStory;
			flight.SetActive(true);
			bait.gameObject.SetActive(false);
			gameHelpTexture.gameObject.SetActive(false);
			monsterIntroduceGroup.SetActive(true);
		} else if ( type == LoadingShowType.HELP ) {
			flight.SetActive(false);
			bait.gameObject.SetActive(false);
			gameHelpTexture.mainTexture = UnityEngine.Resources.Load<Texture2D>(string.Format("Tutorial/HelpImage_{0}", (int)helpType));
			gameHelpTexture.gameObject.SetActive(true);
			monsterIntroduceGroup.SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds a display-only monster from one of 21 fixed numbers and starts a card download if
	/// that card is not cached.
	/// </summary>
	private Monster RandomMonster()
	{
		Monster monster = new Monster();
		List<int> sMonsters = new List<int>() 
		{
			 46
			,52
			,56
			,65
			,66
			,74
			,78
			,92
			,93
			,97
			,99
			,101
			,105
			,108
			,111
			,112
			,121
			,123
			,126
			,132
			,134
		};
		
		// index holds the monster number taken from the list, not a position in the list.
		int index = sMonsters [ UnityEngine.Random.Range(0, sMonsters.Count) ];
		
		if( ! MonsterCardCacheManager.IsCached( index, MonsterCardCache.CardType.NORMAL )) {
			MonsterCardCacheManager.DownloadMonsterCard ( index, MonsterCardCache.CardType.NORMAL, null );
		}
		
		monster.monsterNum = index;
		monster.monsterGrade = MonsterGrade.S;
		// Rarity and level follow the number: below 52 is R2 at level 30, 52 to 77 is R3 at 40, 78
		// to 104 is R4 at 50, and 105 and above is R5 at 60. For example, 97 gives R4 at level 50.
		if (index < 52) {
			monster.monsterRarity = "R2";
			monster.level = 30;
		}else if (52 <= index && index < 78) {
			monster.monsterRarity = "R3";
			monster.level = 40;
		}else if (78 <= index && index < 105)
		{
			monster.monsterRarity = "R4";
			monster.level = 50;
		}else{
			monster.monsterRarity = "R5";
			monster.level = 60;
		}
		
		// The name and story come from localization keys built from the number, such as
		// "LOADING_MONSTER_NAME_97".
		monster.monsterName = Localization.Localize( "LOADING_MONSTER_NAME_" + index );
		monster.monsterStory = Localization.Localize( "LOADING_MONSTER_STORY_" + index );
		monster.awaken = false;
		return monster;
	}
	
}
