/*
 * Fills one daily reward row with a localized day count and a digit-grouped amount, shows the
 * gacha or NEP icon matching the money type (neither for other types), then activates the row.
 */
using UnityEngine;
using Zenrilin.Model;

public class RewardListItem : MonoBehaviour {
    public GameObject nepObject;
    public GameObject gachaObject;
    public UILabel dayCountLabel;
    public UILabel amountLabel;

    public void Initialize(PlayerDailyRewardInfo info) {
        dayCountLabel.text = string.Format(Localization.Localize("REWARD_LIST_DAYCOUNT"), info.day);
        amountLabel.text = info.amount.ToString("N0");
        gachaObject.SetActive(info.rewardMoneyType == MoneyType.GATCHAR_POINT);
        nepObject.SetActive(info.rewardMoneyType == MoneyType.NEP);
        gameObject.SetActive(true);
    }
}
