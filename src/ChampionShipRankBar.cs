/*
 * Renders one ranking row: rank text, name, score or finish time, revive stars, a highlight and an
 * achieved tag, with a different color for the player's own row. The rally settings (rally number,
 * clear point, time left) come from the player passed in, not from the rank entry.
 */
using System;

using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Util;

public class ChampionShipRankBar : MonoBehaviour 
{
	public RallyRank ranking;
    public GameObject confirmationTag;
	public UILabel rankLabel;
	public UISprite starSprite;
	public UILabel nameLabel;
	public UILabel scorelabel;

	public GameObject myRankHighlight;
	
	Color myColor = new Color(0.380392157f, 0.933333333f, 0.215686275f);
	Color defaultColor = new Color(1f, 1f, 1f);

	public bool myRankColorOnly;

    public void SetRankBar(RallyRank rank, bool itsMe, Player player)
	{
        ranking = rank;
        nameLabel.text = ranking.nickname;

		if (itsMe) {
			if (player.playerRallyHistory.myRank != null) {
				// For the own row the rank comes from the player's history: 1 to 100 shows the
				// number, while 0 or anything above 100 shows "+100".
				rankLabel.text = (player.playerRallyHistory.myRank.rank <= 100 && player.playerRallyHistory.myRank.rank != 0) ? player.playerRallyHistory.myRank.rank.ToString () + Localization.Localize ("RANK") : "+100" + Localization.Localize ("RANK");
			} else {
                rankLabel.text = "+100" + Localization.Localize("RANK");
			}
            nameLabel.text = player.nickname;
		} else {
            rankLabel.text = ranking.rank.ToString() + Localization.Localize("RANK");
		}

        bool achieve = false;
        
        // Rally number 5 shows points with thousand separators. Other rallies show the finish time
        // as HH:MM:SS once the entry has reached clearPoint, and otherwise show progress such as
        // 420/1000.
        switch (player.playerRallyHistory.rallyNo)
        {
            case 5:
                scorelabel.text = ranking.point.ToString("N0");
                break;
            default:
                if (player.playerRallyHistory.clearPoint <= rank.point)
                {
                    DateTime date = FunctionUtil.JavaTimeStampToDateTime(rank.time);
                    scorelabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", date.Hour, date.Minute, date.Second);
                    achieve = true;
                }
                else
                {
                    scorelabel.text = rank.point.ToString() + "/" + player.playerRallyHistory.clearPoint.ToString();
                }
                break;
        }
        

        // After time runs out the achieved tag is never shown.
        if (player.playerRallyHistory.leftTime <= 0)
        {
            achieve = false;
        }

		// myRankColorOnly keeps the highlight off, while SetLabelColor still applies the own-row
		// color.
		if (itsMe && !myRankColorOnly) {
			myRankHighlight.SetActive (true);
		} else {
			myRankHighlight.SetActive (false);
		}

		SetLabelColor (itsMe);

		// Star sprites exist for revive counts 1 to 5; any other count hides the star.
		if (ranking.reviveCount > 0 && ranking.reviveCount < 6)
		{
			starSprite.spriteName = "icon_card_s_star_" + ranking.reviveCount.ToString ();
			starSprite.gameObject.SetActive (true);
		}
		else
		{
			starSprite.gameObject.SetActive (false);
		}

        if (achieve) {
            confirmationTag.SetActive (true);
        } else {
            confirmationTag.SetActive (false);
        }

		gameObject.SetActive (true);
	}

	private void SetLabelColor(bool itsMe)
	{
		if (itsMe)
		{
			rankLabel.color = myColor;
			nameLabel.color = myColor;
			scorelabel.color = myColor;
		}
		else
		{
			rankLabel.color = defaultColor;
			nameLabel.color = defaultColor;
			scorelabel.color = defaultColor;
		}
	}
}
