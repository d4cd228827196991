/*
 * Fills every reward tab from the reward list by position, then shows the popup.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenrilin.Model;

public class ChampionShipRewardPopup : MonoBehaviour 
{
    public List<ChampionShipRewardTab> rewardTabs;

    public void Show(List<ChampionshipReward> reward, ChampionshipRewardType type, bool confirm, int rewardConfirmIndex, bool isEnd)
    {
        for (int i = 0; i < rewardTabs.Count; i++)
        {
            // Tab i uses reward[i], so the list needs an entry for each tab. Only the tab whose
            // index equals rewardConfirmIndex gets its outline, and -1 matches none.
            rewardTabs[i].SetReward(reward[i], type, confirm, i == rewardConfirmIndex);

            if (isEnd)
            {
                rewardTabs[i].outLineLabel.gameObject.SetActive(false);
            }
        }

        gameObject.SetActive(true);
	}

	private void Hide()
	{
		gameObject.SetActive (false);
	}
}
