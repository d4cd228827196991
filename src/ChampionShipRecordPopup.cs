/*
 * Shows a record summary, either the player's own or a named friend's, and hides itself when given
 * no records.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenrilin.Model;

public class ChampionShipRecordPopup : MonoBehaviour 
{
	public List<UILabel> rankCounts;
	public UILabel joinCountLabel;
	public UILabel achieveCountLabel;
    public UILabel titleLabel;

    private ChampionshipRecords records;

    public void Show(ChampionshipRecords records, string nickname = null) 
	{
        gameObject.transform.localPosition = new Vector3 (0f, 0f, -120f);

        if (records != null) {
            this.records = records;

            for (int i = 0; i < rankCounts.Count; i++) {
                // Label i shows ranks[i + 1], so the first label reads ranks[1]; ranks must hold
                // at least one more entry than rankCounts.
                rankCounts [i].text = string.Format (Localization.instance.Get ("ACHIEVEMENT_DETAIL_COUNT"), this.records.ranks [i + 1].ToString ());
            }

            joinCountLabel.text = string.Format (Localization.instance.Get ("ACHIEVEMENT_DETAIL_COUNT"), this.records.joinCount.ToString ());
            achieveCountLabel.text = string.Format (Localization.instance.Get ("ACHIEVEMENT_DETAIL_COUNT"), this.records.completeCount.ToString ());

            // A null or empty nickname means the player's own record; otherwise the nickname
            // prefixes the friend record title.
            if (string.IsNullOrEmpty (nickname)) {
                titleLabel.text = Localization.Localize ("HUNT_MYRECORD");
            }
            else {
                titleLabel.text = string.Format ("{0} {1}", nickname, Localization.Localize ("HUNT_FRIEND_RECORD"));
            }

            gameObject.SetActive (true);
        } else {
            gameObject.SetActive (false);
        }
	}

	private void Hide()
	{
		gameObject.SetActive (false);
	}
}
