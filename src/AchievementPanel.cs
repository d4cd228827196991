/*
 * Screen that lists the player's achievements, with a tab switch between completed and not
 * completed. Show opens the loading popup and starts InitAchievements, which stores the
 * AchievementInfo returned by the API request. The Start coroutine waits for that result, creates
 * one AchievementPane per achievement, then reveals the panels and hides the popup. After that,
 * Update applies the tab filter whenever togglePressed is set, and panes report size changes
 * through OnReposition so the table is laid out again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using UnityEngine;
using Entity = Zenrilin.Model;

public class AchievementPanel : PanelBase
{
    public GameObject characterPanel;
    public GameObject topButtonPanel;
    public GameObject listPanel;
    public AchievementTopButton topButton;
    public UIDraggablePanel dragPanel;
    public UITable achievmentTable;
    public GameObject achievementPrefab;

    private AchievementInfo achievementInfo;

    /// <summary>
    /// Set at the end of Start and by the tab button; Update acts on it only once startComplete is
    /// true.
    /// </summary>
    private bool togglePressed;
    private bool showCompletedStuff;
    private bool startComplete;

    private bool resetPosition;
    private bool needReposition;

    void Awake()
    {
        topButton.OnToggle += OnClickToggle;
    }

    public override void Show(params object[] param)
    {
        SceneManager.Popup("LoadingPopup").Show();
        base.Show(param);
        StartCoroutine(InitAchievements());
    }

    IEnumerator Start()
    {
        while (achievementInfo == null || SceneManager == null)
        {
            yield return null;
        }

        // showCompletedStuff starts false, so uncleared entries are created active and cleared
        // ones inactive.
        foreach (Achievement ach in achievementInfo.unClearedAchievements)
        {
            AddAchievementPane(ach, !showCompletedStuff);
        }

        foreach (Achievement ach in achievementInfo.clearedAchievements)
        {
            AddAchievementPane(ach, showCompletedStuff);
        }

        // Makes the first Update after startComplete run the filter, the table layout and the
        // scroll reset.
        togglePressed = true;

        NGUITools.SetActive(characterPanel, true);
        NGUITools.SetActive(topButtonPanel, true);
        NGUITools.SetActive(listPanel, true);

        SceneManager.Popup("LoadingPopup").Hide();
        startComplete = true;
    }

    void AddAchievementPane(Achievement ach, bool active)
    {
        var achievementPane = NGUITools.AddChild(achievmentTable.gameObject, achievementPrefab).GetComponent<AchievementPane>();
        achievementPane.Achievement = ach;
        achievementPane.OnReposition += OnReposition;
        // Sends the pane's click message to this panel, where OnClickPanel handles it.
        UIButtonMessage uiButtonMessage = achievementPane.GetComponent<UIButtonMessage>();
        uiButtonMessage.target = gameObject;
        UIDragPanelContents uiDragPanelContents = achievementPane.GetComponent<UIDragPanelContents>();
        uiDragPanelContents.draggablePanel = dragPanel;
        NGUITools.SetActive(achievementPane.gameObject, active);
    }

    void Update()
    {
        if (startComplete && togglePressed)
        {
            // Inactive panes are included (true) so that the filter can reactivate hidden ones.
            var achievementPanes = achievmentTable.GetComponentsInChildren<AchievementPane>(true);
            foreach (AchievementPane achievementPane in achievementPanes)
            {
                achievementPane.SetActive(showCompletedStuff);
            }
            achievmentTable.Reposition();
            dragPanel.ResetPosition();
            togglePressed = false;
            resetPosition = false;
        }
        else if(resetPosition)
        {
            Debug.Log("resetPosition");
            dragPanel.ResetPosition();
            resetPosition = false;
        }
        else if(needReposition)
        {
            Debug.Log("needReposition");
            achievmentTable.repositionNow = true;
            needReposition = false;
        }
    }

    private void OnReposition(object sender, EventArgs e)
    {
        achievmentTable.Reposition();
    }

    void OnClickToggle(bool completed)
    {
        // Open panes are collapsed before the filter changes, so no pane stays expanded while
        // hidden.
        CloseAllPane();
        showCompletedStuff = completed;
        togglePressed = true;

    }

    private void CloseAllPane()
    {
        var achievementPanes = achievmentTable.GetComponentsInChildren<AchievementPane>(true);
        foreach (AchievementPane achievementPane in achievementPanes)
        {
            if(achievementPane.isOpened)
                achievementPane.OnToggle();
        }
    }

    void OnClickPanel(GameObject sender)
    {
        // 자신이 접혀 있다면
        AchievementPane pane = sender.GetComponent<AchievementPane>();
        // Clicking an open pane does nothing; clicking a closed one collapses the others first, so
        // this path leaves just that pane open.
        if (pane != null && !pane.isOpened)
        {
            CloseAllPane();
            pane.OnToggle();
        }
    }

    IEnumerator InitAchievements()
    {
        // The callback only stores the result; Start polls for achievementInfo rather than being
        // called from here.
        yield return StartCoroutine(ApiRequestFactory.GetAchievementList().Send<AchievementInfo>(delegate(AchievementInfo r)
        {
            achievementInfo = r;
            
        }));
    }
}
