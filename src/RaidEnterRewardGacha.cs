/*
 * Plays a one-second roulette, then reveals the join reward taken from the first gacha result, or
 * a no-reward marker. SetReward stores the result and starts RoulettePlay by name.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Support;

public class RaidEnterRewardGacha : MonoBehaviour
{
    public GameObject roulette;

    public AudioSource rouletteSound;
    public UISprite baitSprite;
    public UILabel baitAmount;
    public UISprite nepSprite;
    public UILabel nepAmount;
    public MonsterCard monsterCard;

    GatcharResult joinReward;

    public GameObject noreward;

    public void SetReward(System.Collections.Generic.List<GatcharResult> reward)
    {
        // Only the first result is used; an empty list leads to the no-reward marker.
        if (reward.Count > 0)
        {
            joinReward = reward[0];
        }
        else
        {
            joinReward = null;
        }

        StartCoroutine("RoulettePlay");
    }

    IEnumerator RoulettePlay()
    {
        roulette.SetActive(true);
        // The sound plays only when the sfx setting is on; the one-second wait happens either way.
        if (Constant.Configuration("sfx"))
        {
            rouletteSound.Play();
        }

        yield return new WaitForSeconds(1f);

        roulette.SetActive(false);

        // Bait, monster and NEP checks are independent, so one result can show more than one of
        // them.
        if (joinReward != null)
        {
            if (joinReward.IsBait)
            {
                baitAmount.text = joinReward.resultBaitAmount.ToString();
                var baitNum = joinReward.resultBait.baitNum;
                // Bait numbers below 10 are zero-padded to two digits: 7 gives bait_icon_07, 12
                // gives bait_icon_12.
                if (baitNum < 10)
                {
                    baitSprite.spriteName = "bait_icon_0" + baitNum.ToString();
                }
                else
                {
                    baitSprite.spriteName = "bait_icon_" + baitNum.ToString();
                }
                baitSprite.gameObject.SetActive(true);
                baitAmount.gameObject.SetActive(true);
            }

            if (joinReward.IsMonster)
            {
                monsterCard.Monster = joinReward.resultMonster;
                monsterCard.gameObject.SetActive(true);
            }

            if (joinReward.moneyType == MoneyType.NEP)
            {
                nepAmount.text = joinReward.resultMoneyAmount.ToString();
                nepSprite.gameObject.SetActive(true);
                nepAmount.gameObject.SetActive(true);
            }
        }
        else
        {
            noreward.SetActive(true);
        }
    }
}
