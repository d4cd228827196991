using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The friends ("friend"): the friend list with its counts, the requests to accept, the requests
/// sent, the friends deleted, and the recommended players, each a row named by the player's number
/// (friend12, request12, pending12, deleted12, recommend12). A row's buttons act on its player:
/// OnClickGift sends a friend gacha gift, OnClickDelete deletes a friend, OnClickDeleteReal ends a
/// request or a deleted friend for good, OnClickAccept takes a request, OnClickRequest asks a
/// player, OnClickCard opens a player's card. OnClickSearch finds a player by the nickname typed
/// (a row search12). The recommender's rewards (a row reward10 for each level the list names)
/// are taken with OnClickReward.
/// </summary>
public class FriendPanel : PanelBase
{
	public UILabel friendCountLabel;
	public UILabel requestCountLabel;
	public UILabel pendingCountLabel;
	public UILabel recommendCountLabel;
	public UIGrid friendGrid;
	public UIGrid requestGrid;
	public UIGrid pendingGrid;
	public UIGrid deleteGrid;
	public UIGrid recommendGrid;
	public UIGrid searchGrid;
	public UIGrid rewardGrid;
	public GameObject rowPrefab;
	public UIInput searchInput;

	public override void Show(params object[] param)
	{
		base.Show(param);
		Load();
	}

	void Load()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<FriendsList>(ApiRequestFactory.GetFriendList(), SetList);
		SceneManager.Popup("LoadingPopup").ShowProgress<List<FriendRecommends>>(ApiRequestFactory.RecommendedFriends(), recommends =>
		{
			Fill(recommendGrid, "recommend", recommends.ConvertAll(r => new KeyValuePair<int, string>(r.playerNum, r.nickname)));
		});
	}

	void SetList(FriendsList list)
	{
		Player player = Zenrilin.Util.SessionUtil.FindPlayer();
		friendCountLabel.text = list.friendsCount + "/" + (player == null ? 0 : player.maxFriend);
		requestCountLabel.text = list.requestCount.ToString();
		pendingCountLabel.text = list.pendingCount.ToString();
		recommendCountLabel.text = list.recommendCount.ToString();
		Fill(friendGrid, "friend", Rows(list.friendsList));
		Fill(requestGrid, "request", Rows(list.requestList));
		Fill(pendingGrid, "pending", Rows(list.pendingList));
		Fill(deleteGrid, "deleted", Rows(list.deleteList));
		Fill(rewardGrid, "reward", (list.recommenderLevelList ?? new List<int>()).ConvertAll(level => new KeyValuePair<int, string>(level, "Lv " + level)));
	}

	static List<KeyValuePair<int, string>> Rows(List<Friends> friends)
	{
		return (friends ?? new List<Friends>()).ConvertAll(f => new KeyValuePair<int, string>(f.playerNum, f.nickname));
	}

	/// <summary>A grid's rows anew: one a player (or a level), named by its number, showing its name.</summary>
	void Fill(UIGrid grid, string prefix, List<KeyValuePair<int, string>> rows)
	{
		foreach (Transform child in grid.transform)
			Destroy(child.gameObject);
		foreach (KeyValuePair<int, string> row in rows)
		{
			GameObject go = NGUITools.AddChild(grid.gameObject, rowPrefab);
			go.name = prefix + row.Key;
			go.SetActive(true);
			go.GetComponentInChildren<UILabel>().text = row.Value;
		}
		grid.Reposition();
	}

	/// <summary>A request that changes the lists, then the lists again.</summary>
	void Act(ApiRequest request)
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<object>(request, r => Load());
	}

	void OnClickGift(int playerNum) { Act(ApiRequestFactory.SendFriendGacha(playerNum)); }
	void OnClickDelete(int playerNum) { Act(ApiRequestFactory.DeleteFriend(playerNum)); }
	void OnClickDeleteReal(int playerNum) { Act(ApiRequestFactory.DeleteFriendReal(playerNum)); }
	void OnClickAccept(int playerNum) { Act(ApiRequestFactory.AcceptFriend(playerNum)); }
	void OnClickRequest(int playerNum) { Act(ApiRequestFactory.RequestFriend(playerNum)); }
	void OnClickReward(int level) { Act(ApiRequestFactory.RequestReward(level)); }

	void OnClickCard(int playerNum)
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<FriendSearch>(ApiRequestFactory.FriendInfo(playerNum), fs => SceneManager.ShowPanel("FriendInformationPopup", fs));
	}

	void OnClickSearch()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<FriendSearch>(ApiRequestFactory.SearchFriend(searchInput.text), fs =>
		{
			Fill(searchGrid, "search", new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(fs.friendNum, fs.nickname) });
		});
	}
}
