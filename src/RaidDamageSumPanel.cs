/*
 * Fills the raid damage summary with the minimum damage, one numbered entry per EXPIRED or END
 * attempt, and their total.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

public class RaidDamageSumPanel : MonoBehaviour
{
    public List<RaidDamageRecordLine> records;
    public UILabel minDamageLabel;
    public UILabel sumDamageLabel;

    public UIGrid grid;
    public GameObject recordLinePrefab;

    public void Init(RaidInfo info)
    {
        minDamageLabel.text = info.raidMonster.minDamage.ToString("N0");

        

        // Adds lines until every entry fits.
        while (info.raidHistories.Count > records.Count * 4)
        {
            records.Add(NGUITools.AddChild(grid.gameObject, recordLinePrefab).GetComponent<RaidDamageRecordLine>());
        }


        int index = 0;
        int damage = 0;

        // Only EXPIRED or END histories are listed and summed; index counts just those, so entries
        // stay packed without gaps.
        for (int i = 0; i < info.raidHistories.Count; i++)
        {
            if (info.raidHistories[i].raidStatus == RaidStatus.EXPIRED || info.raidHistories[i].raidStatus == RaidStatus.END)
            {
                records[Mathf.FloorToInt(index/4)].SetDamage(index, info.raidHistories[i].raidDamage);
                damage += info.raidHistories[i].raidDamage;
                index++;
            }
            
        }

        // Lines are sized for all histories, so the leftover slots get -1 and show a dash.
        for (int i = index; i < records.Count * 4; i++)
        {
            records[Mathf.FloorToInt(i / 4)].SetDamage(i, -1);
        }

        sumDamageLabel.text = damage.ToString("N0");
    }
}
