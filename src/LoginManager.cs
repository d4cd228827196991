/*
 * Runs login as coroutines. AutoLogin resumes the saved sid and Login signs in fresh; both send a
 * LoginForm signed by CalculateExpression, reconcile the selected server with the returned list
 * and store the session id. Both share errorHandler, which clears the saved sid and records listed
 * codes in apiReturnCode for onFail. MN_STRING, filled by UpdateMN, goes into every checksum.
 * LoadInventory follows a login, rebuilding the monster card atlas and choosing between the main
 * scene and a timed story intro.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class LoginManager : MonoBehaviour
{
	public static readonly string LOGIN_CHECK_SUM_PREFIX = "LOGIN_CHECKSUM_SALT_PLACEHOLDER";
	/// <summary>
	/// Stays empty until UpdateMN completes, so a checksum differs depending on whether UpdateMN
	/// ran first.
	/// </summary>
	private static string MN_STRING = string.Empty;

	/// <summary>
	/// Set only by errorHandler for its listed codes; both logins reset it to 0, but AutoLogin's
	/// missing-sid exit happens before that reset.
	/// </summary>
	private int apiReturnCode = 0;

	public IEnumerator AutoLogin(NaverPlayer naverPlayer, string channelID, System.Action<UserStatus> onSuccess = null, System.Action<int> onFail = null)
	{
		PlayerPrefs.DeleteKey("tempEmail");
		string sid = PlayerPrefs.GetString("sid", null);
		string guestid = PlayerPrefs.GetString("guestid", string.Empty).Trim();
		// With no saved sid there is nothing to resume; onFail gets 0 on first use or a code
		// stored by an earlier request.
		if (string.IsNullOrEmpty(sid))
		{
			if (onFail != null) onFail(apiReturnCode);
			yield break;
		}

		apiReturnCode = 0;
		// Automatic login uses the AUTO_ types and sends the saved sid as otp; memberNum falls
		// back to the saved guest id, which may be empty.
		LoginType loginType = naverPlayer != null ? LoginType.AUTO_NAVER : LoginType.AUTO_GUEST;
		SceneManager manager = SceneManager.Instance;
		if (manager == null)
		{
			Debug.LogWarning("No Scene manager");
			yield break;
		}

		LoginForm form = new LoginForm
		{
			memberNum = naverPlayer != null ? naverPlayer.memberNo : guestid,
			loginType = loginType.ToString(),
			deviceId = SystemInfo.deviceUniqueIdentifier,
			otp = sid,
			cl = channelID
		};

		LoginResult result = null;
		yield return StartCoroutine(ApiRequestFactory.AutoLogin(ProcessChecksum(form)).
			Send<LoginResult>(r => result = r, errorHandler));

		if (result != null)
		{
			Constant.serverList = result.serverList;
			// Keep an existing selection, else restore SavedServer if the list contains it, then
			// drop a selection absent from a non-null list. With SavedServer "a" and hosts "a" and
			// "b", "a" is chosen; with only "b", it becomes null.
			if (string.IsNullOrEmpty(Constant.selectedServerHost))
			{
				string server = PlayerPrefs.GetString("SavedServer");
				if (!string.IsNullOrEmpty(server) && Constant.serverList != null && Constant.serverList.Find(s => s.host == server) != null)
				{
					Constant.selectedServerHost = server;
				}
			}
			
			if (string.IsNullOrEmpty(Constant.selectedServerHost) || (Constant.serverList != null && Constant.serverList.Find(s => s.host == Constant.selectedServerHost) == null))
			{
				Constant.selectedServerHost = null;
			}

			// With no usable server the status becomes SERVER_NOT_SELECTED and the sid is cleared,
			// so SessionUtil and the saved sid both get null.
			if (string.IsNullOrEmpty(Constant.selectedServerHost))
			{
				result.status = UserStatus.SERVER_NOT_SELECTED;
				result.sid = null;
			}

			SessionUtil.SessionID = result.sid;

			PlayerPrefs.SetString("sid", result.sid);
			PlayerPrefs.Save();

			if (onSuccess != null) onSuccess(result.status);
		}
		else
		{
			PlayerPrefs.DeleteKey("sid");
			PlayerPrefs.Save();

			if (onFail != null) onFail(apiReturnCode);
		}
	}

	public static LoginForm ProcessChecksum(LoginForm form)
	{
		// Must run after memberNum and loginType are set; the form is changed in place and
		// returned for chaining.
		form.checkSum = CalculateExpression(form.memberNum, form.loginType);

		return form;
	}

	public IEnumerator UpdateMN()
	{
		yield return StartCoroutine(ApiRequestFactory.MN().Send<string>(r=> MN_STRING = r, OnErrorUpdateMN));
	}

	private bool OnErrorUpdateMN(int code, string msg)
	{
		// Returns true for every error without changing any state.
		return true;
	}

	public static string CalculateExpression(string a, string b)
	{
		SHA1 sha1 = new SHA1CryptoServiceProvider();

		// Hashes the salt, a and b joined by '|', with MN_STRING appended directly to b; the
		// 20-byte digest becomes 40 lowercase hex characters once dashes are removed.
		byte[] sha1Bytes = sha1.ComputeHash(
			Encoding.UTF8.GetBytes(string.Format("{0}|{1}|{2}{3}", LOGIN_CHECK_SUM_PREFIX, a, b, MN_STRING)));

		return System.BitConverter.ToString(sha1Bytes).Replace("-", string.Empty).ToLower();
	}

	public IEnumerator Login(NaverPlayer naverPlayer, string channelID, System.Action<UserStatus> onSuccess = null, System.Action<int> onFail = null)
	{
		apiReturnCode = 0;
		SceneManager manager = SceneManager.Instance;
		if (manager == null)
		{
			Debug.LogWarning("No Scene manager");
			yield break;
		}

		string guestid = PlayerPrefs.GetString("guestid", string.Empty).Trim();

		LoginType loginType = naverPlayer != null ? LoginType.NAVER : LoginType.GUEST;

		LoginForm form = new LoginForm
		{
			memberNum = naverPlayer != null ? naverPlayer.memberNo : guestid,
			loginType = loginType.ToString(),
			deviceId = SystemInfo.deviceUniqueIdentifier,
			cl = channelID
		};

		// The indicator is switched off after the request whether it succeeded or not.
		manager.LoadingIndicator(true);

		LoginResult result = null;
		yield return StartCoroutine(ApiRequestFactory.Login(ProcessChecksum(form)).
			Send<LoginResult>(r => result = r, errorHandler));

		manager.LoadingIndicator(false);

		if (result != null)
		{
			Constant.serverList = result.serverList;
			if (string.IsNullOrEmpty(Constant.selectedServerHost))
			{
				string server = PlayerPrefs.GetString("SavedServer");
				if (!string.IsNullOrEmpty(server) && Constant.serverList != null && Constant.serverList.Find(s => s.host == server) != null)
				{
					Constant.selectedServerHost = server;
				}
			}
			
			if (string.IsNullOrEmpty(Constant.selectedServerHost) || (Constant.serverList != null && Constant.serverList.Find(s => s.host == Constant.selectedServerHost) == null))
			{
				Constant.selectedServerHost = null;
			}

			if (string.IsNullOrEmpty(Constant.selectedServerHost))
			{
				result.status = UserStatus.SERVER_NOT_SELECTED;
				result.sid = null;
			}

			SessionUtil.SessionID = result.sid;

			// A guest login saves the member number issued by the server as guestid, which later
			// guest and automatic logins send as memberNum.
			if (naverPlayer == null)
			{
				PlayerPrefs.SetString("guestid", result.memberNum.ToString());
			}

			PlayerPrefs.SetString("sid", result.sid);
			PlayerPrefs.Save();

			if (onSuccess != null) onSuccess(result.status);
		}
		else
		{
			PlayerPrefs.DeleteKey("sid");

			if (onFail != null) onFail(apiReturnCode);
		}
	}

	private bool errorHandler(int code, string msg)
	{
		// Every error, listed or not, clears the saved session, so the next AutoLogin fails early.
		PlayerPrefs.DeleteKey("sid");
		PlayerPrefs.Save();

		// API 에러에 대한 처리
		switch (code)
		{
			case 2001:
			case 2002:
			case 2003:
			case 2004:
			case 2005:
			case 2006:
			case 2007:
			case 2008:
			case 2009:
			case 2010:
			case 2011:
			case 2500:
			case 2501:
			case 2502:
			case 2503:
			case 2504:
			case 1500:
				// Only these codes are stored for onFail and answered with true; others return
				// false and leave apiReturnCode unchanged.
				apiReturnCode = code;
				return true;
			default:
				return false;
		}
	}

	public IEnumerator LoadInventory()
	{
		SceneManager manager = SceneManager.Instance;

		if (manager != null)
		{
			manager.LoadingIndicator(true);
			yield return StartCoroutine(manager.LoadInventory());

			if (manager.Inventory != null)
			{
				// An existing atlas component is reused, otherwise one is added, before rebuilding
				// it from the inventory's monsters.
				MonsterCardAtlas atlas = GetComponent<MonsterCardAtlas>();

				if (atlas == null)
				{
					atlas = gameObject.AddComponent<MonsterCardAtlas>();
				}
				
				atlas.CreateMonsterAtlas(manager.Inventory.monsters);
			}

			Player player = SessionUtil.FindPlayer ();
			// player is used here only when present.
			if (player != null) manager.iapObject.QQLevelup (player.level);

			// Without a player the flow goes to main; otherwise only a TutorialSceneName of
			// "ingame" takes the story path.
			string nextScene = "main";

			if (player != null)
			{
				nextScene = player.TutorialSceneName;
			}

			if (nextScene == "ingame")
			{
				StageStartParam parameter = new StageStartParam
				{
					configBGM = Constant.Configuration("bgm"),
					configSFX = Constant.Configuration("sfx"),
					configVibrate = Constant.Configuration("vibrate"),
					tutorial = true
				};

				SceneManager.Instance.Popup("LoadingPopup").Hide();
				SceneManager.Instance.GetPanel("Panel10_story").gameObject.SetActive(true);
				StoryPanel panel = (StoryPanel)SceneManager.Instance.GetPanel("Panel10_story");

				MonsterCardCacheManager.DownloadMonsterCard(1, MonsterCardCache.CardType.NORMAL, null);

				// The waits of 6.5, 1.5 and 2 seconds give 10 seconds of story before the loading
				// scene opens with tutorial set.
				yield return new WaitForSeconds(6.5f);

				panel.fadeOut.Play(true);

				yield return new WaitForSeconds(1.5f);

				panel.labelFadeTween.Play(true);

				yield return new WaitForSeconds(2f);
				
				manager.GoToScene("loading", parameter);
			}
			else
			{
				manager.GoToScene("main", "login");
			}
		}	
	}
}
