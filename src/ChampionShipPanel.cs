/*
 * Drives the championship screen. Show fetches the ranking, the reward table and the player's
 * record history in three separate loading-popup requests, and fills the info view straight away
 * without waiting for them. The ranking response starts SetRank, which rebuilds the scrolling list
 * of rank bars and the pinned bar for the player. The other two responses are stored in fields
 * that the reward and record buttons read later. Start separately waits for the scene manager and
 * loads the theme list to find the theme the shortcut button opens. Clicking another player's bar
 * opens that player's profile.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class ChampionShipPanel : PanelBase
{
    public UIDraggablePanel rankDragPanel;
    public GameObject rankGrid;
    public ChampionShipRankBar myRankBar;
    public GameObject rankBarPrefab;
    
    public ChampionShipInfoView infoView;
	Player player;
    Theme targetTheme;

    /// <summary>
    /// rewards starts as an empty instance created in Start and is replaced by the reward response;
    /// records stays null until its response arrives.
    /// </summary>
    ChampionshipRewards rewards;
    ChampionshipRecords records;

	IEnumerator Start()
    {
        rewards = new ChampionshipRewards();
        // API : Theme List
        while (this.SceneManager == null)
        {
            yield return null;
        }

        yield return this.SceneManager.Popup("LoadingPopup").ShowProgress<List<Theme>>(ApiRequestFactory.GetThemeList(), delegate(List<Theme> r)
        {
            // The match reads player, which Show assigns, so this callback needs Show to have run
            // before the theme list arrives; targetTheme stays null if no theme matches.
            targetTheme = r.Find(t => t.themeNum == player.playerRallyHistory.themeNum);
        }, null);
    }

	public override void Show(params object[] param)
	{
        base.Show();

        player = SessionUtil.FindPlayer();
        this.SceneManager.Popup("LoadingPopup").ShowProgress<List<List<RallyRank>>>(ApiRequestFactory.GetChampionshipRanking(), onLoadCompleteRanking, onApiError);
        // Without rally history the reward request is made with list number 0.
        this.SceneManager.Popup("LoadingPopup").ShowProgress<ChampionshipRewards>(ApiRequestFactory.GetChampionshipReward(player.playerRallyHistory != null ? player.playerRallyHistory.rallyListNum : 0), delegate(ChampionshipRewards r)
        {
            rewards = r;
        }, onApiError);
        this.SceneManager.Popup("LoadingPopup").ShowProgress<ChampionshipRecords>(ApiRequestFactory.GetChampionshipRecord(player.playerNum), delegate(ChampionshipRecords r)
        {
            records = r;
        }, onApiError);
		// infomation
        infoView.Init();
		
	}

    private void onLoadCompleteRanking(List<List<RallyRank>> result)
    {
        StartCoroutine(SetRank(result));
    }

    /// <summary>
    /// Error 705 is shown to the user with its message and returns true; any other code is only
    /// logged and returns false.
    /// </summary>
    private bool onApiError(int code, string msg)
    {
        switch (code)
        {
            case 705:
                this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null, null);
                return true;
            default:
                Debug.Log(code + " : " + msg);
                break;
        }

        return false;
    }

    /// <summary>
    /// 랭킹 정보 변경
    /// </summary>
    IEnumerator SetRank(List<List<RallyRank>> rank)
    {
        // Waits one frame before touching the grid.
        yield return null;

        if (rank != null)
        {
            int rk = 1;

            // Fallback entry for the pinned bar, built from local player data with rank 0 when the
            // history has no rank; it is replaced if the player appears in the list.
            RallyRank myRank = new RallyRank();
            myRank.nickname = player.nickname;
            myRank.playerNum = player.playerNum;
            myRank.rank = player.playerRallyHistory.myRank != null ? (int)player.playerRallyHistory.myRank.rank : 0;
            myRank.reviveCount = player.reviveCount;
            myRank.point = player.playerRallyHistory.nowPoint;
            
            // Old bars are destroyed from the last child to the first before the new ones are
            // added.
            for (int c = rankGrid.transform.childCount - 1; c >= 0; c--)
            {
                NGUITools.Destroy(rankGrid.transform.GetChild(c).gameObject);
            }

			// The nested lists are flattened in order and numbered with one running counter, so
			// groups of 3 and 2 entries get ranks 1 to 5.
			for (int i = 0; i < rank.Count; i++)
            {
				for (int j = 0; j < rank[i].Count; j++)
				{
                    ChampionShipRankBar bar = NGUITools.AddChild(rankGrid, rankBarPrefab).GetComponent<ChampionShipRankBar>();
                    UIButtonMessage message = bar.GetComponent<UIButtonMessage>();
                    if (message != null)
                    {
                        // Points the bar's button message at this panel so a click can reach
                        // OnClickRankBar.
                        message.target = gameObject;
                    }

                    rank[i][j].rank = rk++;
					if (player.playerNum == rank[i][j].playerNum)
					{
						// The player's own row takes the server rank from the history instead of
						// the running counter, and it becomes the pinned entry.
						rank[i][j].rank = (int)player.playerRallyHistory.myRank.rank;
                        myRank = rank[i][j];
                        bar.SetRankBar(rank[i][j], true, player);
					}
					else
					{
                        bar.SetRankBar(rank[i][j], false, player);
					}
				}
			}

            // The grid is asked to lay out the new children again, and the scroll is reset only
            // when the drag panel is active in the hierarchy.
            rankGrid.GetComponent<UIGrid>().repositionNow = true;
            myRankBar.SetRankBar(myRank, true, player);

            if (rankDragPanel.gameObject.activeInHierarchy)
            {
                rankDragPanel.ResetPosition();
            }
		}
    }

    private void OnClickRankBar(UnityEngine.Object obj)
    {
        if (player != null && obj != null && obj is GameObject)
        {
            GameObject rankBtn = obj as GameObject;
            ChampionShipRankBar bar = rankBtn.GetComponent<ChampionShipRankBar>();
            // Only bars for other players with a positive player number open a profile; the
            // player's own bar does nothing.
            if (bar != null && bar.ranking != null && bar.ranking.playerNum > 0 && bar.ranking.playerNum != player.playerNum)
            {
                // Clicks stay disabled until onInformationFriend or the error handler turns them back on.
                SceneManager.Instance.EnableClick(false, 0.0f);
                SceneManager.Instance.Popup("LoadingPopup").ShowProgress<FriendSearch>(ApiRequestFactory.FriendInfo(bar.ranking.playerNum), onInformationFriend, delegate(int code, string msg)
                {
                    SceneManager.Instance.EnableClick(true, 0.0f);
                    return onApiError(code, msg);
                });
            }
        }
    }

    private void OnClickMyRecord()
    {
        // records may still be null if its request has not finished, which makes the popup hide
        // itself.
        this.SceneManager.Popup<ChampionShipRecordPopup>("ChampionShipRecordPopup").Show(records);
    }

    private void onInformationFriend(FriendSearch fs)
    {
        // Clicks are re-enabled on success, then lockSell is cleared on each deck monster before
        // the result is passed to the friend information panel.
        SceneManager.Instance.EnableClick(true, 0.0f);
        if (fs != null)
        {
            if (fs.deckInfo != null)
            {
                fs.deckInfo.ForEach(m => m.lockSell = 0);
            }
            SceneManager.Instance.ShowPanel("FriendInformationPopup", new object[] { fs });
        }
    }

    private void OnClickReward()
    {
        List<ChampionshipReward> rewardInfo = new List<ChampionshipReward>();

        // Picks the reward list that matches the competition type and keeps only entries for the
        // player's theme; an unknown type or a missing list leaves an empty list.
        switch (player.playerRallyHistory.compType)
        {
            case ChampionshipRewardType.BAIT:
                if (rewards.baitComp != null)
                {
                    rewardInfo = rewards.baitComp.FindAll(obj => obj.themeNum == player.playerRallyHistory.themeNum);
                }
                break;
            case ChampionshipRewardType.NEP:
                if (rewards.nepComp != null)
                {
                    rewardInfo = rewards.nepComp.FindAll(obj => obj.themeNum == player.playerRallyHistory.themeNum);
                }
                break;
            case ChampionshipRewardType.GEM:
                if (rewards.gemComp != null)
                {
                    rewardInfo = rewards.gemComp.FindAll(obj => obj.themeNum == player.playerRallyHistory.themeNum);
                }
                break;
            case ChampionshipRewardType.SPECIAL:
                if (rewards.specialComp != null)
                {
                    rewardInfo = rewards.specialComp.FindAll(obj => obj.themeNum == player.playerRallyHistory.themeNum);
                }
                break;
            default:
                break;
        }

        
        if (rewardInfo == null)
        {
            Debug.Log("No reward");
            return;            
        }

        bool achieve = false;

        // Rally number 5 counts as achieved only once time has run out; other rallies are achieved
        // when nowPoint reaches clearPoint.
        switch (player.playerRallyHistory.rallyNo)
        {
            case 5:
                if (player.playerRallyHistory.leftTime <= 0)
                {
                    achieve = true;
                }
                
                break;
            default:
                if (player.playerRallyHistory.clearPoint <= player.playerRallyHistory.nowPoint)
                {
                    achieve = true;
                }
                break;
        }

        // Maps the rank to a reward tab index: ranks 1, 2 and 3 give 0, 1 and 2; 4 to 10 gives 3;
        // 11 to 50 gives 4; 51 to 100 gives 5; above 100 gives 6. For example, rank 37 gives 4.
        // With no rank the index stays -1, which matches no tab.
        int rewardConfirm = -1;

        if (player.playerRallyHistory.myRank != null && player.playerRallyHistory.myRank.rank > 0)
        {
            if (player.playerRallyHistory.myRank.rank == 1)
            {
                rewardConfirm = 0;
            } else if (player.playerRallyHistory.myRank.rank == 2)
            {
                rewardConfirm = 1;
            } else if (player.playerRallyHistory.myRank.rank == 3)
            {
                rewardConfirm = 2;
            } else if (3 < player.playerRallyHistory.myRank.rank && player.playerRallyHistory.myRank.rank < 11)
            {
                rewardConfirm = 3;
            } else if (10 < player.playerRallyHistory.myRank.rank && player.playerRallyHistory.myRank.rank < 51)
            {
                rewardConfirm = 4;
            } else if (50 < player.playerRallyHistory.myRank.rank && player.playerRallyHistory.myRank.rank < 101)
            {
                rewardConfirm = 5;
            } else
            {
                rewardConfirm = 6;
            }
        }

        // The last argument tells the popup that the rally has ended.
        this.SceneManager.Popup<ChampionShipRewardPopup>("ChampionShipRewardPopup").Show(rewardInfo, player.playerRallyHistory.compType, achieve, rewardConfirm, player.playerRallyHistory.leftTime <= 0);
    }
    
    private void OnClickShotCut()
    {
        // targetTheme comes from the theme list loaded in Start and can be null if that lookup
        // found nothing.
        this.SceneManager.GoToScene<Theme>("stage", targetTheme);
    }
}
