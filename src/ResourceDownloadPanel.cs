/*
 * Runs the startup splash and the first login, and also holds a coroutine that downloads resource
 * bundles with a progress display. OnGUI draws the splash logos and steps through SPLASH_STATUS on
 * timers. It clears isSplashDrawing when the fade-out ends, which releases the wait loop in Start.
 * Start then refreshes LoginManager and asks iapObject.CheckLogin, whose callbacks choose
 * AutoLogin, Login or the Switch API; the results are routed to other panels by status or error
 * code. switchUser, set by Show("switch"), and Constant.naverPlayer are the state those callbacks
 * share. The download coroutine waits on isWaitingPopup, which downloader event handlers clear.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenrilin.Util;
using Zenrilin.Model;
using Zenrilin.Support;
using System.IO;
using System.Collections.Generic;

public class ResourceDownloadPanel : PanelBase
{
    /// <summary>
    /// Progress widgets are hidden in Awake and shown only while a bundle download attempt is
    /// running.
    /// </summary>
    public UISlider progressbar;
    public UILabel loadingMessageLabel;
    public UILabel loadingPercent;

    public Texture2D splashLogoNaver;
    public Texture2D splashLogo;
    public AudioClip splashNeptuneSound;

    public GameObject logoObject;
    public AudioClip logoSound;

    /// <summary>
    /// Cycled between download attempts; ResetBackgroundImage indexes entries 0, 1 and 2 directly,
    /// so at least three entries are needed.
    /// </summary>
    public GameObject[] backgroundImages;
    /// <summary>
    /// Set to -1 by ResetBackgroundImage, and OnCompleteSwapImage ignores calls while it is
    /// negative.
    /// </summary>
    int backgroundImageIndex;

    bool isDownloadCompleted;

    bool isDownloading;
    bool switchUser;
    int countResouceUpdate;

    /// <summary>
    /// Set true before each download request; the download loop spins until a downloader event sets
    /// it false again.
    /// </summary>
    bool isWaitingPopup;
    /// <summary>
    /// Splash stages in display order; OnGUI moves NAVER to NEPTUNE and NEPTUNE to NEPTUNE_FADEOUT
    /// by time, and the fade-out stage ends drawing.
    /// </summary>
    enum SPLASH_STATUS
    {
        NAVER,
        NEPTUNE,
        NEPTUNE_FADEOUT,
    }

    SPLASH_STATUS splashStatus;
    bool isSplashDrawing = true;
    /// <summary>
    /// Time.time deadline at which OnGUI advances the current splash stage.
    /// </summary>
    float splashExposeTime;
    /// <summary>
    /// Alpha lost per second, so a fade from 1 to 0 takes 2 seconds.
    /// </summary>
    float splashFadeSpeed = 0.5f;
    float splashAlpha = 1.0f;
    Rect splashLogoPos = new Rect();
    bool tmp;
    bool splashNeptuneSoundPlayerd;

    static bool wifiConfirmed = false;

    void Awake()
    {
        // The first splash stage stays up for 1.5 seconds after Awake.
        splashExposeTime = Time.time + 1.5f;

        logoObject.SetActive(false);
        progressbar.gameObject.SetActive(false);
        loadingPercent.gameObject.SetActive(false);
        loadingMessageLabel.text = Localization.Localize("DOWNLOAD_UPDATING");
        loadingMessageLabel.gameObject.SetActive(true);

        // Initialized here so that Start can later call AddShortcut and CheckLogin on it.
        if(SceneManager.iapObject != null){
            SceneManager.iapObject.Initialize();
        }
    }

    public override void Show (params object[] param)
    {
        base.Show (param);

        // Only a string first argument is inspected; any other value keeps the full splash
        // sequence.
        if(param != null && param.Length > 0 && param[0] is string){
            switch(param[0] as string){
            case "game":
                // Entering the fade-out stage with alpha 0 ends the splash on the first OnGUI pass
                // and skips both logos.
                splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
                splashAlpha = 0f;
                break;
            case "switch":
                splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
                splashAlpha = 0f;
                // Makes onSuccessProfile call the Switch API instead of AutoLogin.
                switchUser = true;
                break;
            }
        }
    }

    void OnDeviceTokenReceived(IOSNotificationDeviceToken token)
    {
        // Copies the token string into the global Constant so other code can read it.
        Constant.iOsDeviceToken = token.tokenString;
    }

    IEnumerator Start()
    {
        // Picks the analytics key and channel by platform; every platform other than iPhone takes
        // the second branch.
        if(Application.platform == RuntimePlatform.IPhonePlayer){
            Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_IOS_APP_KEY", "ifeng");
        } else {
            Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_ANDROID_APP_KEY", "xiaomi");
        }

        splashLogoPos.x = 0;
        splashLogoPos.y = 0;
        splashLogoPos.width = Screen.width;
        splashLogoPos.height = Screen.height;

        // Example: a 1024x768 screen gives 0.75, so the logo starts at y = 61.44 with height
        // 675.84, leaving a 4% band below it. A 1920x1080 screen gives 0.5625 and keeps the
        // full-screen rectangle.
        float ratio = (float)Screen.height / Screen.width;

        if(ratio >= 0.75f){
            splashLogoPos.y = splashLogoPos.height*0.08f;
            splashLogoPos.height = splashLogoPos.height*0.88f;
        }

        if(SceneManager.iapObject != null){
            SceneManager.iapObject.AddShortcut();
        }

        isDownloadCompleted = true;

        // Polls once per frame, so no login work starts until OnGUI has finished the fade-out.
        while (isSplashDrawing)
        {
            yield return null;
        }

        loadingMessageLabel.text = null;
        loadingMessageLabel.gameObject.SetActive(false);

        SceneManager.OSActivityIndicator(true);
        ClientVIPInformation.ClearVipInfo();

        if(SceneManager != null && SceneManager.LoginManager != null){
            // Yielding on StartCoroutine makes UpdateMN finish before the login check begins.
            yield return StartCoroutine(SceneManager.LoginManager.UpdateMN());
        }

        if(SceneManager.iapObject != null){
            // From here on, any error that iapObject reports shows a popup and quits the
            // application.
            SceneManager.iapObject.onError = (obj) => {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("NAVER_ERROR") + "\n" + obj, () => {
                    Application.Quit();	
                });
            };

            // The result comes back through onNaverLoginSuccess or onNaverLoginFail.
            SceneManager.iapObject.CheckLogin(onNaverLoginSuccess, onNaverLoginFail);
        } else {
            // Without iapObject there is no way to log in, so the user only gets a popup that
            // quits the app.
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NAVER_NO_OBJECT", () => {
                Application.Quit();	
            });
        }
    }

    void Update()
    {

    }

    void onNaverLoginSuccess(string accountName)
    {
        // A null or empty account name is treated like a failed check and falls back to a guest
        // AutoLogin.
        if(string.IsNullOrEmpty(accountName)){
            onNaverLoginFail();
        } else {
            onSuccessProfile(accountName);
        }
    }

    void onSuccessProfile(string arg)
    {
        NaverPlayer player = null;
        // If building the player throws, the flow stops at the terms panel.
        try{
            player = new NaverPlayer() { memberNo = arg };
            Constant.naverPlayer = player;
        } catch (System.Exception){
            Debug.LogWarning("onSuccessProfile errror");
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            return;
        }

        if(switchUser && Constant.naverPlayer != null){
            // Switch mode binds the current device to the stored member number; the reply is
            // handled by onLoginSuccessSwitch, and errors go to onApiError.
            SwitchForm form = new SwitchForm(){
                naverMemberNum = Constant.naverPlayer.memberNo,
                deviceId = SystemInfo.deviceUniqueIdentifier,
            };
            StartCoroutine(ApiRequestFactory.Switch(form).Send<LoginResult>((result) => {
                onLoginSuccessSwitch(result);
            }, onApiError));
        } else {
            Debug.LogWarning("*AutoLogin");

            // The channel ID string falls back to "0" when SceneManager.Instance or its iapObject
            // is missing.
            StartCoroutine(SceneManager.LoginManager.AutoLogin(player, SceneManager.Instance != null && SceneManager.Instance.iapObject != null ? SceneManager.iapObject.GetIfengChannelID().ToString(): "0", onLoginSuccess, onLoginFailNaver));
        }

    }

    void onLoginFailNaver(int returnCode)
    {
        // Code 1500 goes to the terms panel. Any other code retries with a full Login, whose
        // failures go to onLoginFail, so a failure cannot loop back into this method.
        switch(returnCode){
        case 1500:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        default:
            if(Constant.naverPlayer != null){
                StartCoroutine(SceneManager.LoginManager.Login(Constant.naverPlayer, SceneManager.Instance != null && SceneManager.Instance.iapObject != null ? SceneManager.iapObject.GetIfengChannelID().ToString(): "0", onLoginSuccess, onLoginFail));
            } else {
                SceneManager.ShowPanel("Panel6_Terms&Conditions");
            }
            break;
        }
    }

    void onNaverLoginFail()
    {
        Debug.LogWarning("*Guest AutoLogin");
        // Guest path: AutoLogin with a null player and channel "0".
        StartCoroutine(SceneManager.LoginManager.AutoLogin(null, "0", onLoginSuccess, onLoginFail));
    }

    void onLoginSuccess(UserStatus status)
    {
        // Shared router for AutoLogin, Login and a completed switch; any status not listed here
        // does nothing.
        switch(status){
        case UserStatus.NEED_TERM_AGREEMENT:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case UserStatus.NOT_CREATE_PLAYER:
            SceneManager.ShowPanel("Panel7_InputCharacter");
            break;
        case UserStatus.NORMAL:
            // In switch mode with no stored player, a success from iapObject.Login re-enters
            // onSuccessProfile, which sees switchUser still true and calls the Switch API. If a
            // player is already stored, nothing happens here.
            if(switchUser){
                if(Constant.naverPlayer == null){
                    SceneManager.iapObject.Login(onSuccessProfile,
                                                 delegate {
                                                     SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SWITCH_CANCELD", 
                                                                                            delegate { 
                                                                                                SceneManager.ShowPanel("Panel9_PopupNotice");
                                                                                            });
                                                 });
                }

            } else {
                SceneManager.ShowPanel("Panel9_PopupNotice");
            }

            break;
        case UserStatus.SERVER_NOT_SELECTED:
            SceneManager.ShowPanel("Panel11_SelectServer");
            break;
        case UserStatus.BLOCK:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        }

    }

    void onLoginSuccessSwitch(LoginResult result)
    {
        // The new session ID is stored in memory and under the "sid" key, and Save writes it to
        // disk before the popup appears.
        SessionUtil.SessionID = result.sid;
        PlayerPrefs.SetString("sid", result.sid);
        PlayerPrefs.Save();

        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SWITCH_COMPLETE", 
            delegate { 
                // switchUser is cleared only after the user confirms, so the NORMAL status that
                // follows goes straight to the notice panel.
                switchUser = false;

                onLoginSuccess(result.status);
        });
    }

    bool onApiError(int code, string msg)
    {
        // Returns true for 2009 and 2010 to mark them as handled here, and false for any other
        // code.
        switch (code)
        {
            case 2009:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CANNOT_SWITCH_NAVER_USER", 
                    delegate { 
                        SceneManager.ResetScene(false);
                });
                return true;
            case 2010:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_CREATE_NAVER_USER", 
                    delegate { 
                                   	
                        if(Constant.naverPlayer != null){
                            // Logout success and failure both end in onCompleteLogout, which
                            // clears the stored player and shows the terms panel.
                            SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
                        } else {
                            onCompleteLogout();
                        }

                    });
                return true;
        }

        return false;
    }

    void onLoginFail(int returnCode)
    {
        switch(returnCode){
            case 2009:
                // The popup appears and, if a player is stored, logout starts right away without
                // waiting for OK.
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CANNOT_SWITCH_NAVER_USER", 
                    delegate { 
                        SceneManager.ResetScene(false);
                    });

                if(Constant.naverPlayer != null){
                    SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
                }

                break;
            case 2010:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_CREATE_NAVER_USER", 
                    delegate { 
                        SceneManager.ResetScene(false);
                    });

                if(Constant.naverPlayer != null){
                    SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
                } else {
                    onCompleteLogout();
                }
                break;
            case 2001:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INVALID_LOGIN_CHECK_SUM", () => {
                    SceneManager.ResetScene(false);
                });
                break;
            // 2005, 1500 and any unlisted code all go to the terms panel.
            case 2005:
            case 1500:
            default:
                SceneManager.ShowPanel("Panel6_Terms&Conditions");
                break;
        }
    }

    void onCompleteLogout()
    {
        Constant.naverPlayer = null;
        SceneManager.ShowPanel("Panel6_Terms&Conditions");
    }

    //다운로드 시작
    IEnumerator downloadAssetBundle()
    {
        Debug.LogWarning("*downloadAssetBundle()");
        // Each bundle is processed in dictionary order; countResouceUpdate is its 1-based
        // position, shown as "n/total".
        foreach(var kv in AssetBundleManager.zeusAssetBundles){
            isWaitingPopup = false;
            countResouceUpdate++;

            var zeusBundle = kv.Value;

            //접속 시도
            int retrying = 0;
            // The complete and error events clear the wait flag and release the loop below.
            FileDownloader.OnDownloadComplete += delegate {
                isWaitingPopup = false;
            };
            FileDownloader.OnDownloadError += delegate {
                isWaitingPopup = false;
            };
            FileDownloader.OnDownloadProgressChanged += delegate(string filename, float progress) {
                progressbar.sliderValue = progress;

                if(loadingPercent != null){
                    // Example: progress 0.423 for the 2nd of 5 bundles gives CeilToInt(42.3) = 43,
                    // shown as "(43%) 2/5".
                    loadingPercent.text = string.Format("({0}%) {1}/{2}", Mathf.CeilToInt(progress*100), countResouceUpdate, AssetBundleManager.zeusAssetBundles.Count);
                }
            };

            // Each pass is one download attempt, and the loop repeats until the bundle reports
            // itself cached.
            while(!zeusBundle.IsBundleCached)
            {
                retrying++;
                // On the fourth pass, after three failed attempts, a popup offers only a return to
                // the login scene.
                if(retrying > 3){
                    var pause = true;
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("RESOURCE_DOWNLOAD_ERROR2"), () =>{
                        SceneManager.GoToScene("login", "game");
                    });
                    while(pause){
                        yield return null;
                    }
                    break;
                }

                // Removes extracted files and any zip left over from an earlier attempt before
                // downloading again.
                CleanBundlefile(zeusBundle);

                loadingMessageLabel.text = Localization.Localize(zeusBundle.loadingMessage);
                loadingMessageLabel.gameObject.SetActive(true);

                progressbar.sliderValue = 0;
                progressbar.gameObject.SetActive(true);

                loadingPercent.text = string.Format("({0}%) {1}/{2}", 0, countResouceUpdate, AssetBundleManager.zeusAssetBundles.Count); 
                loadingPercent.gameObject.SetActive(true);

                isWaitingPopup = true;
                var time = Time.time;
                // Fetches Url + ".zip" into persistentDataPath/BasePath, with the UNZIP download
                // type.
                FileDownloader.DownloadFile(zeusBundle.Url + ".zip", Path.Combine(Application.persistentDataPath, zeusBundle.BasePath), FileDownloader.DownloadType.UNZIP, true);
                while(isWaitingPopup){
                    yield return null;
                }
                var delta = Time.time - time;

                Debug.Log(delta.ToString());

                // Rotates the background on every attempt.
                SwapNextBackgroundImage();

                // Waits one frame end before IsBundleCached is checked again.
                yield return new WaitForEndOfFrame();
            }
        }

        // Once all bundles are done, the progress UI is hidden and the first background is
        // restored.
        loadingMessageLabel.gameObject.SetActive(false);
        progressbar.gameObject.SetActive(false);
        loadingPercent.gameObject.SetActive(false);

        ResetBackgroundImage();
    }

    void onDownloadCompletedEvent(bool unzipping)
    {
        // True means the download is done but extraction is still running: the bar shows 100% and
        // a checking message while the wait flag stays set. False releases the wait.
        if(unzipping){
            progressbar.sliderValue = 1f;
            loadingPercent.text = string.Format("({0}%) {1}/{2}", 100, countResouceUpdate, AssetBundleManager.zeusAssetBundles.Count);
            loadingMessageLabel.text = Localization.Localize("DOWNLOAD_CHECKING");


        } else {
            isWaitingPopup = false;	
        }
    }

    void onDownloadProgressChangedEvent(float progress)
    {
        progressbar.sliderValue = progress;
        loadingPercent.text = string.Format("({0}%) {1}/{2}", Mathf.CeilToInt(progress*100), countResouceUpdate, AssetBundleManager.zeusAssetBundles.Count);
    }

    void onDownloadErrorEvent(string error)
    {
        Debug.LogWarning(error);
        // Setting the flag keeps the download loop waiting until the popup's OK leaves the scene.
        isWaitingPopup = true;

        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("RESOURCE_DOWNLOAD_ERROR2"), () =>{
            SceneManager.GoToScene("login", "game");
        });
    }

    void OnGUI()
    {
        if(isSplashDrawing){
            // Clamping draws the negative alpha of the last fade pass as 0.
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Mathf.Clamp01(splashAlpha));

            switch(splashStatus){
            case SPLASH_STATUS.NAVER:
                GUI.DrawTexture(splashLogoPos, splashLogoNaver, ScaleMode.ScaleAndCrop);
                break;
            case SPLASH_STATUS.NEPTUNE:
                GUI.DrawTexture(splashLogoPos, splashLogo, ScaleMode.ScaleAndCrop);

                if(splashNeptuneSoundPlayerd == false){
                    splashNeptuneSoundPlayerd = true;
                }



                break;
            case SPLASH_STATUS.NEPTUNE_FADEOUT:
                splashAlpha += -splashFadeSpeed * Time.deltaTime;

                // Ending the drawing also releases the wait loop in Start, and the logo object is
                // shown in place of the splash.
                if(splashAlpha <= 0){
                    isSplashDrawing = false;
                    logoObject.SetActive(true);
                } else {
                    GUI.DrawTexture(splashLogoPos, splashLogo, ScaleMode.ScaleAndCrop);	
                }
                break;
            }

            // Timing: NAVER lasts until 1.5 s after Awake, NEPTUNE then lasts 3 s, and the
            // fade-out is driven only by alpha.
            if(Time.time >= splashExposeTime){
                switch(splashStatus){
                case SPLASH_STATUS.NAVER:
                    splashExposeTime = Time.time + 3f;
                    splashStatus = SPLASH_STATUS.NEPTUNE;
                    break;
                case SPLASH_STATUS.NEPTUNE:
                    splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
                    break;
                default:
                    break;
                }
            }
        }
    }

    void CleanBundlefile(ZeusAssetBundle bundle, bool zipfileOnly = false)
    {
        // Makes sure the dlc folder under persistentDataPath exists before files are deleted.
        var dlcDirectory = Path.Combine(Application.persistentDataPath, "dlc");

        if(Directory.Exists(dlcDirectory) == false){
            Directory.CreateDirectory(dlcDirectory);
        }

        // Deletes files matching PathPattern and then PathPattern + ".zip"; with zipfileOnly set,
        // extracted files are kept.
        var pattern = bundle.PathPattern;
        if(zipfileOnly == false){
            DeleteFiles(pattern);
        }

        pattern += ".zip";
        DeleteFiles(pattern);
    }

    void DeleteFiles(string pattern)
    {
        // Splits the pattern into a directory and a file-name mask, which may hold wildcards, for
        // Directory.GetFiles.
        var files = Directory.GetFiles(Path.GetDirectoryName(pattern), Path.GetFileName(pattern));

        foreach(var d in files){
            if(File.Exists(d)){
                File.Delete(d);
            }
        }
    }

    void SwapNextBackgroundImage()
    {
        // With three images the index goes 0→1→2→0, and from -1 after a reset (-1+1)%3 gives 0.
        backgroundImageIndex = (backgroundImageIndex + 1) % backgroundImages.Length;

        // Moving to 1 or 2 fades the new image in. Wrapping to 0 activates image 0 and plays the
        // last image's tween in reverse so that it fades out.
        if(backgroundImageIndex > 0){
            backgroundImages[backgroundImageIndex].SetActive(true);
            backgroundImages[backgroundImageIndex].GetComponent<TweenAlpha>().Play(true);
        } else {
            backgroundImages[backgroundImageIndex].SetActive(true);
            backgroundImages[backgroundImages.Length-1].GetComponent<TweenAlpha>().Play(false);
        }
    }

    void ResetBackgroundImage()
    {
        backgroundImages[1].SetActive(false);
        backgroundImages[2].SetActive(false);
        backgroundImages[0].SetActive(true);

        // With -1, the next swap lands on image 0, and OnCompleteSwapImage does nothing until
        // then.
        backgroundImageIndex = -1;
    }

    void OnCompleteSwapImage()
    {
        if(backgroundImageIndex < 0) return;

        // Hides the image before the current one and wraps 0 to the last index; for example, index
        // 0 with three images hides image 2.
        var previousIndex = backgroundImageIndex - 1;
        if(previousIndex < 0){
            previousIndex = backgroundImages.Length-1;
        }

        backgroundImages[previousIndex].SetActive(false);
    }
}
