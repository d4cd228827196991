/*
 * Drives one row of the daily mission list. Assigning `mission` fills the labels, progress bar,
 * icon and ribbon, adds monster or bait cards to the grid, and then calls InitPane to size and
 * skin the row for its opened or closed state. Clicking the row toggles it unless the mission is
 * COMPLETE or isEnable is false, and every relayout raises OnReposition so the owner can re-lay
 * its table. The owner must set isEnable and isOpened before assigning `mission`, because the
 * setter and InitPane read them.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class DailyMissionPane : MonoBehaviour
{
	public GameObject ribon;
	public Description description;
	public Reward reward;
	public ProgressBar progressBar;
	public Icon icon;
	public Button button;
	public UISprite bgSprite;
	public AudioClip clickSound;

	public GameObject monsterCardPrefab;
	public GameObject baitCardPrefab;
	public UIDraggablePanel dragPanel;
	public ZeusUIGrid grid;

	public event EventHandler OnReposition;
	public event EventHandler OnClickPane;
	public event EventHandler OnClickMissionButton;

	private Zenrilin.Model.PlayerDailyMission dailyMission;
	public bool isOpened;
	[HideInInspector]
	public DailyMissionPanel.TopInformation topInformation;
	public bool isEnable = true;
	public PlayerDailyMission mission
	{
		get { return dailyMission; }
		set {
			dailyMission = value;

			description.name.text = dailyMission.name;
			// A nonzero stageNum means the description is used as a format string with stageNum as
			// argument {0}; a zero stageNum shows it verbatim.
			if (dailyMission.stageNum != 0)
				description.description.text = string.Format(dailyMission.description, dailyMission.stageNum);
			else
				description.description.text = dailyMission.description;
			NGUITools.SetActive(ribon, dailyMission.type == MissionType.URGENCY);
			reward.label.text = dailyMission.rewardPoint.ToString();
			progressBar.label.text = string.Format("{0}/{1}", dailyMission.performCount, dailyMission.clearCount);
			// The guard avoids dividing by zero. For example, performCount 2 and clearCount 5 give
			// 0.4, and a clearCount of 0 leaves the slider at its previous value.
			if (dailyMission.clearCount != 0)
				progressBar.slider.sliderValue = dailyMission.performCount/ (float) dailyMission.clearCount;
			icon.icon.spriteName = string.Format("mission_{0}", mission.iconNum);

			// The OR keeps a row the caller already opened open, and a mission in PERFORM is
			// opened whatever isOpened was.
			isOpened = isOpened || dailyMission.status == MissionStatus.PERFORM;

			//몬스터
			if (dailyMission.displayType == MissionDisplyType.MONSTER)
			{
				if (monsterCardPrefab != null && grid != null && dailyMission.missionMonsters != null )
				{
					// Cards are added as new children of the grid, and this setter removes none of
					// the existing ones.
					foreach (MonsterCollectionData monster in dailyMission.missionMonsters)
					{
						MonsterCard card = NGUITools.AddChild(grid.gameObject, monsterCardPrefab).GetComponent<MonsterCard>();

						if (card != null)
						{
							card.StatField = MonsterField.MONSTER_NAME;
							card.MonsterCollectionData = monster;
							card.SetDraggablePanel(dragPanel, false);
							// Both a long press and a click on a monster card go to the same
							// handler.
							card.LongPressAction = OnPressMonsterCard;
							card.ClickAction = OnPressMonsterCard;
							card.FrameVisible = false;
						}
					}
				}
			
			}
			//미끼
			if (dailyMission.displayType == MissionDisplyType.BAIT)
			{
				if (baitCardPrefab != null && grid != null &&  dailyMission.bait!= null)
				{
					
						BaitCard card = NGUITools.AddChild(grid.gameObject, baitCardPrefab).GetComponent<BaitCard>();

						if (card != null)
						{
							card.framed = false;
							card.Bait = dailyMission.bait;
							card.baitName.gameObject.SetActive(true);
							

						}
					

				}
			}

			InitPane();
		}
	}

	/// <summary>
	/// Opens the monster info panel only for a card with a nonzero monsterNum whose data has
	/// captureFighterType or captureWorkerType set. It first hides the shared top information
	/// layer, which DailyMissionPanel.Restore shows again.
	/// </summary>
	private void OnPressMonsterCard(MonsterCard card)
	{

        if (card.MonsterCollectionData != null && card.MonsterCollectionData.monsterNum !=0)
        {

            if(card.MonsterCollectionData.captureFighterType || card.MonsterCollectionData.captureWorkerType)
            {
            if (topInformation != null)
            {
                topInformation.layer.SetActive(false);
            }
            SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", new object[] { card.MonsterCollectionData });
            }
        }
	}

	/// <summary>
	/// Sets the background height from the display type: 302 for monster, 240 for bait and 188 for
	/// normal when opened, and 108 when closed. It then picks the sprite, shows or hides the
	/// button, tints StateColor children and notifies listeners.
	/// </summary>
	private void InitPane()
	{
		if (isOpened)
		{
			//몬스터일경우
			if (mission.displayType == MissionDisplyType.MONSTER)
			{
				bgSprite.transform.localScale = new Vector3(620, 302, 1);
			}
			//미끼일경우
			else if (mission.displayType == MissionDisplyType.BAIT	)
			{
				bgSprite.transform.localScale = new Vector3(620, 240, 1);
			}
			
			//그 외의 경우
			else
			{
				bgSprite.transform.localScale = new Vector3(620, 188, 1);
			}

			// COMPLETE or disabled rows use ui_award1 when open and ui_award0 when closed; all
			// other rows use ui_award3 and ui_award2.
			if (dailyMission.status == MissionStatus.COMPLETE || isEnable == false)
				bgSprite.spriteName = "ui_award1";
			else
				bgSprite.spriteName = "ui_award3";
			// The button reads as cancel while the mission is in PERFORM and as take otherwise.
			button.label.text = Localization.Localize(dailyMission.status == MissionStatus.PERFORM ? "DAILY_MISSION_BUTTON_CANCEL" : "DAILY_MISSION_BUTTON_TAKE");
			button.layer.SetActive(true);
		}
		else
		{
			bgSprite.transform.localScale = new Vector3(620, 108, 1);
			// The collider is resized only in this branch, so once closed it stays 620 by 108
			// after the row reopens.
			GetComponent<BoxCollider>().size = new Vector3(620, 108, 1);

			if (dailyMission.status == MissionStatus.COMPLETE || isEnable == false)
				bgSprite.spriteName = "ui_award0";
			else
				bgSprite.spriteName = "ui_award2";

			//패널 reset position
			if (dragPanel != null 
				&& gameObject.activeSelf
				&& dailyMission.displayType == MissionDisplyType.MONSTER)
				dragPanel.ResetPosition();


			button.layer.SetActive(false);
		}
		// StateColor is enabled only when the mission is not COMPLETE and the row is enabled, and
		// inactive children are included.
		foreach (StateColor stateColor in GetComponentsInChildren<StateColor>(true))
			stateColor.Enable(dailyMission.status != MissionStatus.COMPLETE && isEnable);

		// The sender here is the GameObject, while the other two events pass the pane itself.
		if (OnReposition != null)
			OnReposition(gameObject, EventArgs.Empty);
	}

	/// <summary>
	/// Going through TogglePane means closing plays the click sound and does nothing for a COMPLETE
	/// or disabled row.
	/// </summary>
	public void ClosePane()
	{
		if (isOpened)
			TogglePane();
	}

	/// <summary>
	/// The row toggles before OnClickPane fires, so listeners already see the new isOpened value.
	/// </summary>
	private void OnClickPanel()
	{
		TogglePane();

		if (OnClickPane != null)
		{
			if(isEnable)
				OnClickPane(this, EventArgs.Empty);
		}
	}

	public void TogglePane()
	{
		// A COMPLETE or disabled row never changes state, plays no sound and is not relaid.
		if (dailyMission.status != MissionStatus.COMPLETE && isEnable)
		{
			if (clickSound != null)
				NGUITools.PlaySound(clickSound);

			isOpened = !isOpened;

			InitPane();
		}
	}

	/// <summary>
	/// Raised only while the row is enabled, with the pane as sender.
	/// </summary>
	private void OnClickButton()
	{
		if (OnClickMissionButton != null)
		{
			if(isEnable)
				OnClickMissionButton(this, EventArgs.Empty);
		}
		
	}

	/// <summary>
	/// The nested classes are Serializable so these widget groups can be assigned in the Unity
	/// inspector.
	/// </summary>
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
	public class Button
	{
		public UILabel label;
		public GameObject layer;
	}
}
