/*
 * Slide-in notice for a newly earned achievement or a completed daily mission. Setting
 * UnConfirmAchievement or dailyMission fills the labels and shows the matching icon while hiding
 * the other. Show tweens the pane to x = -8 and starts WaitAndClose, which plays the sound, calls
 * onClosePane, then tweens the pane back and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenrilin.Model;

public class AchievementPopupPane : MonoBehaviour
{
    public UILabel level;
    public UILabel names;
    public UILabel amount;
    public GameObject nepIcon;
    public GameObject gachaIcon;
    public UISprite achievementIcon;
    public UISprite missionIcon;
    public TweenPosition tweenPosition;
    public AudioClip effectSound;

    private UnConfirmAchievement achievement;
    private PlayerDailyMission mission;

    public UnConfirmAchievement UnConfirmAchievement
    {
        get { return achievement; }
        set
        {
            achievement = value;
            NGUITools.SetActive(nepIcon, achievement.RewardMoneyType == MoneyType.NEP);
            NGUITools.SetActive(gachaIcon, achievement.RewardMoneyType == MoneyType.GATCHAR_POINT);
            level.text = string.Format("Lv.{0}", achievement.level);
            NGUITools.SetActive(level.gameObject, achievement.level > 0);
            names.text = achievement.name;
            // N0 adds group separators and no decimals; for example, 12000 becomes 12,000.
            amount.text = string.Format("{0:N0}", achievement.rewardAmount);
            achievementIcon.spriteName = SpriteName.AchievementSpriteName(achievement.achievementNum);
            achievementIcon.gameObject.SetActive(true);
            missionIcon.gameObject.SetActive(false);
        }
    }

    public PlayerDailyMission dailyMission
    {
        get { return mission; }
        set
        {
            mission = value;
            nepIcon.SetActive(false);
            gachaIcon.SetActive(false);
            level.gameObject.SetActive(false);
            names.text = mission.name;
            amount.text = string.Format("{0} Point", mission.rewardPoint);
            missionIcon.spriteName = string.Format("mission_{0}", dailyMission.iconNum);
            achievementIcon.gameObject.SetActive(false);
            missionIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The tween delay only postpones the movement; the WaitAndClose timings count from this call.
    /// </summary>
    public void Show(float delay = 0f)
    {
        if (tweenPosition == null) return;
        // The start point is the current local position and only x changes, so the pane slides
        // horizontally.
        tweenPosition.from = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
        tweenPosition.to = new Vector3(-8f, transform.localPosition.y, transform.localPosition.z);
        tweenPosition.delay = delay;
        gameObject.SetActive(true);
        tweenPosition.Play(true);
        StartCoroutine(WaitAndClose());
	}

    /// <summary>
    /// 팝업이 왼쪽으로 이동 후 사운드를 재생하고, 1초 후 닫힘을 알린 뒤 2초 후 되돌아가며 제거
    /// </summary>
    private IEnumerator WaitAndClose()
    {
        yield return new WaitForSeconds(0.5f);
        if (effectSound != null)
        {
            NGUITools.PlaySound(effectSound);
        }
        yield return new WaitForSeconds(1f);

        // Listeners get the pane 1.5 s after Show, while it is still visible; the object is
        // destroyed after the return tween that starts 2 s later.
        if (onClosePane != null)
        {
            onClosePane(this);
        }

        yield return new WaitForSeconds(2f);
        // This is set just before the reverse play, so the object is destroyed only when the
        // return tween finishes.
        tweenPosition.onFinished = (_) => { Destroy(gameObject); };
        tweenPosition.Play(false);
    }

    /// <summary>
    /// When the pane is closed.
    /// </summary>
    public Action<AchievementPopupPane> onClosePane;

}
