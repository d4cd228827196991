/*
 * Drives the main home screen. Show starts LoadMain, which waits for the home API request while
 * feeding its progress into the loading bar. It then fills the player's name, level, currencies
 * and gauges from the session player and rebuilds the background sprites for the player's tier.
 * The loading panel is swapped for the game panel, an intro animation plays once when the
 * parameter is "login", and only after that does the UI panel appear, with the background and
 * clouds looping. The remaining methods toggle menu panels or load other scenes by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class MainManager : PanelBase
{
    // Fields
    public GameObject GamePanel;

    public GameObject LoadingPanel;

    public GameObject UIPanel;

    public GameObject TopMenuPanel;

    public UISprite HouseSprite;

    public UISprite HouseBackSprite;

    public UISprite SkySprite;

    public UISprite Cloud1Sprite;

    public UISprite Cloud2Sprite;

    public UILabel NameLabel;

    public UILabel LevelLabel;

    public UILabel LevelPercentLabel;

    public UISlider LevelProgressBar;

    public UILabel NepLabel;

    public UILabel TuneLabel;

    public UILabel EssLabel;

    public UISlider TuneProgressBar;

    public UISlider EssProgressBar;

    public UILabel LoadingLabel;

    private GameObject openPanel;

    public GameObject InventoryPopupMenuPanel;

    public Animation BackgroundAnimation;

    public Animation Cloud1Animation;

    public Animation Cloud2Animation;

    public UISlider LoadingProgressBar;

    public UIAtlas MainAtlas;

    public UIAtlas OldAtlas;

    // Methods
    private IEnumerator Start()
    {
        // Polls once per frame until the inherited SceneManager reference is set.
        do
        {
            yield return null;
        }
        while (SceneManager == null);
    }

    public override void Show(params object[] param)
    {
        // A non-string first argument becomes null through as, and LoadMain treats that like a
        // missing parameter.
        string parameter = (param.Length > 0) ? param[0] as string : null;
        Debug.Log(param.Length);
        StartCoroutine(LoadMain(parameter));
    }

    private IEnumerator HomeApiCall()
    {
        // The progress callback pushes each reported value into the loading bar and forces an
        // immediate redraw.
        return ApiRequestFactory.GetHome().Send<object>(null, null, delegate(float p) {
            LoadingProgressBar.sliderValue = p;
            LoadingProgressBar.ForceUpdate();
        });
    }

    private IEnumerator LoadMain(string parameter)
    {
        // Started by method name and yielded, so LoadMain resumes only after the home request's
        // enumerator completes.
        yield return StartCoroutine("HomeApiCall");
        Player player = SessionUtil.FindPlayer();
        this.NameLabel.text = player.nickname;
        this.LevelLabel.text = player.level.ToString();
        this.LevelPercentLabel.text = player.levelupProgressRate.ToString() + "%";
        // Rates are percentages, so 45 becomes a slider fill of 0.45.
        this.LevelProgressBar.sliderValue = (float) player.levelupProgressRate / 100f;
        // "#,0" inserts group separators and drops decimals, e.g. 1234567 shows as 1,234,567 under
        // an English culture.
        this.NepLabel.text = string.Format("{0:#,0}", player.nep);
        this.TuneLabel.text = string.Format("{0:#,0}", player.tune);
        this.EssLabel.text = string.Format("{0:#,0}", player.essence);
        this.TuneProgressBar.sliderValue = (float) player.tunePercent / 100f;
        this.EssProgressBar.sliderValue = (float) player.essencePercent / 100f;
        // The background is rebuilt only when both atlases are assigned; otherwise the sprites
        // keep their scene setup.
        if ((MainAtlas != null) && (OldAtlas != null))
        {
            this.SkySprite.atlas = OldAtlas;
            this.HouseBackSprite.atlas = MainAtlas;
            this.HouseBackSprite.spriteName = "mbg_0001";
            this.HouseBackSprite.MakePixelPerfect();
            this.SkySprite.spriteName = "bg_sky1";
            this.SkySprite.transform.localPosition = new Vector3(0f, 356f, 0f);
            this.SkySprite.transform.localScale = new Vector3(2000f, 1000f, 1f);
            this.Cloud1Sprite.atlas = OldAtlas;
            this.Cloud1Sprite.spriteName = "bg_cloud1";
            this.Cloud1Sprite.depth = 1;
            this.Cloud1Sprite.transform.localPosition = new Vector3(0f, 0f, -50f);
            this.Cloud1Sprite.transform.localScale = new Vector3(718f, 106f, 0f);
            this.Cloud2Sprite.atlas = OldAtlas;
            this.Cloud2Sprite.spriteName = "bg_cloud2";
            this.Cloud2Sprite.depth = 1;
            this.Cloud2Sprite.transform.localPosition = new Vector3(0f, 0f, -50f);
            this.Cloud2Sprite.transform.localScale = new Vector3(622f, 254f, 0f);
            this.HouseSprite.atlas = MainAtlas;
            // Tiers 1 to 5 pick matching house sprites. Any other tier falls back to the tier-1
            // sprite but keeps the default colours. Only case 1 tints both the back and sky
            // sprites, and case 3 tints the back only.
            switch (player.tier)
            {
            case 1:
                this.HouseSprite.spriteName = "mbg_01";
                this.HouseBackSprite.color = new Color(0.16470589f, 0.19607843f, 0.32156864f);
                this.SkySprite.color = new Color(0.30980393f, 0.3019608f, 0.44705883f);
                break;

            case 2:
                this.HouseSprite.spriteName = "mbg_02";
                break;

            case 3:
                this.HouseSprite.spriteName = "mbg_03";
                this.HouseBackSprite.color = new Color(0.16470589f, 0.3019608f, 0.32156864f);
                break;

            case 4:
                this.HouseSprite.spriteName = "mbg_04";
                break;

            case 5:
                this.HouseSprite.spriteName = "mbg_05";
                break;

            default:
                this.HouseSprite.spriteName = "mbg_01";
                break;
            }
            this.HouseSprite.transform.localPosition = new Vector3(0f, -319f, -100f);
            // Runs after the sprite name is chosen, so the size matches that tier's sprite.
            this.HouseSprite.MakePixelPerfect();
        }
        this.LoadingPanel.SetActive(false);
        this.GamePanel.SetActive(true);
        // The UI panel stays hidden during the optional intro, so the menus appear only once the
        // background is looping.
        this.UIPanel.SetActive(false);
        Debug.Log(parameter);
        // Only the exact string "login" plays the one-shot intro, and the coroutine then waits
        // frame by frame until it stops playing.
        if (!string.IsNullOrEmpty(parameter) && (parameter == "login"))
        {
            this.BackgroundAnimation.wrapMode = WrapMode.Once;
            this.BackgroundAnimation.animation.Play("main_bg1");
            while (this.BackgroundAnimation.isPlaying)
            {
                yield return null;
            }
        }
        this.BackgroundAnimation.wrapMode = WrapMode.Loop;
        this.BackgroundAnimation.Play("main_bg1_loop");
        this.UIPanel.SetActive(true);
        if (this.Cloud1Animation != null)
        {
            this.Cloud1Animation.Play();
        }
        if (this.Cloud2Animation != null)
        {
            this.Cloud2Animation.Play();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Flips the top menu between shown and hidden.
    /// </summary>
    private void TogglePopupPanel()
    {
        if (!this.TopMenuPanel.activeSelf)
        {
            this.TopMenuPanel.SetActive(true);
        }
        else
        {
            this.TopMenuPanel.SetActive(false);
        }
    }

    private void OpenInventoryPopupMenu()
    {
        this.InventoryPopupMenuPanel.SetActive(true);
    }

    private void CloseInventoryPopupMenu()
    {
        this.InventoryPopupMenuPanel.SetActive(false);
    }

    /// <summary>
    /// Each Move method replaces the current scene with the named one through
    /// Application.LoadLevel.
    /// </summary>
    private void MoveInventory()
    {
        Application.LoadLevel("inventory");
    }

    private void MoveGrow()
    {
        Application.LoadLevel("grow");
    }

    private void MoveUpgrade()
    {
        Application.LoadLevel("upgrade");
    }

    private void MoveMix()
    {
        Application.LoadLevel("mix");
    }

    private void MoveStage()
    {
        Application.LoadLevel("stage");
    }

    private void MoveTheme()
    {
        Application.LoadLevel("theme");
    }

    private void MoveGachar()
    {
        Application.LoadLevel("gacher");
    }

    private void MoveYard()
    {
        Application.LoadLevel("yard");
    }

    private void MoveShop()
    {
        Application.LoadLevel("shop");
    }

    private void MoveGacha()
    {
        Application.LoadLevel("gacha");
    }

    private void MoveLogin()
    {
        Application.LoadLevel("login");
    }

    private void MoveMonsterBook()
    {
        Application.LoadLevel("monsterBook");
    }

    private void ClosePopupMenu()
    {
    }

    /// <summary>
    /// Loads the same scene as MoveMyInfo.
    /// </summary>
    private void OnClickTempButton()
    {
        Application.LoadLevel("myinfo");
    }

    private void MoveMyInfo()
    {
        Application.LoadLevel("myinfo");
    }

    /// <summary>
    /// Appends a dot every 0.7 s without end. Once the first and last dots are more than six
    /// characters apart, it resets to the original text plus one dot. For an original with no dots,
    /// this cycles from one to eight dots.
    /// </summary>
    private IEnumerator LoadingText()
    {
        string originalText = LoadingLabel.text;
        int startIndex = 0;
        int lastIndex = 0;
        while (true)
        {
            startIndex = LoadingLabel.text.IndexOf(".");
            lastIndex = LoadingLabel.text.LastIndexOf(".");
            if ((lastIndex - startIndex) > 6)
            {
                LoadingLabel.text = originalText + ".";
            }
            else
            {
                LoadingLabel.text += ".";
            }
            yield return new WaitForSeconds(0.7f);
        }
    }
}
