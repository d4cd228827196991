/*
 * Shows one ranking row. Assigning Score stores the entry and immediately refreshes the rank, name
 * and power labels, skipping any label that is not wired up.
 */
using UnityEngine;
using Zenrilin.Model;

public class PlayerScoreBar : MonoBehaviour
{
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;

    PlayerScore playerScore;
    /// <summary>
    /// Assigning Score is what refreshes the labels, so changing fields of the held object
    /// afterwards leaves the row unchanged until a PlayerScore is assigned again.
    /// </summary>
    public PlayerScore Score
    {
        get { return playerScore; }
        set 
        {
            playerScore = value;
            Initialize();
        }
    }

    void Initialize()
    {
        if (playerScore != null)
        {
            if (rankLabel)
            {
                // Beyond rank 100 the percentile is shown instead, with N0 rounding it to a whole
                // number: percent 12.4 prints "12 %". A power of zero or less shows "-" in either
                // case.
                if (playerScore.rank > 100)
                {
                    rankLabel.text = (playerScore.power <= 0) ? "-" : playerScore.percent.ToString("N0") + " %";
                }
                else
                {
                    rankLabel.text = (playerScore.power <= 0) ? "-" : playerScore.rank.ToString() + Localization.Localize("RANK");
                }
            }
            if (nameLabel)
            {
                nameLabel.text = playerScore.nickname;
            }
            if (scoreLabel != null)
            {
                scoreLabel.text = (playerScore.power <= 0) ? "-" : string.Format("{0:N0}", playerScore.power); // 처음엔 숫자가 비어보이게 함.
            }
        }
    }




}
