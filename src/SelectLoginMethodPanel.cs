/*
 * Offers the login choices on the login screen. The button handlers ask iapObject for an account
 * login, through Login or IfengGuestLogin. Both deliver a member number to onSuccessProfile, which
 * stores it in Constant.naverPlayer and runs LoginManager.Login. onLoginSuccess then routes to a
 * panel by status. A deleted-account code offers a rejoin through CancelWithdraw, whose result
 * goes back into onLoginSuccess. A separate guest route logs in with no player and loads the
 * inventory on NORMAL.
 */
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

public class SelectLoginMethodPanel : PanelBase
{
    public UILabel testMessage;
    public LoginLogo loginLogo;

    public UIImageButton guestButton;
    public UIImageButton neptuneButton;

    bool switchUser;

    void Awake()
    {
        if(testMessage != null){
            testMessage.gameObject.SetActive(false);
        }

        // The guest button starts hidden.
        guestButton.gameObject.SetActive(false);
    }

    void Start()
    {
        loginLogo.MoveUp();
    }

    public override void Show (params object[] param)
    {

        // The switch flag is read before base.Show runs.
        if(param != null && param.Length > 0 && param[0] is string){
            switch(param[0] as string){
            case "switch":
                switchUser = true;
                break;
            }
        }

        base.Show(param);
    }

    void OnClickNeptune()
    {
        doNaverLogin();
    }

    void doNaverLogin()
    {
        // Replaces the iapObject error handler, so an error here resets the scene instead of
        // quitting.
        SceneManager.iapObject.onError = (obj) => {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("NAVER_ERROR") + "\n" + obj, () => {
                SceneManager.ResetScene(false);
            });
        };

        SceneManager.iapObject.Login(onSuccessProfile, onNaverLoginFail2);
    }

    void doIfengGuestLogin()
    {
        SceneManager.iapObject.onError = (obj) => {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("NAVER_ERROR") + "\n" + obj, () => {
                SceneManager.ResetScene(false);
            });
        };

        // Guest accounts arrive through the same onSuccessProfile, so they are also stored as a
        // NaverPlayer with a memberNo.
        SceneManager.iapObject.IfengGuestLogin(onSuccessProfile, onNaverLoginFail2);
    }

    void onSuccessProfile(string arg)
    {
        Debug.Log("-"+arg);
        var player = new NaverPlayer() { memberNo = arg };
        Constant.naverPlayer = player;
        // The channel ID falls back to "0" when SceneManager.Instance or its iapObject is missing.
        StartCoroutine(SceneManager.LoginManager.Login(player, SceneManager.Instance != null && SceneManager.Instance.iapObject != null ? SceneManager.iapObject.GetIfengChannelID().ToString(): "0", onLoginSuccess, onLoginFail));
    }

    void onLoginSuccess(UserStatus status)
    {
        switch(status){
        case UserStatus.NEED_TERM_AGREEMENT:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case UserStatus.NOT_CREATE_PLAYER:
            SceneManager.ShowPanel("Panel7_InputCharacter");
            break;
        case UserStatus.NORMAL:
            SceneManager.ShowPanel("Panel9_PopupNotice");
            break;
        case UserStatus.BLOCK:
            // A blocked account only gets a popup and stays on this panel.
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED");
            break;
        case UserStatus.SERVER_NOT_SELECTED:
            SceneManager.ShowPanel("Panel11_SelectServer");
            break;
        }
    }

    void onLoginFail(int returnCode)
    {
        // Codes other than 1500 and 2005 leave the panel unchanged.
        switch(returnCode){
        case 1500:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case 2005:
            // onClickRejoin runs as the popup's callback.
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DELETED_USER", onClickRejoin);
            break;
        }
    }

    void onClickRejoin()
    {
        // Needs a stored player. The form goes through LoginManager.ProcessChecksum and is then
        // sent as CancelWithdraw inside a loading popup.
        if(Constant.naverPlayer != null){
            LoginForm form = new LoginForm(){
                memberNum = Constant.naverPlayer.memberNo,
                loginType = "NAVER",
                deviceId = SystemInfo.deviceUniqueIdentifier,
                checkSum = string.Empty,
            };

            SceneManager.Popup("LoadingPopup").ShowProgress<Zenrilin.Model.LoginResult>(ApiRequestFactory.CancelWithdraw(LoginManager.ProcessChecksum(form)), onSuccessCancelWithdraw, onApiError);
        }
    }

    bool onApiError(int code, string msg)
    {

        // Returns false for every code.
        return false;
    }

    void onSuccessCancelWithdraw(Zenrilin.Model.LoginResult result)
    {
        // A null result leaves the panel as it is. Otherwise the session ID is saved under "sid"
        // and the status is routed as in a normal login.
        if(result != null){
            SessionUtil.SessionID = result.sid;
            PlayerPrefs.SetString("sid", result.sid);
            PlayerPrefs.Save();

            onLoginSuccess(result.status);
        }
    }

    void onNaverLoginFail()
    {
        SceneManager.iapObject.Login(onSuccessProfile, onNaverLoginFail2);
    }

    void onNaverLoginFail2()
    {

    }

    void OnClickGuest()
    {
        doIfengGuestLogin();
    }

    void onConfirmGuest(){
        // Guest login with a null player and channel "0".
        StartCoroutine(SceneManager.LoginManager.Login(null, "0", onGuestLoginSuccess, onGuestLoginFail));
    }

    void onGuestLoginSuccess(UserStatus status)
    {
        // Clears any stored player before routing, so later flows treat this as a guest.
        Constant.naverPlayer = null;
        switch(status){
        case UserStatus.NEED_TERM_AGREEMENT:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case UserStatus.NOT_CREATE_PLAYER:
            SceneManager.ShowPanel("Panel7_InputCharacter");
            break;
        case UserStatus.BLOCK:
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED");
            break;
        case UserStatus.NORMAL:
            // On the guest route, NORMAL loads the inventory instead of showing the notice panel.
            StartCoroutine(SceneManager.LoginManager.LoadInventory());
            break;
        case UserStatus.SERVER_NOT_SELECTED:
            SceneManager.ShowPanel("Panel11_SelectServer");
            break;
        }

        // Buttons are re-enabled after every outcome, including BLOCK.
        EnableButtons(true);
    }

    void onGuestLoginFail(int returnCode)
    {
        switch(returnCode){
        case 2007:
            Debug.LogWarning(PlayerPrefs.GetString("sid"));
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case 2001:
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "INVALID_LOGIN_CHECK_SUM");
            break;
        default:
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "LOGIN_ERROR");
            break;
        }

        EnableButtons(true);
    }

    /// <summary>
    /// Each button is null-checked, so a missing reference is skipped.
    /// </summary>
    void EnableButtons(bool enabled = true)
    {
        if(guestButton != null){
            guestButton.isEnabled = enabled;
        }
        if(neptuneButton != null){
            neptuneButton.isEnabled = enabled;
        }
    }
}
