/*
 * Shows the player's daily missions and the current and next reward cards. Show opens a loading
 * popup and requests the list, and every server reply for list, refresh or upgrade ends in
 * OnLoadList, which caches the result, rebuilds labels, mission rows and reward cards, and hides
 * the loading popup. Take and cancel send the selected row's longNum; on a true reply they patch
 * the cached missionResult and rebuild from it rather than fetching again. selectedMissionPane
 * marks the row the mission button acts on and is set by a row click or by a rebuild that creates
 * an opened row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class DailyMissionPanel : PanelBase
{
	public GameObject rewardCardPrefab;
	public TopInformation topInformation;
	public TopCounter topCounter;
	public UIImageButton buttonUpgrade;
	public GameObject buttonUpgradeGlow;
	public UIImageButton buttonRefresh;
	public UILabel buttonRefreshPrice;
	public GameObject buttonRewardGlow;
	public UILabel noPrevRewardLabel;
	public UILabel noNextRewardLabel;
	public UILabel bottomDescription;
	public GameObject currentCardParent;
	public GameObject nextCardParent;
	public AudioClip soundMonsterInformation;

	public GameObject rewardBoard;
	public UIDraggablePanel draggablePanel;
	public UITable table;

	public GameObject missionPanePrefab;
	public GameObject missionPaneMonsterPrefab;
	public GameObject missionPaneBaitPrefab;


	private DailyMissionResult missionResult;
	private DailyMissionRewardCard currentCard;
	private DailyMissionRewardCard nextCard;
	private DailyMissionPane selectedMissionPane;

	/// <summary>
	/// The reward board stays hidden until InitRewardCard fills it after the first reply.
	/// </summary>
	private void Awake()
	{
		rewardBoard.SetActive(false);
	}

	public override void Show( params object[] param)
	{
		// The loading popup shown here is hidden by OnLoadList once the list arrives.
		SceneManager.Popup("LoadingPopup").Show();
		base.Show(param);
		StartCoroutine( ServerApiRequest());
	}

	IEnumerator ServerApiRequest()
	{
		yield return StartCoroutine(ApiRequestFactory.DailyMissionList().Send<DailyMissionResult>(OnLoadList));
	}

	IEnumerator RefreshList()
	{
		yield return StartCoroutine(ApiRequestFactory.DailyMissionRefresh().Send<DailyMissionResult>(onRefreshComplete));
	}

	/// <summary>
	/// The loading popup is hidden at once, but the screen is rebuilt only when the player confirms
	/// the OK popup; onUpgradeComplete works the same way.
	/// </summary>
	private void onRefreshComplete(DailyMissionResult r)
	{
		SceneManager.Popup("LoadingPopup").Hide();
		SceneManager.Popup("CommonPopup").Show(
			CommonPopup.ButtonType.OK,
			"DAILYMISSION_REFRESH_COMPLETE",
			delegate ()
			{
				OnLoadList(r);
			});
	}

	IEnumerator MissionUpgrade()
	{
		yield return StartCoroutine(ApiRequestFactory.DailyMissionUpgrade().Send<DailyMissionResult>(onUpgradeComplete));
	}

	private void onUpgradeComplete(DailyMissionResult r)
	{
		SceneManager.Popup("LoadingPopup").Hide();
		SceneManager.Popup("CommonPopup").Show(
			CommonPopup.ButtonType.OK,
			"DAILYMISSION_UPGRADE_COMPLETE",
			delegate ()
			{
				OnLoadList(r);
			});
	}

	/// <summary>
	/// The coroutine reads the mission from the given row, while the reply handler looks up
	/// selectedMissionPane instead.
	/// </summary>
	IEnumerator TakeMission(DailyMissionPane pane)
	{
		PlayerDailyMission mission = pane.mission;
		yield return StartCoroutine(ApiRequestFactory.DailyMissionPerform(mission.longNum).Send<bool>(OnCompleteTakeMission));
	}

	IEnumerator CancelMission(DailyMissionPane pane)
	{
		PlayerDailyMission mission = pane.mission;
		yield return StartCoroutine(ApiRequestFactory.DailyMissionCancel(mission.longNum).Send<bool>(OnCompleteCancelMission));
	}

	/// <summary>
	/// On success the matching mission is found by longNum and marked PERFORM, and one mission is
	/// taken from remainMissionCount, so 3 becomes 2. On failure the unchanged cached data is
	/// rebuilt.
	/// </summary>
	private void OnCompleteTakeMission(bool result)
	{
		if (result && selectedMissionPane != null)
		{
			foreach (PlayerDailyMission item in missionResult.playerDailyMissions)
			{
				if (selectedMissionPane.mission.longNum == item.longNum)
				{
					missionResult.remainMissionCount--;
					item.status = MissionStatus.PERFORM;
					break;
				}
			}
		}

		OnLoadList(missionResult);
	}

	/// <summary>
	/// A successful cancel marks the mission RECEIVE and leaves remainMissionCount as it is.
	/// </summary>
	private void OnCompleteCancelMission(bool result)
	{
		if (result && selectedMissionPane != null)
		{
			foreach (PlayerDailyMission item in missionResult.playerDailyMissions)
			{
				if (selectedMissionPane.mission.longNum == item.longNum)
				{
					item.status = MissionStatus.RECEIVE;
					break;
				}
			}
		}

		OnLoadList(missionResult);
	}

	/// <summary>
	/// missionResult is stored first because InitLabel and AddMissionPane read the cached field as
	/// well as the argument.
	/// </summary>
	private void OnLoadList(DailyMissionResult result)
	{
		missionResult = result;

		InitLabel(result);
		InitPane(result);
		InitRewardCard(result);

		SceneManager.Popup("LoadingPopup").Hide();
	}

	private void InitPane(DailyMissionResult result)
	{
		foreach (DailyMissionPane pane in table.GetComponentsInChildren<DailyMissionPane>(true))
			NGUITools.Destroy(pane.gameObject);

		// The comparator moves PERFORM missions back and COMPLETE missions forward, and Reverse
		// then puts a PERFORM mission first and COMPLETE missions last. List.Sort is unstable, so
		// the order among the other missions is not preserved.
		result.playerDailyMissions.Sort(
			(x, y) =>
			{
				return (x.status == MissionStatus.PERFORM || y.status == MissionStatus.COMPLETE ? 1 : (y.status == MissionStatus.PERFORM || x.status == MissionStatus.COMPLETE ? -1 : 0));
			}
		);
		result.playerDailyMissions.Reverse();

		bool alreadyPerform = (result.playerDailyMissions.Find(obj => obj.status == MissionStatus.PERFORM) != null);
		// Only the first row can start opened, and only when no mission is in PERFORM and some
		// missions remain.
		bool open = !alreadyPerform && result.remainMissionCount > 0;
		
		foreach (PlayerDailyMission mission in result.playerDailyMissions)
		{
			AddMissionPane(mission, alreadyPerform, open);

			// open passes to the next row only while the current mission is COMPLETE. For example,
			// with open true, [RECEIVE, RECEIVE] passes true to the first row and false to the
			// second.
			if (mission.status == MissionStatus.COMPLETE && open)
				open = true;
			else
				open = false;
		}

		// Grid 보정
		table.repositionNow = true;
	}

	private void AddMissionPane(PlayerDailyMission mission, bool alreadyPerform, bool open)
	{
		DailyMissionPane pane = null;

		//다른 종류의 도전을 할 경우 타입별 prefab으로 생성하여 따로 처리해야 한다
		switch(mission.displayType)
		{
		case MissionDisplyType.BAIT:
			pane = NGUITools.AddChild(table.gameObject, missionPaneBaitPrefab).GetComponent<DailyMissionPane>();
			break;

		case MissionDisplyType.MONSTER:
			pane = NGUITools.AddChild(table.gameObject, missionPaneMonsterPrefab).GetComponent<DailyMissionPane>();
			break;

		case MissionDisplyType.NORMAL:
			pane = NGUITools.AddChild(table.gameObject, missionPanePrefab).GetComponent<DailyMissionPane>();
			break;
		}
			
		if (pane != null)
		{
			pane.topInformation = topInformation;
			// A row is enabled when no mission is in PERFORM, missions remain and rewardPoint is
			// below maxRewardPoint; the PERFORM mission is always enabled. For example, with 100
			// of 100 points every other row is disabled.
			pane.isEnable = (!alreadyPerform && missionResult.remainMissionCount > 0 && missionResult.maxRewardPoint > missionResult.rewardPoint) || (mission.status == MissionStatus.PERFORM); ;
			// Because && binds tighter than ||, a mission in PERFORM is opened regardless of the
			// other conditions.
			pane.isOpened = open && (mission.status != MissionStatus.COMPLETE) && (missionResult.maxRewardPoint > missionResult.rewardPoint) || (mission.status == MissionStatus.PERFORM);
			// Assigned after isEnable and isOpened because the setter runs InitPane, which reads
			// both.
			pane.mission = mission;
			pane.OnReposition += OnReposition;
			pane.OnClickMissionButton += OnClickMissionButton;
			pane.OnClickPane += OnClickMissionPane;

			var panel = pane.gameObject.GetComponent<UIDragPanelContents>();
			panel.draggablePanel = draggablePanel;

			NGUITools.SetActive(pane.gameObject, true);

			// When several rows open, the last one created becomes the selected row.
			if (pane.isOpened)
				selectedMissionPane = pane;
		}
	}

	/// <summary>
	/// The clicked row becomes the selected one and every other row under this panel is closed
	/// through ClosePane.
	/// </summary>
	private void OnClickMissionPane(object sender, EventArgs e)
	{
		selectedMissionPane = sender as DailyMissionPane;

		foreach (DailyMissionPane pane in GetComponentsInChildren<DailyMissionPane>(true))
		{
			if (pane != selectedMissionPane)
				pane.ClosePane();
		}
	}

	private void OnClickMissionButton(object sender, EventArgs e)
	{
		DailyMissionPane missionPane = sender as DailyMissionPane;
		// The click is ignored unless a row is selected and open. PERFORM is read from the clicked
		// row, but the take and cancel calls act on selectedMissionPane.
		if (missionPane == null || selectedMissionPane == null || !selectedMissionPane.isOpened)
			return;

		bool alreadyPerform = missionPane.mission.status == MissionStatus.PERFORM;
		if (alreadyPerform)
		{
			SceneManager.Popup("CommonPopup").Show(
				CommonPopup.ButtonType.OK_CANCEL,
				"DAILY_MISSION_CANCEL_CONFIRM",
				delegate ()
				{
					OnCancelMission();
				});
		}
		else
		{
			// With no missions left, only an information popup appears, with missionCount filled
			// into the localized text.
			if (missionResult.remainMissionCount <= 0)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.Format(Localization.Localize("DAILY_MISSION_DONE"), missionResult.missionCount));
			}
			else
			{
				SceneManager.Popup("CommonPopup").Show(
					CommonPopup.ButtonType.OK_CANCEL,
					"DAILY_MISSION_CONFIRM",
					() =>
					{
						OnTakeMission();
					});
				
			}
		}
	}

	/// <summary>
	/// Shows points, grade and the remaining count, and enables the upgrade and refresh buttons
	/// from the same conditions the rows use.
	/// </summary>
	private void InitLabel(DailyMissionResult result)
	{
		topInformation.mypoint.text = result.rewardPoint.ToString();
		topInformation.totalpoint.text = string.Format("/{0}", result.maxRewardPoint);
		topInformation.grade.text = result.missionGrade.ToString();

		topCounter.count.text = result.remainMissionCount.ToString();
		topCounter.totalCount.text = string.Format("/{0}", result.missionCount);

		bool alreadyPerform = (result.playerDailyMissions.Find(obj => obj.status == MissionStatus.PERFORM) != null);

		buttonRefreshPrice.text = result.refreshPrice.ToString();
		// Upgrade needs no mission in PERFORM and the server's dailyMissionGradeUp flag, and its
		// glow follows the button.
		buttonUpgrade.isEnabled = !alreadyPerform && result.dailyMissionGradeUp;
		buttonUpgradeGlow.SetActive(buttonUpgrade.isEnabled);
		// Refresh uses the same rule as row isEnable, minus the PERFORM exception, and the bottom
		// text switches to DESC2 whenever refresh is disabled.
		buttonRefresh.isEnabled = !alreadyPerform && result.remainMissionCount > 0 && missionResult.maxRewardPoint > missionResult.rewardPoint;

		if(!buttonRefresh.isEnabled )
			bottomDescription.text = Localization.Localize("DAILY_MISSION_DESC2");
		else
			bottomDescription.text = Localization.Localize("DAILY_MISSION_DESC1");
	}

	/// <summary>
	/// Both reward cards are destroyed and rebuilt on every reload, and a null reward leaves its
	/// slot empty.
	/// </summary>
	private void InitRewardCard(DailyMissionResult result)
	{
		if (currentCard != null)
		{
			NGUITools.Destroy(currentCard.gameObject);
			currentCard = null;
		}

		if (nextCard != null)
		{
			NGUITools.Destroy(nextCard.gameObject);
			nextCard = null;
		}

		if (result.currentReward != null)
			currentCard = AddRewardCard(currentCardParent, result.currentReward);

		if (noPrevRewardLabel != null)
			noPrevRewardLabel.gameObject.SetActive(result.currentReward == null);

		if (result.nextReward != null)
			nextCard = AddRewardCard(nextCardParent, result.nextReward);
		
		// The glow appears once rewardPoint reaches maxRewardPoint.
		buttonRewardGlow.SetActive(result.rewardPoint >= result.maxRewardPoint);

		rewardBoard.SetActive(true);
	}

	private DailyMissionRewardCard AddRewardCard(GameObject parent, DailyMissionReward reward)
	{
		DailyMissionRewardCard rewardCard = NGUITools.AddChild(parent, rewardCardPrefab).GetComponent<DailyMissionRewardCard>();
        rewardCard.dailyMissionReward = reward;
		// A card click ignores its arguments and opens the reward list panel with the cached
		// result.
		rewardCard.OnClickCard += (sender, e) => OnClickRewardList();
		rewardCard.OnLongPressMonster += OnPressMonsterCard;
		rewardCard.OnPressMonster += OnPressMonsterCard;

		return rewardCard;
	}

	/// <summary>
	/// Reacts only to MonsterCard senders, which DailyMissionRewardCard passes when forwarding its
	/// monster card events. The top information layer hidden here is shown again in Restore.
	/// </summary>
	private void OnPressMonsterCard(object sender, EventArgs e)
	{
		if (sender is MonsterCard)
		{
			topInformation.layer.SetActive(false);

			if (soundMonsterInformation != null)
				NGUITools.PlaySound(soundMonsterInformation);
			
			SceneManager.ShowPanel("BookMonsterInfoPanel", new object[] { (sender as MonsterCard).MonsterCollectionData });
		}
			
	}

	/// <summary>
	/// Checks run in this order: player present, list loaded, enough NEP for refreshPrice
	/// (otherwise the charge popup opens), and then a confirm popup with the price.
	/// </summary>
	private void OnClickRefresh()
	{
		Player player = SessionUtil.FindPlayer();
		if (player == null)
		{
			SceneManager.ShowAlert("NO_PLAYER_INFORMATION");
			return;
		}
		else if (missionResult == null)
		{
			return;
		}
		else if (player.HasMoney(MoneyType.NEP, missionResult.refreshPrice) == false)
		{
			SceneManager.PopupChargeMoney(MoneyType.NEP);
			return;
		}

		if (missionResult != null)
		{
			SceneManager.Popup("CommonPopup").Show(
				CommonPopup.ButtonType.OK_CANCEL,
				string.Format(Localization.Localize("DAILY_REFRESH_CONFIRM"), missionResult.refreshPrice),
				() =>
				{
					OnRefresh();
				});
		}
		else
		{
			SceneManager.ShowAlert("DAILY_COULDNT_REFRESH");
		}
	}

	/// <summary>
	/// The confirm popup appears only when a result is cached and the server allows a grade-up;
	/// otherwise an alert is shown.
	/// </summary>
	private void OnClickUpgrade()
	{
		if (missionResult != null && missionResult.dailyMissionGradeUp)
		{
			SceneManager.Popup("CommonPopup").Show(
				CommonPopup.ButtonType.OK_CANCEL,
				"DAILY_UPGRADE_CONFIRM",
				() =>
				{
					OnUpgrade();
				});
		}
		else
		{
			SceneManager.ShowAlert("DAILY_COULDNT_UPGRADE");
		}
	}

	private void OnClickRewardList()
	{
		SceneManager.ShowPanel("DailyMissionRewardPanel", new object[]{missionResult});
	}

	private void OnRefresh()
	{
		SceneManager.Popup("LoadingPopup").Show();
		StartCoroutine(RefreshList());
	}

	private void OnUpgrade()
	{
		SceneManager.Popup("LoadingPopup").Show();
		StartCoroutine(MissionUpgrade());
	}

	/// <summary>
	/// Shows again the top information layer that the monster info panel hid.
	/// </summary>
	public override void Restore( object param)
	{
		base.Restore(param);

		topInformation.layer.SetActive(true);
	}

	/// <summary>
	/// Needs a selected row; the loading popup shown here is hidden by OnLoadList when the reply is
	/// handled.
	/// </summary>
	private void OnCancelMission()
	{
		if (selectedMissionPane == null)
			return;
			
		SceneManager.Popup("LoadingPopup").Show();
		StartCoroutine(CancelMission(selectedMissionPane));
	}

	private void OnTakeMission()
	{
		if (selectedMissionPane == null)
			return;
			
		SceneManager.Popup("LoadingPopup").Show();
		StartCoroutine(TakeMission(selectedMissionPane));
	}

	private void Update()
	{
	}

	/// <summary>
	/// Any row's relayout makes the table reposition every row.
	/// </summary>
	private void OnReposition(object sender, EventArgs e)
	{
		table.repositionNow = true;
	}

	[Serializable]
	public class TopInformation
	{
		public GameObject layer;
		public UILabel grade;
		public UILabel mypoint;
		public UILabel totalpoint;
	}

	[Serializable]
	public class TopCounter
	{
		public UILabel count;
		public UILabel totalCount;
	}
}
