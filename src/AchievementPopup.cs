/*
 * Shows achievement and daily-mission notice panes when player data changes, and reports each
 * closed pane to the server. The player-data callback starts CheckPopup, which runs only from the
 * WAITING state. During the tutorial it runs only in the gacha scene. It fetches unconfirmed
 * achievements, then the daily mission, and adds stacked panes for them. It then stays in DISPLAY
 * until no pane is left under childObject. Pause keeps a fetch waiting in PENDING until Unpause,
 * and closing a pane sends that pane's completion or confirmation requests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class AchievementPopup : MonoBehaviour
{
    public GameObject childObject;
    public GameObject achievementPane;

    private bool isPaused = false;
    private List<UnConfirmAchievement> list;
    private PlayerDailyMission dailyMission;
    /// <summary>
    /// Gates new checks: only WAITING accepts one. PENDING lasts while paused, FETCH during a
    /// request, and DISPLAY until the panes close.
    /// </summary>
    private status workStatus;
    private enum status
    {
        WAITING,
        PENDING,
        FETCH,
        DISPLAY
    }

    /// <summary>
    /// Running row index of panes added in the current check; reset per check and turned into a
    /// vertical offset by AddPane.
    /// </summary>
    private int paneCount;

    /// <summary>
    /// Listens for player data changes while enabled. During the tutorial, popups start paused and
    /// only proceed after Unpause.
    /// </summary>
    void OnEnable()
    {
        // Paired with the unregister in OnDisable, so a disabled popup receives no callbacks.
        SessionUtil.RegisterPlayerDataChangeAction(OnPlayerDataChanged);
        Player player = SessionUtil.FindPlayer();
        if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE)
        {
            Pause();
        }
    }

    void OnPlayerDataChanged(Player prev, Player current)
    {
        if (current == null)
        {
            return;
        }

        StartCoroutine(CheckPopup(current));
    }

    IEnumerator CheckPopup(Player player)
    {
        bool isOK = true;
        if (player.tutorialStatus != TutorialStatus.COMPLETE) 
        {
            isOK = false;
            switch (Application.loadedLevelName)
            {
            case "gacha":
                isOK = true;
                break;
            default:
                isOK = false;
                break;
            }
        }

        if (isOK && this.workStatus == status.WAITING) // チュートリアル中はスルー
        {
            // Restarts rows so this round's first pane sits at the top position.
            this.paneCount = 0;

            if (player.needConfirmAchievement == true)
            {
                // 実績
                yield return StartCoroutine(ShowAchievementPopup(popupType.ACHIEVEMENT));
            }

            if (player.needConfirmDailyMission == true)
            {
                //デイリーミッション
                yield return StartCoroutine(ShowAchievementPopup(popupType.DAILY_MISSION));
            }

            // Runs even when neither flag was set; WaitForPanesClosed then finds no pane before
            // its first yield and restores WAITING at once.
            StartAnimation();
        }
    }

    /// <summary>The panes added show (each by its own delay); once they have closed the popup waits for the next notice.</summary>
    private void StartAnimation()
    {
        this.workStatus = status.DISPLAY;
        StartCoroutine(WaitForPanesClosed());
    }

    IEnumerator WaitForPanesClosed()
    {
        // Polled once per frame.
        while (childObject.GetComponentsInChildren<AchievementPopupPane>().Length > 0)
            yield return null;
        this.workStatus = status.WAITING;
    }

    enum popupType
    {
        ACHIEVEMENT,
        DAILY_MISSION,
    }

    IEnumerator ShowAchievementPopup(popupType type)
    {
        this.workStatus = status.PENDING;
        // While paused, waits frame by frame in PENDING before any request is sent.
        while (isPaused)
        {
            yield return null;
        }
        this.workStatus = status.FETCH;

        // Cleared so results from an earlier round are not reused, since only okAction assigns
        // them.
        list = null;
        dailyMission = null;

        if (type == popupType.ACHIEVEMENT)
        {
            yield return StartCoroutine(ApiRequestFactory.GetUnconfirmedAchievementList()
            .Send<List<UnConfirmAchievement>>(
                okAction: r =>
                {
                    list = r;
                }
            ));

            // Each pane shows 0.2 s after the previous one: three achievements appear at 0, 0.2
            // and 0.4 s.
            float delay = 0f;
            foreach (UnConfirmAchievement achievement in list)
            {
                AchievementPopupPane pane = AddPane(paneCount++);
                pane.UnConfirmAchievement = achievement;
                pane.Show(delay);

                delay += 0.2f;
            }
        }
        else
        {
            yield return StartCoroutine(ApiRequestFactory.DailyMissionPopupList().Send<PlayerDailyMission>(
                okAction: r =>
                {
                    dailyMission = r;
                }
                ));

            AchievementPopupPane pane = AddPane(paneCount++);
            pane.dailyMission = dailyMission;
            pane.Show(0f);
        }
    }

    AchievementPopupPane AddPane(int paneCount)
    {
        AchievementPopupPane pane = NGUITools.AddChild(childObject, achievementPane).GetComponent<AchievementPopupPane>();
        pane.onClosePane = onClosePopupPane;
        // Added inactive; revealing it is left to pane.Show.
        pane.gameObject.SetActive(false);
        // サイズにマジックかましているので自動化するか注意
        pane.transform.localPosition = new Vector3(-400f, -(paneCount * 80f), -30f);

        return pane;
    }

    void onClosePopupPane(AchievementPopupPane p)
    {
        StartCoroutine(CompleteMissions(p));
    }

    /// <summary>
    /// A daily-mission pane reports a combat mission complete with its id and clear count, then
    /// confirms the popup. An achievement pane clears the whole unconfirmed list in one request.
    /// </summary>
    IEnumerator CompleteMissions(AchievementPopupPane p)
    {
        if (p.dailyMission != null)
        {
            if (p.dailyMission.combatDailyMissionType != null)
            {
                yield return StartCoroutine(ApiRequestFactory.DailyMissionNotifyComplete(p.dailyMission.missionId, p.dailyMission.clearCount)
                    .Send(null));             
            }

            yield return StartCoroutine(ApiRequestFactory.DailyMissionPopupConfirm().Send<bool>(null));
        }
        if (p.UnConfirmAchievement != null)
        {
            yield return StartCoroutine(ApiRequestFactory.ClearUnconfirmedAchievementList().Send<bool>(null));
        }
    }

    /// <summary>
    /// Shows a given mission without fetching and without checking workStatus, always at row 0.
    /// StartAnimation then sets DISPLAY, so CheckPopup is ignored until the panes close.
    /// </summary>
    public void ShowDailyMissionPopup(PlayerDailyMission mission)
    {
        AchievementPopupPane pane = AddPane(0);
        pane.onClosePane = onClosePopupPane;
        pane.dailyMission = mission;
        pane.Show(0);

        StartAnimation();    
    }

    public void Pause()
    {
        this.isPaused = true;
    }

    public void Unpause()
    {
        this.isPaused = false;
    }

    /// <summary>
    /// Starts in WAITING.
    /// </summary>
    void Awake()
    {
        this.workStatus = status.WAITING;
    }

    void OnDisable()
    {
        SessionUtil.UnregisterPlayerDataChangeAction(OnPlayerDataChanged);
    }
}
