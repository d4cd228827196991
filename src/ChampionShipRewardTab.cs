/*
 * Shows one reward tier. Every type object is hidden, then the one at the reward type's enum value
 * is shown and filled from the reward's lists, and an outline with a confirmation text appears
 * when requested. Amounts are prefixed with "X ", so a count of 5 shows "X 5".
 */
using System.Collections.Generic;
using Zenrilin.Model;
using UnityEngine;

public class ChampionShipRewardTab : MonoBehaviour
{
    private ChampionshipRewardType rewardType;

    public GameObject outLine;
    public UILabel outLineLabel;

    /// <summary>
    /// Indexed by the reward type's enum value; the lookup below also expects the nep object at
    /// index 0 and the bait object at index 1.
    /// </summary>
    public List<GameObject> rewardObjectsByType;

    // nep
    public UILabel nepAmountLabel;

    // bait 
    public UILabel baitAmountLabel;
    public UISprite baitSprite;

    // special
    public List<UILabel> monsterAmountLabels;
    public List<MonsterCard> monsters;

    // gem
    public GemObject gemObject;
    public UILabel gemAmountLabel;

    private string multiplyHeadText = "X ";
    
    public void SetReward(ChampionshipReward reward, ChampionshipRewardType type, bool confirm, bool showOutLine)
    {
        // If any of these three is unassigned, all three are found by child name under their type
        // objects.
        if (nepAmountLabel == null || baitAmountLabel == null || baitSprite == null)
        {
            nepAmountLabel = rewardObjectsByType[0].transform.FindChild("NepAmountLabel").GetComponent<UILabel>();
            baitAmountLabel = rewardObjectsByType[1].transform.FindChild("BaitAmountLabel").GetComponent<UILabel>();
            baitSprite = rewardObjectsByType[1].transform.FindChild("BaitSprite").GetComponent<UISprite>();
        }

        rewardType = type;

        foreach (GameObject rewardObject in rewardObjectsByType) {
			rewardObject.SetActive(false);
		}
        rewardObjectsByType[(int)rewardType].SetActive(true); 

        switch (rewardType)
        {
            case ChampionshipRewardType.NEP:
                nepAmountLabel.text = multiplyHeadText + reward.compCountList[0];
                break;
            case ChampionshipRewardType.BAIT:
                baitAmountLabel.text = multiplyHeadText + reward.compCountList[0];
                string baitSpriteName = "";
                // Bait numbers below 10 are zero-padded to two digits: 7 gives "bait_icon_07",
                // while 12 gives "bait_icon_12".
                if (reward.baitList[0] < 10)
                {
                    baitSpriteName = "bait_icon_0" + reward.baitList[0].ToString();    
                }
                else
                {
                    baitSpriteName = "bait_icon_" + reward.baitList[0].ToString();
                }
                
                baitSprite.spriteName = baitSpriteName; 
                break;
            case ChampionshipRewardType.SPECIAL:
                // Both card slots and both amount labels are hidden first, so slots beyond
                // monsterList.Count stay hidden; entry i fills card i, label i and
                // compCountList[i].
                monsters[0].gameObject.SetActive(false);                
                monsters[1].gameObject.SetActive(false);
                monsterAmountLabels[0].gameObject.SetActive(false);
                monsterAmountLabels[1].gameObject.SetActive(false);

                for (int index = 0; index < reward.monsterList.Count; index++)
                {
                    Monster monster = new Monster();
                    monster.monsterNum = reward.monsterList[index];
                    monster.monsterRarity = reward.monsterRarityList[index].ToString();
                    // Cards are built only for display, with a fixed grade, level and cost and no
                    // frame.
                    monster.monsterGrade = MonsterGrade.D;
                    monster.level = 1;
                    monster.deckCost = 99;
                    monsters[index].Monster = monster;
                    monsters[index].FrameVisible = false;
                    monsters[index].gameObject.SetActive(true);

                    monsterAmountLabels[index].text = multiplyHeadText + reward.compCountList[index].ToString();
                    monsterAmountLabels[index].gameObject.SetActive(true);
                }
                break;
            case ChampionshipRewardType.GEM:                
                for (int index = 0; index < reward.gemNumList.Count; index++)
                {
                    Gem gem = new Gem();
                    gem.gemLevel = reward.gemLevelList[index];
                    gem.gemNum = reward.gemNumList[index];

                    gemObject.SetGem(gem, true);
                    gemAmountLabel.text = multiplyHeadText + reward.compCountList[index].ToString();
                }
                break;
        }

        // confirm chooses the confirmation text; without showOutLine the outline is hidden
        // whatever confirm is.
        if (showOutLine) {
            outLineLabel.text = confirm ? Localization.Localize ("CONFIRMATION") : Localization.Localize ("NOT_CONFIRMATION");
            outLine.SetActive(true);
        } else {
            outLine.SetActive(false);
        }
    }
}
