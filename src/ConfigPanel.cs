/*
 * Drives the settings panel: on Show it blocks clicks and fetches the server configuration through
 * the loading popup, and only in onLoadConfiguration are the push flags copied into the local
 * Configuration store, every toggle button synced from that store and clicks released. Toggle
 * handlers flip a stored setting, repaint the matching ConfigToggleButton through SetButton, keep
 * the YARD_ALL button in step via CheckTuneAll and send the six push flags to the server. Other
 * handlers run popup-driven flows for logout, withdrawal, account binding, coupons and
 * recommendations, sharing onApiError to turn server error codes into messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class ConfigPanel : PanelBase
{
    public Color colorTintEnabled;
    public Color colorTintDisabled;
    public Color colorTintLabelEnabled;
    public Color colorTintLabelDisabled;

    public UILabel email;

    public UIImageButton guestButton;

    public UISprite characterSprite;

    public UIImageButton couponButton;

    /// <summary>
    /// One toggle set up in the inspector: key names its setting in the Configuration store, and
    /// the three visual parts are each optional because SetButton skips any that are null.
    /// </summary>
    [System.Serializable]
    public class ConfigToggleButton
    {
        public string key;
        public UILabel label;
        public UISprite background;
        public GameObject checkedMarker;

        /// <summary>
        /// Holds the state SetButton last applied; it is set at runtime, so it is hidden from the
        /// inspector.
        /// </summary>
        [HideInInspector] public bool isChecked;
    }
    public ConfigToggleButton[] toggleButtons;

    public UILabel appVersionLabel;
    public UILabel userIDLabel;
    /// <summary>
    /// Last result of the configuration request; it stays null until onLoadConfiguration runs,
    /// which onClickRecommend checks and OnClickInquiry passes on as it is.
    /// </summary>
    private Zenrilin.Model.ConfigurationResult configurationResult;

    /// <summary>
    /// Cached on first use so later coupon or recommendation clicks reuse the same popup instead of
    /// looking it up again.
    /// </summary>
    private CommonPopup couponPopup;
    private CommonPopup recommendPopup;

    void Awake()
    {
        if (characterSprite != null)
        {
        }
    }

    /// <summary>
    /// Sets isChecked and repaints one button: enabled uses the enabled label and background tints
    /// and shows the check marker, disabled uses the other tints and hides it. Only visuals change
    /// here; callers write the stored setting.
    /// </summary>
    private void SetButton(ConfigToggleButton button, bool enabled)
    {
        button.isChecked = enabled;
        if (enabled)
        {
            if (button.label != null)
            {
                button.label.color = colorTintLabelEnabled;
            }
            if (button.background != null)
            {
                button.background.color = colorTintEnabled;
            }
            if (button.checkedMarker != null)
            {
                button.checkedMarker.SetActive(true);
            }
        }
        else
        {
            if (button.label != null)
            {
                button.label.color = colorTintLabelDisabled;
            }
            if (button.background != null)
            {
                button.background.color = colorTintDisabled;
            }
            if (button.checkedMarker != null)
            {
                button.checkedMarker.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads each button's stored setting by passing null as the value and paints it, so after
    /// onLoadConfiguration the panel matches the store.
    /// </summary>
    void InitializeButton()
    {
        foreach (ConfigToggleButton button in toggleButtons)
        {
            bool enabled = Zenrilin.Support.Constant.Configuration(button.key, null);
            SetButton(button, enabled);
        }
    }

    public override void Show(params object[] param)
    {
        // The coupon button stays hidden and clicks stay blocked until onLoadConfiguration sets
        // coupon visibility from the server result and re-enables input.
        couponButton.gameObject.SetActive(false);
        SceneManager.EnableClick(false);

        base.Show(param);

        Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();

        // The guest button shows only when the IAP object exists and reports the user as not
        // bound; if the object does not exist yet, Start sets the button again once it does.
        guestButton.gameObject.SetActive(SceneManager.Instance != null && SceneManager.Instance.iapObject != null && !SceneManager.Instance.iapObject.IfengIsUserBind());

        SceneManager.Popup<LoadingPopup>("LoadingPopup").ShowProgress<Zenrilin.Model.ConfigurationResult>(Zenrilin.Support.ApiRequestFactory.GetConfiguration(), onLoadConfiguration);
    }

    /// <summary>
    /// Polls once per frame until the SceneManager instance and its IAP object exist, then sets the
    /// guest button from the bound state, covering a Show that ran before they were ready.
    /// </summary>
    private IEnumerator Start()
    {
        while (SceneManager.Instance == null || SceneManager.Instance.iapObject == null)
        {
            yield return null;
        }

        Debug.Log("ISBILDUSER: " + SceneManager.Instance.iapObject.IfengIsUserBind());
        guestButton.gameObject.SetActive(SceneManager.Instance.iapObject != null && !SceneManager.Instance.iapObject.IfengIsUserBind());
    }

    private void onLoadConfiguration(Zenrilin.Model.ConfigurationResult result)
    {
        configurationResult = result;

        appVersionLabel.text = string.Format("Version {0}", Zenrilin.Support.Constant.APP_VERSION_STRING);

        // With no logged-in player the ID label shows the localized guest text instead of a member
        // number.
        if (Zenrilin.Support.Constant.naverPlayer == null)
        {
            userIDLabel.text = Localization.Localize("LOGIN_BUTTON_GUEST");
        }
        else
        {
            userIDLabel.text = Zenrilin.Support.Constant.naverPlayer.memberNo;
        }

        // The server's four yard push flags overwrite the local store before InitializeButton
        // reads it; raid and event keep their stored values.
        Zenrilin.Support.Constant.Configuration("yard1", result.tuneYardPush);
        Zenrilin.Support.Constant.Configuration("yard2", result.essenceYardPush);
        Zenrilin.Support.Constant.Configuration("yard3", result.gatcharPointYardPush);
        Zenrilin.Support.Constant.Configuration("yard4", result.baitYardPush);


        couponButton.gameObject.SetActive(result.coupang);

        // Order matters: buttons are painted from the newly stored flags, then CheckTuneAll
        // derives YARD_ALL from them, and only then are clicks released.
        InitializeButton();
        CheckTuneAll();

        SceneManager.EnableClick(true);
    }

    /// <summary>
    /// Asks for confirmation before logging out; if no CommonPopup can be obtained, the logout
    /// starts at once.
    /// </summary>
    void OnClickLogout(GameObject sender)
    {
        if (SceneManager != null)
        {
            var popup = SceneManager.Popup<CommonPopup>("CommonPopup");
            if (popup != null)
            {
                popup.Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIG_CONFIRM_LOGOUT", delegate()
                {
                    StartCoroutine(Logout());
                });
            }
            else
            {
                StartCoroutine(Logout());
            }
        }
    }

    /// <summary>
    /// On Android the GCM key unregister request is awaited first; the platform logout then reports
    /// back through onCompleteLogout or onErrorLogout.
    /// </summary>
    private IEnumerator Logout()
    {
		if(Application.platform == RuntimePlatform.Android)
		{		
			yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.UnregistGCMKey().Send(null));
        }
        SceneManager.iapObject.Logout(onCompleteLogout, onErrorLogout);
    }

    /// <summary>
    /// Clears the saved server choice, then logs out of the platform when an account name came
    /// back, or goes straight to the server logout in doLogout when it is null or empty.
    /// </summary>
    private void onCheckNaverLogin(string accountName)
    {
        Zenrilin.Support.Constant.selectedServerHost = null;
        PlayerPrefs.SetString("SavedServer", string.Empty);
        PlayerPrefs.Save();

        if (!string.IsNullOrEmpty(accountName))
        {
            SceneManager.iapObject.Logout(onCompleteLogout, onErrorLogout);
        }
        else
        {
            onFailCheckNaverLogin();
        }
    }

    private void onFailCheckNaverLogin()
    {
        StartCoroutine(doLogout());
    }

    /// <summary>
    /// Local state (saved server, VIP info, selected host) is cleared before the request, so it is
    /// gone whether or not the server logout succeeds.
    /// </summary>
    private IEnumerator doLogout()
    {
        PlayerPrefs.SetString("SavedServer", string.Empty);
        PlayerPrefs.Save();
        ClientVIPInformation.ClearVipInfo();

        Zenrilin.Support.Constant.selectedServerHost = null;

        yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.Logout().Send<bool>(r =>
        {
            // Only a true result clears the player, the stored sid and the saved session and
            // returns to the login scene; a false result leaves the panel as it is.
            if (r)
            {
                Zenrilin.Support.Constant.naverPlayer = null;
                PlayerPrefs.DeleteKey("sid");
                PlayerPrefs.Save();
                Zenrilin.Util.SessionUtil.SavePlayer(null);
                SceneManager.GoToScene("login", "game");
            }
        },
        (_, __) =>
        {
            //실패.
            SceneManager.Popup<LoadingPopup>("LoadingPopup").Hide();
            // On a request error the user still goes to the login scene after confirming, and
            // returning true marks the error as handled, as onApiError does for the codes it
            // knows.
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGOUT_ERROR", delegate
            {
                global::SceneManager.Instance.GoToScene("login", "game");
            });
            return true;
        }));
    }

    void onCompleteLogout()
    {
        // The platform logout succeeded, so the loading popup is hidden before the server logout
        // runs.
        SceneManager.Popup<LoadingPopup>("LoadingPopup").Hide();
        StartCoroutine(doLogout());
    }


    void onErrorLogout()
    {
        // In the macOS editor a platform logout failure is ignored and the server logout goes
        // ahead; elsewhere the error is shown and no local state is cleared.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(doLogout());
        }
        else
        {
            SceneManager.Popup<LoadingPopup>("LoadingPopup").Hide();

            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGOUT_ERROR");
        }
    }

    /// <summary>
    /// Background music is the only toggle applied at once: after the flip, the stored value is
    /// read back and handed to MusicManager. Vibrate and SFX are only stored.
    /// </summary>
    void OnClickBGM()
    {
        ToggleConfig("bgm");

        MusicManager.SetBGM(Zenrilin.Support.Constant.Configuration("bgm", null));
    }

    void OnClickVibrate()
    {
        ToggleConfig("vibrate");
    }

    void OnClickSFX()
    {
        ToggleConfig("sfx");
    }

    void OnClickOhNo()
    {
        // Guests get a notice and no quit flow; logged-in players confirm twice, CONFIRM_QUIT and
        // then CONFIRM_QUIT2, before onConfirmQuit is called.
        if (Zenrilin.Support.Constant.naverPlayer == null)
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "GUEST_COULDNT_QUIT");
            return;
        }
        else
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_QUIT", onConfirmAgain);
        }
    }

    void onConfirmAgain()
    {
        SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_QUIT2", onConfirmQuit);
    }

    void onConfirmQuit()
    {
    }

    void onSuccessUnregist()
    {
        // The GCM unregister coroutine starts but is not awaited, so it runs alongside the
        // withdraw request, whose known error codes go through onApiError.
        StartCoroutine(UnregistKey());

        SceneManager.Popup<LoadingPopup>("LoadingPopup")
            .ShowProgress(Zenrilin.Support.ApiRequestFactory.Withdraw(), onCompleteWithdraw, onApiError);
    }


    IEnumerator UnregistKey()
    {
        yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.UnregistGCMKey().Send(null));
    }

    void onCompleteWithdraw()
    {
        // The stored sid is removed before the login level loads.
        PlayerPrefs.DeleteKey("sid");
        PlayerPrefs.Save();
        Application.LoadLevel("login");
    }

    void onFailUnregist()
    {
        SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "ON_ERROR_QUIT", null);
    }

    void OnClickPo()
    {
        SceneManager.ShowPanel("Terms&Conditions", "just");
    }

    /// <summary>
    /// Reads all six push keys from the store and sends them in one request, so every change
    /// resends the full set, not just the flag that was toggled.
    /// </summary>
    void SavePushStatus()
    {
        bool yard1 = Zenrilin.Support.Constant.Configuration("yard1", null);
        bool yard2 = Zenrilin.Support.Constant.Configuration("yard2", null);
        bool yard3 = Zenrilin.Support.Constant.Configuration("yard3", null);
        bool yard4 = Zenrilin.Support.Constant.Configuration("yard4", null);
        bool raid = Zenrilin.Support.Constant.Configuration("raid", null);
        bool _event = Zenrilin.Support.Constant.Configuration("event", null);


        var data = new Zenrilin.Model.PushSettingUpdateData()
        {
            tuneYardPush = yard1,
            essenceYardPush = yard2,
            gatcharPointYardPush = yard3,
            baitYardPush = yard4,
            raidPush = raid,
            eventPush = _event
        };

        StartCoroutine(RequestSavePushStatus(data));
    }

    IEnumerator RequestSavePushStatus(Zenrilin.Model.PushSettingUpdateData data)
    {
        // Send gets a null callback, so the response is not checked.
        yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.SetPushStatus(data)
            .Send<object>(null));
    }

    /// <summary>
    /// Each tune handler flips its own key, recomputes YARD_ALL, then saves; because the flip comes
    /// first, the request carries the new value.
    /// </summary>
    void onClickTune1()
    {
        ToggleConfig("yard1");
        CheckTuneAll();
        SavePushStatus();
    }

    void onClickTune2()
    {
        ToggleConfig("yard2");
        CheckTuneAll();
        SavePushStatus();
    }

    void onClickTune3()
    {
        ToggleConfig("yard3");
        CheckTuneAll();
        SavePushStatus();
    }

    void onClickTune4()
    {
        ToggleConfig("yard4");
        CheckTuneAll();
        SavePushStatus();
    }

    void onClickTune5()
    {
        // Raid and event are saved like the yard keys, but CheckTuneAll looks only at
        // YARD-plus-digit keys, so these two do not affect YARD_ALL.
        ToggleConfig("raid");
        CheckTuneAll();
        SavePushStatus();
    }

    void onClickTune6()
    {
        ToggleConfig("event");
        CheckTuneAll();
        SavePushStatus();
    }

    /// <summary>
    /// Flips YARD_ALL and copies its new state into every yard, RAID and EVENT button and their
    /// stored settings; for example, YARD_ALL going from off to on turns all of them on. If no
    /// button has the YARD_ALL key, ToggleConfig returns false and they are all set off.
    /// </summary>
    void onClickTuneAll()
    {
        var key = "YARD_ALL";
        var newStatus = ToggleConfig(key);

        foreach (var toggle in toggleButtons)
        {
            // The pattern matches exactly YARD followed by one digit, case-sensitively, such as
            // YARD3; YARD10 does not match.
            if (Regex.IsMatch(toggle.key, "^YARD([0-9])$") == true || toggle.key == "RAID" || toggle.key == "EVENT")
            {
                SetButton(toggle, Zenrilin.Support.Constant.Configuration(toggle.key, newStatus));
            }
        }

        SavePushStatus();
    }

    /// <summary>
    /// YARD_ALL is on when at least one YARD-digit setting is on (YARD1 off and YARD2 on gives on)
    /// and off only when all are off. The result is written to the store and painted on the first
    /// YARD_ALL button, if there is one.
    /// </summary>
    private void CheckTuneAll()
    {
        var set = false;
        //야드버튼 체크
        foreach (var toggle in toggleButtons)
        {
            if (Regex.IsMatch(toggle.key, "^YARD([0-9])$") == true)
            {
                if (Zenrilin.Support.Constant.Configuration(toggle.key, null))
                {
                    set = true;
                    break;
                }
            }
        }

        ConfigToggleButton button = null;
        //야드 올버튼 찾기..
        foreach (ConfigToggleButton toggle in toggleButtons)
        {
            if (toggle.key == "YARD_ALL")
            {
                button = toggle;
                break;
            }
        }

        if (button != null)
        {
            SetButton(button, Zenrilin.Support.Constant.Configuration(button.key, set));
        }
    }

    /// <summary>
    /// Flips the setting of the first button whose key equals key ignoring case: it reads the
    /// stored value with null, writes its negation, paints what Configuration returns and returns
    /// the new value. If no button matches, nothing changes and it returns false.
    /// </summary>
    bool ToggleConfig(string key)
    {
        foreach (ConfigToggleButton button in toggleButtons)
        {
            if (button.key.ToLower() == key.ToLower())
            {
                // toggle
                var savedConfig = !Zenrilin.Support.Constant.Configuration(key, null);
                SetButton(button, Zenrilin.Support.Constant.Configuration(key, savedConfig));

                return savedConfig;
            }
        }

        return false;
    }

    void OnClickGuide()
    {
    }

    void onClickCustomer()
    {
        SceneManager.iapObject.OpenGameCenter();
    }

    /// <summary>The inquiry form, with the configuration it lists its choices from.</summary>
    void OnClickInquiry()
    {
        SceneManager.ShowPanel("InquiryPanel", configurationResult);
    }

    void OnClickChangePassword()
    {
        // 게스트...

        if (PlayerPrefs.HasKey("guestid") == true &&
            (string.IsNullOrEmpty(PlayerPrefs.GetString("tempEmail")) == true ||
                PlayerPrefs.HasKey("tempEmail") == false))
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CHANGE_PASSWORD_MSG_4", null);
        }
        else
        {
            SceneManager.ShowPanel("ChangePasswordPanel");
        }
    }

    void onClickCoupon()
    {
        UIInput couponInput = null;

        if (couponPopup == null)
        {
            couponPopup = SceneManager.Popup<CommonPopup>("CouponPopup");
        }

        if (couponPopup != null)
        {
            // Uses the first UIInput under the popup, counting inactive children; the loop stops
            // at the second one. The field is cleared before showing, OK submits its text and
            // cancel clears it again.
            var allInputs = couponPopup.GetComponentsInChildren<UIInput>(true);

            foreach (var input in allInputs)
            {
                if (couponInput == null)
                {
                    couponInput = input;
                }
                else
                {
                    break;
                }
            }

            if (couponInput != null)
            {
                couponInput.text = null;

                couponPopup.Show(() => { onInputCoupon(couponInput.text); },
                    () => { couponInput.text = null; });
            }
        }
    }

    void onInputCoupon(string coupon)
    {
        // Empty input is rejected locally; otherwise the code is upper-cased and trimmed before
        // sending, so " abc12 " becomes "ABC12".
        if (string.IsNullOrEmpty(coupon))
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "WRONG_COUPON");
        }
        else
        {
            SceneManager.Popup<LoadingPopup>("LoadingPopup")
                .ShowProgress<string>(Zenrilin.Support.ApiRequestFactory.UseCoupon(coupon.ToUpper().Trim()), onCompleteCoupon, onApiError);
        }
    }

    void onCompleteCoupon(string ret)
    {
        // The string the server returns is passed to the popup as its message.
        SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, ret, null);
    }

    /// <summary>
    /// Shared error handler for the coupon, recommendation and withdraw requests: known codes show
    /// a specific message and return true; any other code returns false and is left unhandled here.
    /// </summary>
    bool onApiError(int code, string msg)
    {
        switch (code)
        {
            case 3001:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_FOUND_COUPON", null);
                return true;
            case 3002:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "COUPON_EXPIRED", null);
                return true;
            case 3003:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_REWARDED_COUPON", null);
                return true;
            case 3004:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_REWARDED_SAME_GROUP_COUPON", null);
                return true;
            case 3005:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "INVALID_COUPON", null);
                return true;

            case 9002:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CONFIG_ALREADY_RECC", null);
                return true;
            case 2503:
                SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CONFIG_NO_USER", null);
                return true;
        }

        return false;
    }

    void onBindComplete(string newMemberID)
    {
        // Clicks are blocked and the loading indicator shown while the server moves the current
        // member number to newMemberID; onChangeIDComplete or the error callback restores both.
        global::SceneManager.Instance.EnableClick(false);
        global::SceneManager.Instance.LoadingIndicator(true);
        // Nothing is requested without a logged-in player, and in that case clicks and the
        // loading indicator are restored.
        if (Zenrilin.Support.Constant.naverPlayer != null)
        {
            StartCoroutine(
                Zenrilin.Support.ApiRequestFactory.GardetroChangeUser(newMemberID, Zenrilin.Support.Constant.naverPlayer.memberNo)
                    .Send<object>(onChangeIDComplete, (x, y) =>
                    {
                        global::SceneManager.Instance.EnableClick(true);
                        global::SceneManager.Instance.LoadingIndicator(false);
                        // Returning false leaves the error unhandled here, unlike the codes
                        // onApiError knows.
                        return false;
                    }));
        }
        else
        {
            global::SceneManager.Instance.EnableClick(true);
            global::SceneManager.Instance.LoadingIndicator(false);
        }
    }

    void onChangeIDComplete(object obj)
    {
        global::SceneManager.Instance.EnableClick(true);
        global::SceneManager.Instance.LoadingIndicator(false);
        // Only a boxed true result sends the player to the login scene; any other result keeps
        // them on this panel.
        if (obj is bool && (bool)obj == true)
        {
            global::SceneManager.Instance.GoToScene("login", "game");
        }
    }

    void onBindFail(string arg)
    {
    }

    void onClickSwitch()
    {
        // Binding starts only when the IAP object exists; success continues in onBindComplete.
        if (global::SceneManager.Instance.iapObject != null)
        {
            global::SceneManager.Instance.iapObject.BindUser(onBindComplete, onBindFail);
        }
    }

    void onClickRecommend()
    {
        // Does nothing until the configuration has loaded. When addRecommend is false it shows
        // CONFIG_ALREADY_RECC; otherwise the input popup is prepared the same way as the coupon
        // popup.
        if (configurationResult == null)
        {
            return;
        }

        if (configurationResult.addRecommend == false)
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CONFIG_ALREADY_RECC", null);
        }
        else
        {
            UIInput couponInput = null;
            if (recommendPopup == null)
            {
                recommendPopup = SceneManager.Popup<CommonPopup>("RecommendeePopup");
            }

            if (recommendPopup != null)
            {
                var allInputs = recommendPopup.GetComponentsInChildren<UIInput>(true);

                foreach (var input in allInputs)
                {
                    if (couponInput == null)
                    {
                        couponInput = input;
                    }
                    else
                    {
                        break;
                    }
                }

                if (couponInput != null)
                {
                    couponInput.text = null;

                    recommendPopup.Show(() => { onInputRecommend(couponInput.text); },
                        () => { couponInput.text = null; });
                }
            }
        }
    }

    void onInputRecommend(string nick)
    {
        // An empty nickname shows the recommend title popup; otherwise the nickname is upper-cased
        // and trimmed, and errors go through onApiError.
        if (string.IsNullOrEmpty(nick))
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CONFIG_RECOMMEND_TITLE");
        }
        else
        {
            SceneManager.Popup<LoadingPopup>("LoadingPopup")
                .ShowProgress<object>(Zenrilin.Support.ApiRequestFactory.Recommend(nick.ToUpper().Trim()), onCompleteRecommend, onApiError);
        }
    }

    void onCompleteRecommend(object ret)
    {
        SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "CONFIG_RECOMMEND_COMPLETE", null);
    }
}
