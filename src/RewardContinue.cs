/*
 * Shows the daily login reward. Show fills today's and tomorrow's labels, the monster card and the
 * lucky bag list, starts RevealTimer, and then yields until userConfirmed, so a caller running it
 * as a coroutine waits for the player. OnClickReward collects the reward through CollectReward,
 * first asking for confirmation when gacha points would not fit. A successful collection sets both
 * flags so Show ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;


public class RewardContinue : MonoBehaviour {

	public GameObject[] nextObjects;

    public RewardPanel.RewardLabel todayLabel;
    public RewardPanel.RewardLabel nextLabel;
	
	public GameObject todayRoulette;
	public MonsterCard monsterCard;
    public GameObject noCard;
	
	public GameObject todayButton;
	public UILabel todayButtonLabel;
	public GameObject nextButton;
	
	public AudioClip spinSound;
    public UILabel descLabel;

    public DailyLuckyBagList dailyLuckyBagList;
    public DailyRewardList dailyRewardList;

	private PlayerDailyReward reward;

	/// <summary>
	/// userConfirmed ends Show. userRewardTaking is true while a collect request is pending, and
	/// userRewardTaken is true after a successful collection.
	/// </summary>
	private bool userConfirmed;

    private bool userRewardTaken = false;
    private bool userRewardTaking = false;
	
	public IEnumerator Show(PlayerDailyReward playerDailyReward, bool isFirst, List<GatcharResult> luckychances)
	{
		NGUITools.SetActive(todayButton.gameObject, false);
		
		reward = playerDailyReward;

        if (reward.todayReward != null) {
            NGUITools.SetActive(todayLabel.gachaIcon, reward.todayReward.MoneyType == MoneyType.GATCHAR_POINT);
            NGUITools.SetActive(todayLabel.nepIcon, reward.todayReward.MoneyType == MoneyType.NEP);
            todayLabel.dayCount.text = string.Format(Localization.instance.Get("REWARD_CONT_DAYCOUNT"), reward.dayCount);
            todayLabel.rewardAmount.text = string.Format("{0}", reward.todayReward.amount);
		
            monsterCard.MonsterCollectionData = reward.todayReward.monster;
            // A tap and a long press both open the monster info panel with the card's collection
            // data.
            monsterCard.ClickAction = (item) =>
            {
                SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", new object[]
                {
                    item.MonsterCollectionData
                });
            };
            
            monsterCard.LongPressAction = (item) =>
            {
                SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", new object[]
                {
                    item.MonsterCollectionData
                });
            };
        }
        
		foreach(GameObject go in nextObjects) NGUITools.SetActive(go, false);	
		
		// Tomorrow's labels are filled only for non-START rewards that have todayReward;
		// nextObjects stay hidden until RevealTimer shows them.
		if (reward.RewardType != RewardType.START) {
            if (reward.todayReward != null) {
                NGUITools.SetActive(nextLabel.gachaIcon, reward.tomorrowReward.MoneyType == MoneyType.GATCHAR_POINT);
                NGUITools.SetActive(nextLabel.nepIcon, reward.tomorrowReward.MoneyType == MoneyType.NEP);
                nextLabel.rewardAmount.text = string.Format("{0}", reward.tomorrowReward.amount);
            }
		}

		NGUITools.SetActive(gameObject, true);

        dailyLuckyBagList.Initialize(luckychances);

		StartCoroutine(RevealTimer(isFirst));
		
		while(!userConfirmed)
			yield return null;
	}
	
	public void Hide() {
		if (gameObject != null)
			NGUITools.SetActive(gameObject, false);
	}
	
	void OnClickReward() {
		// Once the reward is taken, a click only confirms; while a request is pending, clicks are
		// ignored.
		if (userRewardTaken) {
			userConfirmed = true;
			return;
		}
        else if (userRewardTaking) {
            return;
        }

        if (reward.todayReward != null && reward.todayReward.MoneyType == MoneyType.GATCHAR_POINT) {
            Player player = Zenrilin.Util.SessionUtil.FindPlayer();
            
			// Full gacha points ask for confirmation. Partial room shows the free amount: with max
			// 500, current 450 and a reward of 100 the popup shows 50. Cancel starts nothing, and
			// taking stays false.
			if(player.HasFullMoney(Zenrilin.Model.MoneyType.GATCHAR_POINT)) {
				if(SceneManager.Instance != null) {
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL,"REWARD_CONFIRM_FULL_GACHA"
					                                                ,()=>{
						userRewardTaking = true;
						SceneManager.Instance.LoadingIndicator(true);
						StartCoroutine(CollectReward());
					},null);
					return;
				}
			}
			else if(player.maxGatcharPoint - player.gatcharPoint < reward.todayReward.amount && SceneManager.Instance != null) {
				SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("REWARD_CONFIRM_FULL_GACHA2"), player.maxGatcharPoint - player.gatcharPoint)
				                                                , ()=>{
					userRewardTaking = true;
					SceneManager.Instance.LoadingIndicator(true);
					StartCoroutine(CollectReward());
				},null);
				return;
			}
		}

		userRewardTaking = true;
		SceneManager.Instance.LoadingIndicator(true);
		StartCoroutine (CollectReward ());
	}
	
	/// <summary>
	/// On first showing there is a 1.6 second pause, the spin sound and a 1 second pause before the
	/// reveal; otherwise the reveal happens at once.
	/// </summary>
	IEnumerator RevealTimer(bool isFirst) {
		if (isFirst) {
			yield return new WaitForSeconds(1.6f);
			
			if (spinSound != null)
				NGUITools.PlaySound(spinSound);
			
			yield return new WaitForSeconds(1.0f);
		}
		
		RevealMonstercard();
		
		NGUITools.SetActive(todayButton.gameObject, true);
		
		if (reward.RewardType != RewardType.START) {
			foreach(GameObject go in nextObjects) NGUITools.SetActive(go, true);	
		}
	}

    void RevealMonstercard() {
        if (reward.todayReward != null) {
            // Shows noCard when the reward has no monster and the card otherwise, and hides the
            // roulette.
            NGUITools.SetActive(noCard, reward.todayReward.monster == null);
            NGUITools.SetActive(monsterCard.gameObject, !(reward.todayReward.monster == null));
            NGUITools.SetActive(todayRoulette, false);
        }
    }

	IEnumerator CollectReward() {

        bool result = false;

		yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.CollectReward().Send<bool>
            ((bool r) => {
                result = r;
            }));
		
		SceneManager.Instance.Popup("LoadingPopup").Hide();
		
		// On success the button text changes, tomorrow's objects are hidden and both flags are set
		// so Show can finish. On failure taking is cleared so the player can retry, and an alert
		// is shown.
		if (result) {
            RevealMonstercard();

				NGUITools.SetActive(nextButton, false);
				todayButtonLabel.text = Localization.instance.Get("REWARD_CONT_TAKEN");
				
				foreach(GameObject go in nextObjects) NGUITools.SetActive(go, false);	
			
			userRewardTaken = true;
			userConfirmed = true;
		}
		else {
            userRewardTaking = false;
            SceneManager.ShowAlert("SERVER_ERROR");
        }
	}
	
	void OnClickNext() {
		userConfirmed = true;
	}

	void OnPressCard(GameObject sender)
	{
	}
	
	void OnReleaseCard(GameObject sender)
	{
	}

    void OnClickRewardList() {
        // The bool cast uses Unity's object conversion, which is false when the field is
        // unassigned or the object is destroyed.
        if ((bool)dailyRewardList) {
            dailyRewardList.Initialize(reward.dailyRewardList);
        }
    }
}
