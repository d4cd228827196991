/*
 * The ranking popup. Show requests the ranking through the loading popup, and on success the list
 * is cleared and refilled. The rank 1 entry is then looked up, and that player's info is fetched
 * and waited for before it is passed to the best-score view. Clicks are enabled again at the end.
 */
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Support;
using UnityEngine;

//랭킹 팝업tv
public class PlayerScorePopup : PanelBase
{
    public PlayerScoreList playerScoreList;
    public PlayerScoreBestScore playerScoreBestScore;

    PlayerScoreContainer playerScoreContainer = null;
    PlayerScore bestScore = null;

    void Awake()
    {
        // The list starts hidden; PlayerScoreList.SetRecord activates it later.
        playerScoreList.gameObject.SetActive(false);
    }

    public override void Show(params object[] param)
    {
        base.Show(param);
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress<PlayerScoreContainer>(
				ApiRequestFactory.PlayerScore(), onLoadComplete, onErrorAPI);
    }

    bool onErrorAPI(int code, string msg)
    {
        return false;
    }

    void onLoadComplete(PlayerScoreContainer result)
    {
        playerScoreContainer = result;
        StartCoroutine(InitializeRanking());
    }

    // 초기화 //
    IEnumerator InitializeRanking()
    {
        yield return null;
        if (playerScoreContainer != null)
        {
            // 랭킹 보드 초기화 //
            if (playerScoreList != null)
            {
                playerScoreList.ClearRecord();
                playerScoreList.SetRecord(playerScoreContainer);
            }

            // 압도적 1위 찾기 //
            bestScore = null;
            if (playerScoreContainer.combatPowers != null)
            {
                // Only an entry with rank exactly 1 in the returned list is used. If there is
                // none, the best-score view is left untouched.
                bestScore = playerScoreContainer.combatPowers.Find((s) => s.rank == 1);
                // Waiting on the request keeps the EnableClick(true) below from running until the
                // friend info has arrived or failed.
                if (bestScore != null)
                {
                    // 몬스터 덱 초기화 //
                    yield return StartCoroutine(ApiRequestFactory.FriendInfo(bestScore.playerNum).Send<Zenrilin.Model.FriendSearch>(onInformationFriend, onErrorApi));
                }
            }
        }

        // 잠시 접근 허용 //
		SceneManager.Instance.EnableClick(true);
    }

    void onInformationFriend(Zenrilin.Model.FriendSearch fs)
    {
        // bestScore is set before the request is sent, so here it refers to the player who was
        // fetched.
        if (fs != null && playerScoreBestScore)
        {
            if (fs.deckInfo != null)
            {
                fs.deckInfo.ForEach((m) =>
                {
                    m.lockSell = 0;
                });
            }
            playerScoreBestScore.Initialize(fs, bestScore);
        }
    }

    bool onErrorApi(int code, string msg)
    {
		SceneManager.Instance.EnableClick(true);
        return false;
    }

}
