/*
 * Shows one reward tier. Assigning dailyMissionReward writes the required points and amount,
 * clears selection, adds a monster card when the reward has a monster, and enables StateColor
 * children from reward.reward. The monster card's long press and click are forwarded as
 * OnLongPressMonster and OnPressMonster with the MonsterCard as sender, while clicking the card
 * itself raises OnClickCard with this card.
 */
using System;
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;

public class DailyMissionRewardCard : MonoBehaviour
{
	public UILabel	labelPoint;
	public UILabel	labelAmount;
	public GameObject	monsterCardParent;
	public GameObject monsterCardPrefab;
	public AudioClip soundOnClick;
	public GameObject bgFrame;

	[HideInInspector]
	public UIDraggablePanel dragPanel;

	private bool		isSelected = false;
	private DailyMissionReward	reward;
	public bool forceSound = true;

	public event EventHandler		OnPressMonster;
	public event EventHandler		OnLongPressMonster;
	public event EventHandler		OnClickCard;

	public DailyMissionReward dailyMissionReward
	{
		get { return reward; }
		set
		{
			reward = value;
			
			// Update UI
			InitLabel();
			SetState();
		}
	}
	
	private void InitLabel()
	{
		labelPoint.text = reward.requiredPoint.ToString();
		labelAmount.text = reward.amount.ToString();
		// Clearing selection through the property also hides bgFrame, so bgFrame must be assigned.
		Select = false;

		if (reward.monster != null)
		{
			MonsterCard card = null;

			// Sets the capture flags directly on the reward's monster data before the card
			// receives it.
			reward.monster.captureFighterType = true;
			reward.monster.captureWorkerType = false;
			
			card = NGUITools.AddChild(monsterCardParent, monsterCardPrefab).GetComponent<MonsterCard>();

			// dragPanel takes effect only when it is set before dailyMissionReward is assigned.
			if(dragPanel != null)
                card.SetDraggablePanel(dragPanel, false);

				// Whatever the indentation suggests, this runs with or without a dragPanel and
				// dims the monster when reward.reward is false.
				card.Dimmed = !reward.reward;
			
			card.MonsterCollectionData = reward.monster;

			card.LongPressAction = (item) =>
			{
				if (OnLongPressMonster != null)
					OnLongPressMonster(item, EventArgs.Empty);
			};

			card.ClickAction = (item) =>
			{
				if (OnPressMonster != null)
					OnPressMonster(item, EventArgs.Empty);
			};
		}
	}
	
	private void SetState()
	{
		foreach (StateColor stateColor in GetComponentsInChildren<StateColor>(true))
			stateColor.Enable(reward.reward);
	}
	
	public bool Select
	{
		get { return isSelected; }
		set
		{
			isSelected = value;
			bgFrame.SetActive(isSelected);
		}
	}

	private void OnClickButton()
	{
		if (soundOnClick != null)
		{
			// With a sound assigned, it plays when forceSound is set or the reward is flagged, and
			// OnClickCard fires in either case.
			if(forceSound ||reward.reward)
				NGUITools.PlaySound(soundOnClick);
		}

		if (OnClickCard != null)
			OnClickCard(this, EventArgs.Empty);
	}
}
