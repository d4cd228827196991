/*
 * Shows the player's championship countdown and progress. Start waits frame by frame for the
 * session player, and hides the banner unless a rally history exists and tier is above 1. With
 * time left, it fills the progress and type labels and polls UpdateLeftTime every 0.2 s. When the
 * time is used up, or is already gone at start, beforeChampionshipButton is shown. The banner then
 * switches to its end state in the championShip scene, or is deactivated in any other scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

public class ChampionShipBanner : MonoBehaviour
{
    public enum SimpleOpenCloseStatus
    {
        OPEN,
        CLOSED
    }
    
    /// <summary>
    /// A local countdown that starts from the server's remaining seconds and uses real time since
    /// startup, so Time.timeScale does not affect it.
    /// </summary>
    public class ChampionshipInfomation
    {
        public int leftSeconds;
        public bool open;
        /// <summary>
        /// Zero means the countdown has not been stamped yet.
        /// </summary>
        public float timeLastUpdated;

        /// <summary>
        /// Returns true when the countdown was first stamped or leftSeconds changed, which tells
        /// the caller to redraw. The first call only records the time. Later calls subtract whole
        /// elapsed seconds: with a stamp of 10.0 and a current time of 12.7, leftSeconds drops by 2
        /// and the stamp moves to 12.7. Once leftSeconds is zero or less, it returns false and
        /// changes nothing.
        /// </summary>
        public bool UpdateLeftSeconds()
        {
            if (leftSeconds > 0)
            {
                if (timeLastUpdated == 0)
                {
                    timeLastUpdated = Time.realtimeSinceStartup;
                    return true;
                }
                else if (Time.realtimeSinceStartup - timeLastUpdated >= 1)
                {
                    this.leftSeconds -= Mathf.FloorToInt(Time.realtimeSinceStartup - timeLastUpdated);
                    if (this.leftSeconds <= 0)
                    {
                        open = false;
                    }
                    timeLastUpdated = Time.realtimeSinceStartup;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Under an hour it shows minutes:seconds, otherwise hours:minutes: 125 s gives -2:05 and
        /// 3725 s gives -1:02.
        /// </summary>
        public string GetTimeString()
        {
            if (leftSeconds <= 0)
            {
                return "-00:00";
            }
            TimeSpan ts = TimeSpan.FromSeconds(leftSeconds);
            if (ts.TotalMinutes < 60.0)
            {
                return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)ts.TotalMinutes), ts.Seconds);
            }
            else
            {
                return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)ts.TotalHours), ts.Minutes);
            }
        }
    }

    public UILabel remainTime;
    public UILabel myProgressLabel;
    public GameObject championshipInfoButton;
    public List<GameObject> titleIcons;
    public UILabel ChampionshipTypeLabel;
    public GameObject beforeChampionshipButton;
    private SimpleOpenCloseStatus status;
    ChampionshipInfomation info;

    IEnumerator Start()
    {
        // The child named MyProgressTitleLabel replaces any inspector value, so that child must
        // exist under this object.
        myProgressLabel = gameObject.transform.FindChild("MyProgressTitleLabel").GetComponent<UILabel>();
        
        Player player = SessionUtil.FindPlayer();
        while (player == null)
        {
            yield return null;
            player = SessionUtil.FindPlayer();
        }
        if (player.playerRallyHistory != null && player.tier > 1)
        {
            info = new ChampionshipInfomation();
            info.leftSeconds = Convert.ToInt32(player.playerRallyHistory.leftTime);
            // Always true here because the history was checked non-null above; the OPEN check
            // below is what looks at leftTime.
            info.open = player.playerRallyHistory != null ? true : false;
            // OPEN needs a positive leftTime; zero or less goes straight to the closed handling.
            status = (player.playerRallyHistory == null) || (player.playerRallyHistory.leftTime <= 0) ? SimpleOpenCloseStatus.CLOSED : SimpleOpenCloseStatus.OPEN;
            if (status == SimpleOpenCloseStatus.OPEN)
            {
                if (info.open)
                {
                    switch (player.playerRallyHistory.rallyKind)
                    {
                        case RallyKind.HUNTING:
                            // [a2d934]…[-] is NGUI color markup around the current point; the unit
                            // suffix differs for each rally kind.
                            myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_MONSTER");
                            ChampionshipTypeLabel.text = Localization.Localize("TARGET_MONSTER_HUNT");
                            break;
                        case RallyKind.STAGECLEAR:
                            myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT");
                            ChampionshipTypeLabel.text = Localization.Localize("TARGET_STAGE_CLEAR");
                            break;
                        case RallyKind.STAGEPOINT:
                            myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_SCORE");
                            ChampionshipTypeLabel.text = Localization.Localize("TARGET_STAGE_SCORE");
                            break;
                        case RallyKind.GEM:
                            myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_GEM");
                            ChampionshipTypeLabel.text = Localization.Localize("TARGET_GEM_COLLECT");
                            break;
                    }
                    // Polls five times a second, but UpdateLeftSeconds changes the count only
                    // after a full second has passed.
                    InvokeRepeating("UpdateLeftTime", 0f, 0.2f);
                }
            }
            else
            {
                // In the championship scene the banner stays visible with its final values;
                // elsewhere it is hidden.
                if(Application.loadedLevelName == "championShip")
                {
                    SetEndState();
                }
                else
                {
                    gameObject.SetActive(false);
                }

                if(beforeChampionshipButton != null)
                {
                    beforeChampionshipButton.SetActive(true);
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateLeftTime()
    {
        Player player = SessionUtil.FindPlayer();
        // The countdown runs while the rally is open, a player is present and seconds remain.
        // Otherwise the closing steps run once, because status becomes CLOSED before them.
        if (info.open && player != null && info.leftSeconds > 0)
        {
            if (info.UpdateLeftSeconds())
            {
                remainTime.text = info.GetTimeString();
            }
        }
        else if (status == SimpleOpenCloseStatus.OPEN)
        {
            status = SimpleOpenCloseStatus.CLOSED;
            if(beforeChampionshipButton != null)
            {
                beforeChampionshipButton.SetActive(true);
            }

            if(Application.loadedLevelName == "championShip")
            {
                SetEndState();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void SetEndState()
    {
        // Stops the repeating UpdateLeftTime poll so the end state is not processed again.
        CancelInvoke();
        remainTime.text = "-00:00";
        Player player = SessionUtil.FindPlayer();
        // Reads the session player again; a rally kind outside the four cases leaves the labels as
        // they were.
        switch (player.playerRallyHistory.rallyKind)
        {
            case RallyKind.HUNTING:
                myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_MONSTER");
                ChampionshipTypeLabel.text = Localization.Localize("TARGET_MONSTER_HUNT");
                break;
            case RallyKind.STAGECLEAR:
                myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT");
                ChampionshipTypeLabel.text = Localization.Localize("TARGET_STAGE_CLEAR");
                break;
            case RallyKind.STAGEPOINT:
                myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_SCORE");
                ChampionshipTypeLabel.text = Localization.Localize("TARGET_STAGE_SCORE");
                break;
            case RallyKind.GEM:
                myProgressLabel.text = Localization.Localize("MY_PROGRESS") + " [a2d934]" + player.playerRallyHistory.nowPoint.ToString() + "[-]/" + player.playerRallyHistory.clearPoint + Localization.Localize("COUNT_GEM");
                ChampionshipTypeLabel.text = Localization.Localize("TARGET_GEM_COLLECT");
                break;
        }
    }

    private void GoToChampionShip()
    {
        // Loads the championShip scene through the scene manager singleton.
        SceneManager.Instance.GoToScene("championShip");
    }
}
