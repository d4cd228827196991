/*
 * Lets a new player choose a nickname and an optional recommender, checks the nickname with the
 * server, then creates the character. The coroutines only set nicknameStatus and the button state.
 * Update compares nicknameStatus with prevNickStatus and redraws the warning label once per
 * change. OnClickOK runs CreateNickname, which repeats the nickname check just before the create
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Support;

using UnityEngine;

public class InputNicknamePanel : PanelBase {

	private enum Status {
		NONE = 0,
		OK = 1,
		BAD = 2,
		BANNED = 3,
		DUP = 4
	}

	public UIInput nickname;
	public UIInput recommender;
	public UILabel labelWarning;

	public UIImageButton inputButton;
	private Status prevNickStatus = Status.NONE, nicknameStatus = Status.NONE;

	public GameObject[] recommendObjects;

	private void Awake () {
		inputButton.isEnabled = false;
	}

	private void OnEnable () {
		// With both set to NONE, Update sees no change, so the label is hidden directly here.
		prevNickStatus = nicknameStatus = Status.NONE;
		nickname.text = null;
		recommender.text = null;
		labelWarning.gameObject.SetActive(false);
	}

	public override void Show(params object[] param)
	{
		base.Show(param);
		SceneManager.HeaderPanel.BackAction = () => {
			SceneManager.ShowPanel("Panel2_SelectMethod");
		};
	}

	public void OnClickOK () {
		var nick = string.IsNullOrEmpty(nickname.text) ? string.Empty : nickname.text.Trim();
		var recom = string.IsNullOrEmpty(recommender.text) ? string.Empty : recommender.text.Trim();
		
		inputButton.isEnabled = false;
		StartCoroutine( CreateNickname ( nick, recom ) );
	}

	private void onChangeNickName () {
		inputButton.isEnabled = false;
		// NONE makes Update hide the warning until the new check result arrives.
		nicknameStatus = Status.NONE;

		var nick = nickname.text.Trim();
		StartCoroutine( CheckNickname ( nick ) );
	}

	void Update () {
		if ( prevNickStatus != nicknameStatus ) {
			prevNickStatus = nicknameStatus;
			
			// OK is wrapped in an NGUI colour tag so it shows in blue. The other non-NONE statuses
			// use the label's own colour.
			switch ( nicknameStatus ) {
			case Status.DUP :
				labelWarning.text =  Localization.Localize("LOGIN_NICK_ALREADY_USE");
				labelWarning.gameObject.SetActive(true);
				break;
			case Status.OK :
				labelWarning.text =  "[0000ff]" + Localization.Localize("LOGIN_NICK_GOOD") + "[-]";
				labelWarning.gameObject.SetActive(true);
				break;
			case Status.BAD :
				labelWarning.text =  Localization.Localize("LOGIN_NICK_BAD_NAME");
				labelWarning.gameObject.SetActive(true);
				break;
			case Status.BANNED :
				labelWarning.text =  Localization.Localize("LOGIN_NICK_BANNED_NAME");
				labelWarning.gameObject.SetActive(true);
				break;
			default:
				labelWarning.gameObject.SetActive(false);
				break;
			}
		}
	}

	private bool isNicknameOK ( string nick ) {
		return true;
	}

	private IEnumerator CheckNickname ( string nick )
	{
		nick = nick.Trim();
		nickname.text = nick;
		
		// An empty name only shows a popup, and nicknameStatus keeps its previous value.
		if ( string.IsNullOrEmpty( nick ) ) {
			SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "INPUT_NICKNAME", null, null );
		}
		else if ( isNicknameOK ( nick ) == false ) {
			nicknameStatus = Status.BAD;
		} 
		else {
			yield return StartCoroutine( ApiRequestFactory.CheckNickname (nick).Send<object>
				( r=>{
					// A true result means the name is free. False, or any result that is not a
					// bool, is treated as a duplicate.
					if ( r is bool )
						nicknameStatus = (bool)r ? Status.OK : Status.DUP;
					else {
						nicknameStatus = Status.DUP;
					}
				}
				, (code, msg)=>{
					// Codes 2500, 2501 and 2502 map to BAD, BANNED and DUP and are reported as
					// handled. Other codes return false.
					switch ( code ) {
					case 2500:
						nicknameStatus = Status.BAD;
						break;
					case 2501:
						nicknameStatus = Status.BANNED;
						break;
					case 2502:
						nicknameStatus = Status.DUP;
						break;
					default: return false;
					}
					return true;
				} ) );
		}
		
		// The OK button becomes usable only after a check that ended in OK.
		inputButton.isEnabled = nicknameStatus==Status.OK;
	}
	
	private IEnumerator CreateNickname( string nick, string recom )
	{
		// The comparison is trimmed and ignores case, so "Abc " and "abc" are rejected. An empty
		// nickname with an empty recommender also ends up here.
		if( nick.Trim().ToLower() == recom.Trim().ToLower() )
		{
			SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "CREATE_NICK_SAME_RECOMMEND_H", null, null );
		} else {
			yield return StartCoroutine( CheckNickname(nick) );
			if ( nicknameStatus == Status.OK ) {
				object result = null;
				if(string.IsNullOrEmpty(recom))
					recom = string.Empty;

				yield return StartCoroutine( ApiRequestFactory.CreateCharacter( nick, recom ).Send<object>( r=>result = r, onApiError ) );
				// Only a boolean true result counts as success and opens the notice panel.
				if(result != null && result is bool && (bool)result )
				{
					SceneManager.ShowPanel("Panel9_PopupNotice");
				}

				inputButton.isEnabled = true;
			}
		}	
	}
	
	/// <summary>
	/// Enables the button again on every error. Code 2503 reports a missing recommender, 2504 and
	/// 2505 share one popup, and other codes return false.
	/// </summary>
	private bool onApiError(int code, string msg)
	{
		inputButton.isEnabled = true;
		switch(code)
		{
			case 2503 :
				SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "LOGIN_NO_RECOMMENDER", null, null );
				return true;
			case 2504 :
			case 2505 :
				SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "SERVER_DISABLED", null, null );
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds a monster atlas once the inventory has loaded, then goes to the player's tutorial
	/// scene, or "main" if there is none. An "ingame" target goes through the loading scene with
	/// tutorial stage parameters.
	/// </summary>
	private IEnumerator LoadInventory()
	{
		yield return StartCoroutine(SceneManager.LoadInventory());

		if(SceneManager.Inventory != null) {
			MonsterCardAtlas atlas = GetComponent<MonsterCardAtlas>();
			if ( atlas == null ) {
				atlas = gameObject.AddComponent<MonsterCardAtlas>();
			}
			atlas.CreateMonsterAtlas(SceneManager.Inventory.monsters);
		}

		Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();
		string nextScene = "main";
		if( player != null ) {
			nextScene = player.TutorialSceneName;
		}

		if(nextScene == "ingame")
		{
			inputButton.isEnabled = false;
			StageStartParam parameter = new StageStartParam();
			parameter.configBGM = Zenrilin.Support.Constant.Configuration("bgm", null);
			parameter.configSFX = Zenrilin.Support.Constant.Configuration("sfx", null);
			parameter.configVibrate = Zenrilin.Support.Constant.Configuration("vibrate", null);
			parameter.tutorial = true;
			SceneManager.GoToScene( "loading", parameter );
		} else {
			inputButton.isEnabled = false;

			SceneManager.GoToScene("main", "login");
		}
	}
}
