/*
 * Displays one achievement detail row. Assigning AchievementDetail copies the reward amount and
 * the localized clear count into the labels, and shows the reward-currency icon and cleared mark
 * that match the detail.
 */
using Zenrilin.Model;
using UnityEngine;
using Entity = Zenrilin.Model;

public class AchievementDetailIcon : MonoBehaviour {
    public UILabel labelAmount;
    public UILabel labelCount;
    public GameObject nepIcon;
    public GameObject gachaIcon;
    public GameObject clearIcon;

    private AchievementDetail detail;

    public AchievementDetail AchievementDetail
    {
        get { return detail; }
        set
        {
            detail = value;
            labelAmount.text = string.Format("{0}", detail.rewardAmount);
            // The localized text is used as the format string, so it needs a {0} slot to show
            // clearCount.
            labelCount.text = string.Format(Localization.instance.Get("ACHIEVEMENT_DETAIL_COUNT"), detail.clearCount);
            NGUITools.SetActive(nepIcon, detail.RewardMoneyType == MoneyType.NEP);
            NGUITools.SetActive(gachaIcon, detail.RewardMoneyType == MoneyType.GATCHAR_POINT);
            NGUITools.SetActive(clearIcon, detail.achieved);
        }
    }
}
