/*
 * Shows the last-attack reward as either a gem or a monster card, chosen by info.lastKind.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidLastAttackReward : MonoBehaviour
{
    public MonsterCard monster;
    public GemObject gem;

    public void SetReward(RaidInfo info)
    {
        // With no info the object is shown but nothing is filled in.
        if (info == null)
        {
            this.gameObject.SetActive(true);
            return;
        }

        // Any other kind, or MONSTER without lastMonster, leaves both widgets as they were.
        if (info.lastKind == "GEM")
        {
            gem.gemSprite.spriteName = SpriteName.GetGemIconSpriteName(info.lastNum);
            gem.levelLabel.text = info.lastLevel.ToString();
            gem.amountLabel.gameObject.SetActive(false);

            gem.gameObject.SetActive(true);
        }
        else if (info.lastKind == "MONSTER" && info.lastMonster != null)
        {
            // The flag is set on info.lastMonster itself before it is handed to the card.
            info.lastMonster.captureFighterType = true;
            monster.MonsterCollectionData = info.lastMonster;
            monster.gameObject.SetActive(true);
        }
    }
}
