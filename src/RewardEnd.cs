/*
 * Shows the end-of-streak message with the accumulated reward, then yields from Show until OK is
 * clicked, so a caller can wait on it as a coroutine. Labels stay unchanged when accumulateReward
 * is null.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;

public class RewardEnd : MonoBehaviour {
    public RewardPanel.RewardLabel rewardLabelInformation;
    private PlayerDailyReward reward;

    private bool userConfirmed;
    
    public IEnumerator Show(PlayerDailyReward playerDailyReward) {
        reward = playerDailyReward;
        
        if (reward.accumulateReward != null) {
            NGUITools.SetActive(rewardLabelInformation.gachaIcon, reward.accumulateReward.MoneyType == MoneyType.GATCHAR_POINT);
            NGUITools.SetActive(rewardLabelInformation.nepIcon, reward.accumulateReward.MoneyType == MoneyType.NEP);
            // The localized message is formatted with breakDayCount as its argument.
            rewardLabelInformation.message.text = string.Format(Localization.instance.Get("REWARD_END_MESSAGE"), reward.breakDayCount);
            rewardLabelInformation.rewardAmount.text = string.Format("{0}", reward.accumulateReward.amount);
        }

        NGUITools.SetActive(gameObject, true);
        
        while(!userConfirmed) yield return null;
    }
    
    public void Hide() {
        NGUITools.SetActive(gameObject, false);
    }
    
    void OnClickOK() {
        userConfirmed = true;
    }
}
