/*
 * Fills one row of the raid ranking with rank, nickname, total damage, NEP reward and join count.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidRankBar : MonoBehaviour
{
    public RaidRankData rankData;

    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel damageLabel;
    public UILabel rewardNepLabel;
    public UILabel enterCountLabel;

    public void SetRankBar(int rank, RaidRankData rankData, int rewardNepCount)
    {
        // rankData is stored even when null; a null entry then leaves every label as it was.
        this.rankData = rankData;

        if (rankData == null)
        {
            return;
        }

        // The rank number is followed directly by the localized RANK text.
        rankLabel.text = rank.ToString() + Localization.Localize("RANK");
        nameLabel.text = rankData.nickname;
        damageLabel.text = rankData.totalDamage.ToString();
        rewardNepLabel.text = rewardNepCount.ToString();
        enterCountLabel.text = rankData.joinCount.ToString();
    }
}
