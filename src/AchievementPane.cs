/*
 * Renders one achievement as a list entry that can be expanded. Assigning Achievement fills the
 * labels, progress bar and icons, and creates one AchievementDetailIcon per detail under the grid,
 * with the detail layer left hidden. OnToggle only flips isOpened and sets needUpdate. The next
 * Update then resizes the background and collider, swaps the sprite, shows or hides the details
 * and raises OnReposition so the owning table lays out again. SetActive shows the entry only when
 * its achieved state matches the requested tab.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Entity = Zenrilin.Model;

public class AchievementPane : MonoBehaviour
{
    public GameObject ribon;
    public Description description;
    public Reward reward;
    public ProgressBar progressBar;
    public Icon icon;
    public DetailIcon detailIcons;
    public UISprite bgSprite;

    /// <summary>
    /// Set by OnToggle and cleared at the end of Update, so each toggle is applied once, on the
    /// following frame.
    /// </summary>
    private bool needUpdate;
    public bool isOpened;

    private Achievement achievement;
    
    public event EventHandler OnReposition;

    public Achievement Achievement
    {
        get { return achievement; }
        set
        {
            achievement = value;
            description.name.text = achievement.name;
            description.description.text = achievement.description;
            NGUITools.SetActive(ribon, achievement.almostComplete);
            icon.label.text = string.Format("Lv.{0}", achievement.level);
            NGUITools.SetActive(icon.label.gameObject, achievement.level > 0);
            NGUITools.SetActive(reward.nepIcon, achievement.RewardMoneyType == MoneyType.NEP);
            NGUITools.SetActive(reward.gachaIcon, achievement.RewardMoneyType == MoneyType.GATCHAR_POINT);
            reward.label.text = string.Format("{0}", achievement.rewardAmount);
            // Single-shot or achieved entries show no progress: the bar layer is hidden and the
            // description moves down to y = -12.
            if(achievement.ViewType == AchievementViewType.SINGLE_ONCE || achievement.achieved) RepositionProgressBar();
            else
            {
                progressBar.label.text = string.Format("{0}/{1}", achievement.accumulateCount, achievement.clearedCount);
                // A zero clearedCount leaves the slider as it is instead of dividing by zero; for
                // example, 3 of 10 gives 0.3.
                if (achievement.clearedCount != 0)
                {
                    progressBar.slider.sliderValue = (float) achievement.accumulateCount/achievement.clearedCount;
                }
            }

            foreach (AchievementDetail detail in achievement.achievementDetails)
            {
                AddDetailPanel(detail);
            }

            // The grid lays out the new icons before the detail layer is hidden, so the entry
            // starts collapsed.
            detailIcons.grid.Reposition();
            NGUITools.SetActive(detailIcons.layer, false);
            isOpened = false;
            if (achievement.achieved)
            {
                // The collapsed sprites are ui_award0 for achieved and ui_award2 for not achieved,
                // and Update uses ui_award1 and ui_award3 when expanded; only achieved entries get
                // greyed text.
                bgSprite.spriteName = "ui_award0";
                description.name.color = new Color(0.8f, 0.8f, 0.8f);
                description.description.color = new Color(0.6f, 0.6f, 0.6f);
            }
            else
            {
                bgSprite.spriteName = "ui_award2";
            }

            icon.icon.spriteName = SpriteName.AchievementSpriteName(achievement.num);
        }
    }

    private void AddDetailPanel(AchievementDetail detail)
    {
        var achievementDetailIcon = NGUITools.AddChild(detailIcons.grid.gameObject, detailIcons.iconPrefab).GetComponent<AchievementDetailIcon>();
        achievementDetailIcon.AchievementDetail = detail;
    }

    private void RepositionProgressBar()
    {
        NGUITools.SetActive(progressBar.layer, false);
        description.layer.transform.localPosition = new Vector3(0, -12f, 0);
    }

    private void Update()
    {
        if (needUpdate)
        {
            if (isOpened)
            {
                // The expanded height is 188 and the collapsed height is 108; the BoxCollider gets
                // the same size so the click area follows the background.
                bgSprite.transform.localScale = new Vector3(600f, 188f, 1f);
                GetComponent<BoxCollider>().size = new Vector3(600f, 188f, 1f);
                if (achievement.achieved)
                {
                    bgSprite.spriteName = "ui_award1";
                }
                else
                {
                    bgSprite.spriteName = "ui_award3";
                }
                NGUITools.SetActive(detailIcons.layer, true);
            }
            else
            {
                bgSprite.transform.localScale = new Vector3(600f, 108f, 1f);
                GetComponent<BoxCollider>().size = new Vector3(600f, 108f, 1f);
                if (achievement.achieved)
                {
                    bgSprite.spriteName = "ui_award0";
                }
                else
                {
                    bgSprite.spriteName = "ui_award2";
                }
                // Collapsing resets the inner drag panel, so a reopened entry starts from its
                // initial scroll position.
                detailIcons.dragPanel.ResetPosition();
                NGUITools.SetActive(detailIcons.layer, false);
            }

            // The sender is this pane's GameObject; AchievementPanel responds by repositioning its
            // table.
            if (OnReposition != null) OnReposition(gameObject, EventArgs.Empty);

            needUpdate = false;
        }
    }

    public void OnToggle()
    {
        // Only MULTIPLE-view entries expand; other view types, and a pane with no achievement,
        // ignore the call.
        if (achievement == null || achievement.ViewType != AchievementViewType.MULTIPLE) return;
        needUpdate = true;
        isOpened = !isOpened;
    }

    public void SetActive(bool complete)
    {
        if (achievement != null)
        {
            // A pane without an achievement is left as it is.
            NGUITools.SetActive(gameObject, achievement.achieved == complete);
        }
    }

    [Serializable]
    public class Description
    {
        public GameObject layer;
        public UILabel name;
        public UILabel description;
    }

    [Serializable]
    public class Reward
    {
        public GameObject nepIcon;
        public GameObject gachaIcon;
        public UILabel label;
    }

    [Serializable]
    public class ProgressBar
    {
        public GameObject layer;
        public UILabel label;
        public UISlider slider;
    }

    [Serializable]
    public class Icon
    {
        public UILabel label;
        public UISprite icon;
    }

    [Serializable]
    public class DetailIcon
    {
        public GameObject layer;
        public UIDraggablePanel dragPanel;
        public UIGrid grid;
        public GameObject iconPrefab;
    }

}
