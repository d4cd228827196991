/*
 * Runs the daily-reward screen. Show starts two coroutines side by side: one refreshes VIP data
 * and, for players past the tutorial, requests the daily reward into home and reward. The other
 * plays the intro and loop animations, waits on those fields, then plays the reward sequences
 * before moving to the UIPanel. The coroutines share only home and reward and coordinate by
 * polling them each frame until they are non-null. Restore reruns just the presentation coroutine
 * without a new request.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;

public class RewardPanel : PanelBase
{
    [Serializable]
    public class RewardLabel
    {
        public UILabel message;
        public UILabel rewardAmount;
        public GameObject gachaIcon;
        public GameObject nepIcon;

        public UILabel dayCount;
        public UILabel message1;
        public UILabel message3;

    }

    public Animation mainAnimation;
    public string startupAnimationName;
    public string loopAnimationName;
    public RewardEnd rewardEnd;
    public RewardContinue rewardContinue;

    private Home home;
    private PlayerDailyReward reward;

    public override void Show(params object[] param)
    {
        // Only a string first argument counts as the startup parameter; anything else is treated
        // as no parameter.
        string parameter = param.Length > 0 && param[0] is string ? param[0] as string : null;
        base.Show(param);

        this.SceneManager.LoadComplete();
        StartCoroutine(MainApiRequest(parameter));
        StartCoroutine(Startup(parameter, true));
    }

    public override void Restore(object param)
    {
        base.Restore(null);
        StartCoroutine(Startup(null, false));
    }

    IEnumerator MainApiRequest(string parameter)
    {
        Player player = SessionUtil.FindPlayer ();
        if (player != null) {
            yield return StartCoroutine (ClientVIPInformation.SoftUpdate ());
        }

        if (player != null && player.tutorialStatus == TutorialStatus.COMPLETE) {
            bool fromLogin = false;
            // Only the exact value login marks the reward request as coming from login.
            if (!string.IsNullOrEmpty(parameter) && parameter == "login")
            {
                fromLogin = true;
            }

            yield return StartCoroutine(ApiRequestFactory.GetPlayerDailyRewawrd(fromLogin).Send<Home>(r =>
            {
                home = r;
                reward = home.playerDailyReward;
            }));
        }
    }

    IEnumerator Startup(string parameter, bool isFirst)
    {
        Player player = SessionUtil.FindPlayer ();
        // Without a player the panel switches to UIPanel right away with home still null, but the
        // coroutine keeps going.
        if (player == null) {
            this.SceneManager.ShowPanel ("UIPanel", home);
        }

        if (!string.IsNullOrEmpty(parameter))
        {
            // login plays the startup animation once and waits for it to end. tierupComplete and
            // Reincarnation wait for home to arrive and set the matching flag on it, and other
            // values do nothing.
            switch (parameter)
            {
                case "login":
                    {
                        mainAnimation.wrapMode = WrapMode.Once;
                        mainAnimation.Play(startupAnimationName);
                        while (mainAnimation.isPlaying)
                        {
                            yield return null;
                        }
                    }
                    break;

                case "tierupComplete":
                    {
                        while (home == null)
                        {
                            yield return null;
                        }
                        home.tierUpComplete = true;
                    }
                    break;

                case "Reincarnation":
                    {
                        while (home == null)
                        {
                            yield return null;
                        }
                        home.reincarnation = true;
                    }
                    break;

                default:

                    break;
            }
        }

        mainAnimation.wrapMode = WrapMode.Loop;
        mainAnimation.Play(loopAnimationName);

        // Players still in the tutorial get a session check and go straight to UIPanel without any
        // reward display. home can still be null here because MainApiRequest only requests the
        // reward for players who finished the tutorial.
        if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE) {
            yield return StartCoroutine(ApiRequestFactory.CheckSID().Send<bool>(r =>
            {

            }));

            this.SceneManager.ShowPanel ("UIPanel", home);

            yield break;
        }

        // Waits until MainApiRequest has stored the reward.
        while (reward == null)
        {
            yield return null;
        }

        // A broken attendance streak with a positive accumulated reward first plays the rewardEnd
        // sequence.
        if (reward.RewardType == DailyRewardType.BREAK_CONTINUE_ATTEND && reward.accumulateReward != null && reward.accumulateReward.amount > 0)
        {
            yield return StartCoroutine(rewardEnd.Show(reward));
            rewardEnd.Hide();
        }

        if (reward.RewardType != DailyRewardType.ALREADY_TODAY_REWARDED)
        {
            // For any reward not yet claimed today, rewardContinue plays with isFirst (false after
            // Restore) and with the lucky chances when home is loaded. The close handler is set
            // before the advice check so that a smart advice window, if shown, leads to UIPanel
            // when closed; when none shows, UIPanel opens directly.
            yield return StartCoroutine(rewardContinue.Show(reward, isFirst, home != null ? home.luckyChances : null));

            this.SceneManager.onCloseSmartAdviceGameObject = delegate(SmartAdvice advice)
            {
                this.SceneManager.ShowPanel ("UIPanel", home);
            };

			if (!this.SceneManager.SmartAdviceOnAny(CheckPoint.RESERVED_4)) {
				this.SceneManager.ShowPanel ("UIPanel", home);
			}

            // rewardContinue is hidden only after the UIPanel switch or advice window has been
            // started.
            if (rewardContinue != null && rewardContinue.gameObject != null)
            {
                rewardContinue.Hide();
            }
        }
        else
        {
            // Already rewarded today, so go straight to UIPanel.
            this.SceneManager.ShowPanel ("UIPanel", home);
        }
    }
}
