/*
 * Fills a grid with one RewardListItem per daily reward entry and shows it; a null or empty list
 * hides the whole list instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class DailyRewardList : MonoBehaviour
{
    public GameObject rewardListItemPrefab;

    public UIGrid grid;

    /// <summary>
    /// Set after the first build, so later Initialize calls only show the list again rather than
    /// adding a second set of items.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Initialize the specified dailyRewardList.
    /// </summary>
    /// <param name="dailyRewardList">Daily reward list.</param>
    public void Initialize(List<PlayerDailyRewardInfo> dailyRewardList)
    {
        if (dailyRewardList == null || dailyRewardList.Count <= 0)
        {
            base.gameObject.SetActive(false);
            return;
        }
        if (!this.initialized)
        {
            foreach (PlayerDailyRewardInfo current in dailyRewardList)
            {
                GameObject gameObject = NGUITools.AddChild(this.grid.gameObject, this.rewardListItemPrefab);
                RewardListItem component = gameObject.GetComponent<RewardListItem>();
                component.Initialize(current);
            }
            this.rewardListItemPrefab.SetActive(false);
            this.grid.repositionNow = true;
            this.initialized = true;
        }
        base.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raised when click close
    /// </summary>
    private void OnClickClose()
    {
        // Hides the list; its items stay in the grid for the next Initialize.
        base.gameObject.SetActive(false);
    }
}
