/*
 * Fills the ranking list. SetRecord stores the container and, one frame later, rebuilds the
 * player's own bar under myRank from the container's totals, then appends one bar per ranked entry
 * to the grid. Each grid bar sends its button message back to this object. Clicking another
 * player's bar fetches that player's info and opens a popup for it. SetRecord only appends bars;
 * ClearRecord is what removes them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;

public class PlayerScoreList : MonoBehaviour
{
    public GameObject childObject;

    public GameObject rankBarPrefab;
    public UIGrid grid;
    public UIDraggablePanel dragPanel;

    public GameObject myRank;

    PlayerScoreContainer playerScoreContainer;

    /// <summary>
    /// Hides the content and activates the root. SetRecord calls this again so that the coroutine
    /// starts on an active object while the content stays hidden until it is filled.
    /// </summary>
    void Awake()
    {
        childObject.SetActive(false);
        gameObject.SetActive(true);
    }

    // 리스트 초기화
    public void ClearRecord()
    {
        // Passing true includes inactive bars, so hidden bars are removed too.
        PlayerScoreBar[] bars = grid.gameObject.GetComponentsInChildren<PlayerScoreBar>(true);
        
        foreach (PlayerScoreBar bar in bars)
        {
            GameObject.Destroy(bar.gameObject);
        }
    }

    // 랭킹 리스트 셋 //
    public void SetRecord(PlayerScoreContainer container)
    {
        // Awake must run before StartCoroutine, because a coroutine cannot start on an inactive
        // GameObject.
        Awake();
        playerScoreContainer = container;
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        // Waits one frame before building. Nothing is built unless both the container and a
        // session player exist.
        yield return null;

        Player player = Zenrilin.Util.SessionUtil.FindPlayer();

        if (playerScoreContainer != null && player != null)
        {
            // 내 전투력 //
            if (myRank != null)
            {
                // 이전 Bar 제거 //
                PlayerScoreBar[] bars = myRank.GetComponentsInChildren<PlayerScoreBar>(true);
                foreach (PlayerScoreBar bar in bars)
                {
                    GameObject.Destroy(bar.gameObject);
                }

                PlayerScoreBar playerBar = NGUITools.AddChild(myRank, rankBarPrefab).GetComponent<PlayerScoreBar>();
                // The player's own bar gets no playerNum, so it stays 0, and OnClickBar ignores
                // any click on it.
                playerBar.Score = new PlayerScore() {
                    nickname = player.nickname,
                    power = playerScoreContainer.myCombatPower,
                    rank = playerScoreContainer.rank, 
                    percent = playerScoreContainer.percent
                };
            }
            AddList(playerScoreContainer.combatPowers);
            childObject.SetActive(true);
        }

    }

    // 바 리스트 막 넣기 //
    public void AddList(List<PlayerScore> list)
    {
        if (list != null)
        {
            foreach (PlayerScore ps in list)
            {
                var bar = NGUITools.AddChild(grid.gameObject, rankBarPrefab).GetComponent<PlayerScoreBar>();
                UIButtonMessage message = bar.GetComponent<UIButtonMessage>();
                if (message != null)
                {
                    // Points the bar's UIButtonMessage at this list, which is how OnClickBar
                    // receives the clicked object as its argument.
                    message.target = gameObject;
                }
                bar.Score = ps;
            }
            // The grid re-lays out the new bars, and the drag panel is reset only when it is
            // active in the hierarchy.
            grid.repositionNow = true;
            if (dragPanel.gameObject.activeInHierarchy) {
                Debug.LogWarning("***********");
				dragPanel.ResetPosition();
            }
        }
    }

    // 클릭된 객체를 가져온다 //
    private void OnClickBar(UnityEngine.Object obj)
    {
        // Ignores clicks when there is no session player, on bars without a player number, and on
        // the player's own entry. Clicks are disabled while the info request runs, and both the
        // success and error handlers enable them again.
        var player = Zenrilin.Util.SessionUtil.FindPlayer();
        if (player != null && obj != null && obj is GameObject) {
            
			var o = obj as GameObject;
            var bar = o.GetComponent<PlayerScoreBar>();
            if (bar != null && bar.Score != null && bar.Score.playerNum > 0 && bar.Score.playerNum != player.playerNum) {
                SceneManager.Instance.EnableClick(false);
                SceneManager.Instance.Popup("LoadingPopup").ShowProgress<Zenrilin.Model.FriendSearch>(
                    ApiRequestFactory.FriendInfo(bar.Score.playerNum),
                    onInformationFriend,
                    onErrorApi
               );
            }
        }
    }


    void onInformationFriend(Zenrilin.Model.FriendSearch fs)
    {
        SceneManager.Instance.EnableClick(true);
        // A null result still re-enables clicks but opens nothing; otherwise lockSell is set to 0
        // on every deck monster before the popup opens.
        if (fs != null)
        {
            if (fs.deckInfo != null)
            {
                fs.deckInfo.ForEach((m) =>
                {
                    m.lockSell = 0;
                });
            }

            SceneManager.Instance.ShowPanel("FriendInformationPopup", fs);
        }
    }

    bool onErrorApi(int code, string msg)
    {
        SceneManager.Instance.EnableClick(true);
        return false;
    }
}
