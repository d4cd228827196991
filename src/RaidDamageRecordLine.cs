/*
 * Shows up to four numbered damage entries on one row, drawing negative damage as a dash.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidDamageRecordLine : MonoBehaviour
{
    public List<UILabel> orderLabels;
    public List<UILabel> damageLabels;

    public void SetDamage(int order, int damage)
    {
        // order % 4 picks the column, so order 5 fills the second column and reads 6.
        orderLabels[order % 4].text = (order + 1).ToString() + ".";
        damageLabels[order % 4].text = damage < 0 ? "-" : damage.ToString("N0");
    }
}
