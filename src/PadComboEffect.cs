/*
 * Shows the combo effect with colours chosen by combo count and combat phase. Below 50 it is a
 * flat grey; from 50 to 99 the main tween starts from a colour that moves with the count; from
 * 100, main and sub both tween from white. The target colour is blue in the DEFENCE phase and a
 * warm tone otherwise, and Deactive hides all three objects.
 */
using UnityEngine;
using Zenrilin.Model;

public class PadComboEffect : MonoBehaviour
{

    public GameObject main;
    public GameObject sub;

    public void Show(CombatPlayManager gameManager)
    {
        if (50 <= gameManager.GetComboCount() && gameManager.GetComboCount() < 100)
        {
            main.GetComponent<TweenColor>().to = gameManager.combatStat.GetCurrentPhase() == Phase.DEFENCE ? new Color(41f / 255f, 105f / 255f, 213f / 255f) : new Color(255f / 255f, 189f / 255f, 148f / 255f);

            // The start colour rises with the combo: at 75 in DEFENCE the factor is 25/100 = 0.25,
            // giving (170.25, 171, 237)/255. Outside DEFENCE the same combo gives (176.25, 86.25,
            // 86.25)/255.
            main.GetComponent<TweenColor>().from = gameManager.combatStat.GetCurrentPhase() == Phase.DEFENCE ? new Color((142 + 113 * ((float)gameManager.GetComboCount() - 50) / 100f) / 255f
                                                                                                       , (143 + 112 * ((float)gameManager.GetComboCount() - 50) / 100f) / 255f
                                                                                                              , (231 + 24 * ((float)gameManager.GetComboCount() - 50) / 100f) / 255f)
                                                                                                               : new Color((150f + 105 * ((float)gameManager.GetComboCount() - 50f) / 100f) / 255f
                                                                                                               , (30f + 225 * ((float)gameManager.GetComboCount() - 50) / 100f) / 255f
                                                                                                              , (30f + 225 * ((float)gameManager.GetComboCount() - 50) / 100f) / 255f);


            sub.SetActive(false);
        }
        else if (gameManager.GetComboCount() >= 100)
        {
            main.GetComponent<TweenColor>().to = gameManager.combatStat.GetCurrentPhase() == Phase.DEFENCE ? new Color(41f / 255f, 105f / 255f, 213f / 255f) : new Color(255f / 255f, 189f / 255f, 148f / 255f);

            main.GetComponent<TweenColor>().from = new Color(1f, 1f, 1f);

            sub.GetComponent<TweenColor>().to = gameManager.combatStat.GetCurrentPhase() == Phase.DEFENCE ? new Color(41f / 255f, 105f / 255f, 213f / 255f) : new Color(255f / 255f, 189f / 255f, 148f / 255f);

            sub.GetComponent<TweenColor>().from = new Color(1f, 1f, 1f);

            sub.SetActive(true);
        }
        else
        {
            // Counts below 50, including negative ones, keep a flat grey with no colour change.
            main.GetComponent<TweenColor>().from = new Color(102f / 255f, 102f / 255f, 102f / 255f);
            main.GetComponent<TweenColor>().to = new Color(102f / 255f, 102f / 255f, 102f / 255f);
            sub.SetActive(false);
        }

        main.SetActive(true);
        // The parent is activated last, after the children's colours are set.
        gameObject.SetActive(true);
    }

    void Deactive()
    {
        main.SetActive(false);
        sub.SetActive(false);
        gameObject.SetActive(false);
    }
}
