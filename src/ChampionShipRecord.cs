/*
 * Fills and slides in a panel showing the player's rally progress by comparing the previous and
 * current player snapshots. Init does nothing if either snapshot lacks rally history or if the
 * point total is unchanged. Otherwise it sets the rank, the threshold tag and the score text, then
 * activates the object and plays the slide tween.
 */
using UnityEngine;
using Zenrilin.Model;

public class ChampionShipRecord : MonoBehaviour {

	public GameObject			confirmationLabelBg;
	public UILabel				confirmationLabel;
	public GameObject 			enterRankTag;
	public UILabel				huntRecordLabel;
	public UILabel				rankLabel;
	public TweenPosition		tweenPos;

	public UILabel				scoreTitleLabel;

	// Use this for initialization
	public void Init(Player oldPlayer, Player player) {
		if(oldPlayer.playerRallyHistory == null || player.playerRallyHistory == null) {
			return;
		}

		if(oldPlayer.playerRallyHistory.nowPoint == player.playerRallyHistory.nowPoint) {
			return;
		}

		tweenPos.Reset();

		// Ranks up to 100 are shown as numbers, so 42 gives "42"; a rank of 150, or no rank entry,
		// gives "+100".
		rankLabel.text = ((player.playerRallyHistory.myRank != null) &&
							(player.playerRallyHistory.myRank.rank <= 100)) ? player.playerRallyHistory.myRank.rank.ToString() : "+100";

		// The tag appears only when this update crosses clearPoint: with clearPoint 1000, going
		// from 900 to 1000 shows it, but 1000 to 1200 does not.
		if(oldPlayer.playerRallyHistory.nowPoint < oldPlayer.playerRallyHistory.clearPoint &&
			player.playerRallyHistory.nowPoint >= player.playerRallyHistory.clearPoint) {
			enterRankTag.SetActive(true);
		} else {
			enterRankTag.SetActive(false);
		}

		bool isConfirmationLabel = false;

		switch(player.playerRallyHistory.rallyNo)
		{
		// Rally 5 shows the raw total with group separators and never shows the confirmation
		// label. Other rallies show progress such as "750/1000" and show the label once nowPoint
		// reaches clearPoint.
		case 5:
			huntRecordLabel.text = player.playerRallyHistory.nowPoint.ToString("N0");
			scoreTitleLabel.text = Localization.Localize("HUNT_MYRECORD");
			break;
		default:
			if(player.playerRallyHistory.clearPoint <= player.playerRallyHistory.nowPoint) {
				isConfirmationLabel = true;
			}
			huntRecordLabel.text = player.playerRallyHistory.nowPoint.ToString() + "/"
									+ player.playerRallyHistory.clearPoint.ToString();
			scoreTitleLabel.text = Localization.Localize("PROGRESS");
			break;
		}

		confirmationLabel.gameObject.SetActive(isConfirmationLabel);
		confirmationLabelBg.SetActive(isConfirmationLabel);

		gameObject.SetActive(true);
		tweenPos.Play(true);
	}
}
