/*
 * Builds the scrollable ranking list and the separate own-rank row from ranking data. SetRecord
 * stores a RankingContainer and, a frame later, fills the own-rank row and one rank bar per entry,
 * then shows childObject. The entrance panel also calls ClearRecord, AddList and UpdateMyRank
 * directly for friend rankings. Clicking another player's bar requests that player's details and
 * opens FriendInformationPopup, with clicks disabled until the request finishes or fails.
 */
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EssenceDungeonRecord : MonoBehaviour
{
	public enum RecordDisplayType
	{
		OVERALL 	= 0,
		ONLY_FRIEND	= 1,
	}


	public GameObject childObject;

	public GameObject rankBarPrefab;
	public UIGrid rankGrid;
	public UIDraggablePanel dragPanel;
	/// <summary>
	/// Parent for the single own-rank bar; when null UpdateMyRank does nothing.
	/// </summary>
	public GameObject myRank = null;
	

	private RecordDisplayType recordDisplayType = RecordDisplayType.OVERALL;
	private RankingContainer rankingContainer;
	
	//----------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------
	
	private void Awake()
	{
		// List content stays hidden until Initialize has data, while this object stays active so
		// its coroutines can run.
		childObject.SetActive (false);
		base.gameObject.SetActive(true);
	}

	public void SetRecord(RankingContainer result)
	{
		rankingContainer = result;
		
		StartCoroutine(Initialize());
	}

	public void ClearRecord() {
		// Passing true includes inactive bars, so hidden rows are removed as well.
		foreach(EssenceDungeonRankBar eachChild in this.rankGrid.gameObject.GetComponentsInChildren<EssenceDungeonRankBar>(true)){
			UnityEngine.Object.Destroy(eachChild.gameObject);
		}
	}

	private IEnumerator Initialize()
	{
		yield return null;

		Player player = SessionUtil.FindPlayer();
				
		// Nothing is shown when either the ranking data or the player is missing.
		if (this.rankingContainer != null && player != null) {
			UpdateMyRank (player, 0);	
			AddList (rankingContainer.rankings);
			childObject.SetActive (true);		
		}	
	}

	public void UpdateMyRank (Player player, int myRankInFriend) {

		if (myRank != null) {
			// Removes any earlier own-rank bar so only one exists.
			foreach (EssenceDungeonRankBar eachChild  in this.myRank.GetComponentsInChildren<EssenceDungeonRankBar>(true)) {
				UnityEngine.Object.Destroy (eachChild.gameObject);	
			}
			
			var rankBarGo =  NGUITools.AddChild (myRank, rankBarPrefab);
			var rankBar = rankBarGo.GetComponent <EssenceDungeonRankBar>();
			// A myRankInFriend of 0 selects the overall rank; time, score, level and rank type
			// always come from the stored container, so SetRecord must have run first.
			rankBar.RankInfo = new EssenceDungeonRankBar.EssenceDungeonRankInfo
			{
				nickname = player.nickname,
				rank = myRankInFriend == 0 ? this.rankingContainer.myRank : myRankInFriend,
				timeInSecond = rankingContainer.playTime,
				score = rankingContainer.scrore,
				level = rankingContainer.level,
				myRankType = rankingContainer.myRankType,
				reviveCount = player.reviveCount
			};
			
		}
	}

	public void AddList(List<Ranking> list) {
		if (list != null) {
			foreach(Ranking eachrank in list) {
				var rankBarGo =  NGUITools.AddChild (this.rankGrid.gameObject, rankBarPrefab);
				var rankBar = rankBarGo.GetComponent <EssenceDungeonRankBar>();
				
				// Friend info Click Event
				UIButtonMessage button = rankBar.GetComponent<UIButtonMessage>();
				if(button != null)
					button.target = gameObject;
				
				rankBar.RankInfo = new EssenceDungeonRankBar.EssenceDungeonRankInfo
				{
					nickname = eachrank.nickname,
					rank = eachrank.rank,
					timeInSecond = eachrank.playTime,
					score = eachrank.score,
					level = eachrank.level,
					playerNo = eachrank.playerNum,
					reviveCount= eachrank.reviveCount
				};
				
			}
			
			// The grid repositions on its next update; the scroll is reset only while the drag
			// panel is active in the hierarchy.
			this.rankGrid.repositionNow = true;
			if (this.dragPanel.gameObject.activeInHierarchy)
				this.dragPanel.ResetPosition();
		}		
	}
	
	
	private void OnClickRankBar(UnityEngine.Object obj)
	{
		Player player = SessionUtil.FindPlayer();
		
		if (player != null && obj != null && obj is GameObject) {
			GameObject gameObject = obj as GameObject;
			
			EssenceDungeonRankBar rankBar = gameObject.GetComponent<EssenceDungeonRankBar>();
			
			// Skips rows without a player number and the player's own row.
			if (rankBar != null && rankBar.RankInfo != null && rankBar.RankInfo.playerNo > 0 && 
			    rankBar.RankInfo.playerNo != player.playerNum) {
				SceneManager.Instance.EnableClick(false);
				SceneManager.Instance.Popup("LoadingPopup").ShowProgress<FriendSearch>(
					ApiRequestFactory.FriendInfo(rankBar.RankInfo.playerNo),
					(result) => {
					onInformationFriend(result);
				},
					(errorCode, message) => {
					return onErrorApi(errorCode, message);
				}
				);
			}			
		}
	}
	
	void onInformationFriend(FriendSearch fs)
	{
		SceneManager.Instance.EnableClick(true);
		if(fs != null)
		{
			if(fs.deckInfo != null)
				fs.deckInfo.ForEach(m=>m.lockSell = 0);
			
			SceneManager.Instance.ShowPanel("FriendInformationPopup", new object[]{
				fs
			});
		}
	}
	
	private bool onErrorApi(int code, string msg)
	{
		SceneManager.Instance.EnableClick(true);
		return false;
	}
}
