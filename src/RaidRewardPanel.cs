/*
 * Fills a raid reward table for one RaidInfo: a grid of reward lines where each row is a rank band
 * (ranks 1 to 100 in eight bands, then eight percentile bands) and each of three columns is a band
 * of remaining boss HP. Show computes remaining HP and lets InitHighLight pick the active column
 * from the slider value and the player's row from the rank. It then highlights that cell, fills
 * every row's cut-line and reward labels, and decides the reward button label. GetRewardNep reuses
 * the same selection to return the amount, while rankIndex and verticalHighLightIndex carry
 * InitHighLight's choice to every later step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

public class RaidRewardPanel : PanelBase
{
    /// <summary>
    /// Set by Show and GetRewardNep before InitHighLight runs, because InitHighLight reads the rank
    /// from this field rather than from a parameter.
    /// </summary>
    RaidInfo raidInfo;

    public UILabel myRankLabel;
    public UILabel myRewardNepLabel;
    public UISlider hpBar;
    public UILabel hpLabel;
    public UILabel hpRateLabel;

    public UIDraggablePanel rewardLineDragPanel;
    public List<RaidRewardLine> rewardLineList;
    public List<GameObject> verticalHighLight;
    public List<UILabel> categoryHighlightlabels;
    /// <summary>
    /// Column of the active HP band (0, 1 or 2); public, but InitHighLight overwrites it on each
    /// call, and when the slider value falls in none of its ranges it keeps the earlier value.
    /// </summary>
    public int verticalHighLightIndex;
    public UILabel damageSumLabel;
    public UILabel minDamageLabel;

    public UILabel rewardButtonLabel;
    public GameObject NoRewardTitle;

    public RaidLastAttackReward lastAttackReward;


    Color rankOriginColor;
    Color rankHighlightColor;
    Color rankOutLineColor;
    Color rewardOriginColor;
    Color rewardHighLightColor;
    Color categoryColor;
    Color categoryHighlightColor;
    Color categoryOutlineColor;

    /// <summary>
    /// Row of the player's rank band (0 to 15), written by InitHighLight only when rank is above 0,
    /// so with rank 0 or less it holds whatever the last positive rank left.
    /// </summary>
    int rankIndex=0;

    /// <summary>
    /// Cleared in Show when the player has no rank or did not exceed the monster's minimum damage;
    /// it then feeds the button label decision.
    /// </summary>
    bool rewardPossible=true;
    public RaidRewardPanel() {

    }

    public override void Show(params object[] param)
    {
        rankOriginColor=new Color(254.0f/255.0f,223.0f/255.0f,125.0f/255.0f);
        rankHighlightColor = new Color(210.0f / 255.0f,24.0f / 255.0f,24.0f / 255.0f);
        rankOutLineColor = new Color(253.0f / 255.0f,241.0f / 255.0f, 195.0f / 255.0f);

        rewardOriginColor=new Color(197.0f/255.0f,197.0f/255.0f,197.0f/255.0f);
        rewardHighLightColor = new Color(170.0f / 255.0f,253.0f / 255.0f,60.0f / 255.0f);

        categoryColor=new Color(45.0f/255.0f,45.0f/255.0f,45.0f/255.0f);
        categoryHighlightColor=new Color(212.0f/255.0f,25.0f/255.0f,25.0f/255.0f);
        categoryOutlineColor = new Color(255.0f/255.0f, 244.0f/255.0f, 199.0f/255.0f);


	    // The field must be assigned before InitHighLight, which reads this.raidInfo, not this
	    // local.
	    RaidInfo raidInfo = param.Length == 0 ? null : param[0] as RaidInfo;
		this.raidInfo = raidInfo;
        // Remaining HP is monsterHp - damage + healHp, as a fraction of monsterHp; e.g. 1,000,000
        // - 700,000 + 50,000 = 350,000 gives 0.35, which InitHighLight maps to column 1.
        hpBar.sliderValue=(float)(raidInfo.raidRunningStatus.monsterHp-raidInfo.raidRunningStatus.damage+raidInfo.raidRunningStatus.healHp)/(float)raidInfo.raidRunningStatus.monsterHp;
        // Negative remaining HP is shown as 0; the maximum part is tinted with an NGUI color tag,
        // giving "350,000[cccccc] / 1,000,000" for the example above.
        hpLabel.text = ((raidInfo.raidRunningStatus.monsterHp-raidInfo.raidRunningStatus.damage+raidInfo.raidRunningStatus.healHp) < 0 ? 0 : (raidInfo.raidRunningStatus.monsterHp-raidInfo.raidRunningStatus.damage+raidInfo.raidRunningStatus.healHp)).ToString("N0") + "[cccccc] / "+raidInfo.raidRunningStatus.monsterHp.ToString("N0");
        // The percentage is truncated, not rounded: 0.357 becomes "35%".
        hpRateLabel.text = ((int)((float)(raidInfo.raidRunningStatus.monsterHp-raidInfo.raidRunningStatus.damage+raidInfo.raidRunningStatus.healHp) / (float)raidInfo.raidRunningStatus.monsterHp * 100)).ToString() + "%";

        // Has to run after the slider is set and before the reward and highlight steps below,
        // which index with the column and row it picks.
        InitHighLight();
        


        //세로레인 보상금 하이라이트 초기화
        foreach (RaidRewardLine h in rewardLineList)
        {
            h.Init(raidInfo);
        }

        //중간보상 라인 셋팅
        if(raidInfo.raidRank.cutLineDamages!=null)
        {
            for (int i = 0; i < rewardLineList.Count; i++)
            {
                // Lines beyond the server's cut-line list show "0"; cut-line entries beyond the
                // number of lines are ignored.
                if (i < raidInfo.raidRank.cutLineDamages.Count)
                {
                    rewardLineList[i].rewardCutLineLabel.text = raidInfo.raidRank.cutLineDamages[i].ToString("N0");
                }
                else
                {
                    rewardLineList[i].rewardCutLineLabel.text = "0";
                }
            }
        }
        else
        {
            for (int i = 0; i < rewardLineList.Count; i++)
            {
                rewardLineList[i].rewardCutLineLabel.text = "0";
            }
        }
        //누적데미지
        if (raidInfo.playerRaidHistory != null)
        {
            // Without a history the label keeps whatever text it had before.
            damageSumLabel.text = raidInfo.playerRaidHistory.raidDamage.ToString("N0");
        }
        // 최소 데미지
        minDamageLabel.text = "Min "+raidInfo.raidMonster.minDamage.ToString("N0");

        NoRewardTitle.SetActive(false);
        rewardPossible = true;
        //나의 순위
        if (raidInfo.raidRank.rank > 100)
        {
            // Past rank 100 the percentile is shown instead, e.g. 12.34 formats as "12.3%".
            myRankLabel.text = raidInfo.raidRank.persent.ToString("##.#")+"%";
        }
        else
        {
            myRankLabel.text = raidInfo.raidRank.rank.ToString() + Localization.Localize("RANK");
        }
        //나의 순위의 보상금
        if (raidInfo.raidRank.rank > 0)
        {
            // The amount comes from the HP column's table and the rank band row, e.g. column 1
            // with rank 7 reads comTable[1].rewardNepList[2].
            myRewardNepLabel.text = raidInfo.comTable[verticalHighLightIndex].rewardNepList[rankIndex].ToString();
            //나의 순위 보상금 하이라이트
            rewardLineList[rankIndex].rewardByRateLabel[verticalHighLightIndex].color = rewardHighLightColor;
            // A ranked player still gets no reward unless recorded damage is strictly above
            // minDamage; damage equal to it counts as no reward.
            if (raidInfo.playerRaidHistory == null || raidInfo.playerRaidHistory.raidDamage <= raidInfo.raidMonster.minDamage)
            {
                NoRewardTitle.SetActive(true);
                rewardPossible = false;
            }
        }
        else
        {
            myRewardNepLabel.text = "0";
            NoRewardTitle.SetActive(true);
            rewardPossible = false;
        }

        //가로하이라이트 셋팅
        for (int i = 0; i < categoryHighlightlabels.Count; i++)
        {
            // Only the active HP column's header gets the red color with outline; the others are
            // reset so a highlight from an earlier Show does not linger.
            if (i == verticalHighLightIndex)
            {
                categoryHighlightlabels[i].color = categoryHighlightColor;
                categoryHighlightlabels[i].effectStyle = UILabel.Effect.Outline;
                categoryHighlightlabels[i].effectColor = categoryOutlineColor;
                categoryHighlightlabels[i].effectDistance = new Vector2(2.0F, 2.0F);
            }
            else
            {
                categoryHighlightlabels[i].color = categoryColor;
                categoryHighlightlabels[i].effectStyle = UILabel.Effect.None;
            }
        }

        //세로랭크 순위 셋팅
        
        for (int i = 0; i < rewardLineList.Count; i++)
        {
            // The row highlight is applied only for a positive rank; otherwise every rank label is
            // reset, because rankIndex may hold a stale row.
            if(raidInfo.raidRank.rank>0)
            {
                if (i == rankIndex)
                {
                    rewardLineList[i].rankLabel.color = rankHighlightColor;
                    rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.Outline;
                    rewardLineList[i].rankLabel.effectColor = rankOutLineColor;
                    rewardLineList[i].rankLabel.effectDistance = new Vector2(2.0F, 2.0F);
                }
                else
                {
                    rewardLineList[i].rankLabel.color = rankOriginColor;
                    rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.None;
                }
        }
        else
        {
                rewardLineList[i].rankLabel.color = rankOriginColor;
                rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.None;
        }
        }

        //보상금 표시
        for(int hpIndex=0;hpIndex<3;hpIndex++)
        {
            for (int rankNum = 0; rankNum < rewardLineList.Count; rankNum++)
            {
                // Fills every cell from comTable[column].rewardNepList[row], so comTable needs at
                // least three entries and each list at least as many entries as there are reward
                // lines.
                rewardLineList[rankNum].rewardByRateLabel[hpIndex].text = "[nep:]"+raidInfo.comTable[hpIndex].rewardNepList[rankNum].ToString();
            }
        }


        //보상 가능 여부
        if(raidInfo.raidRunningStatus.raidStatus==RaidStatus.END && raidInfo.compCount==0 && rewardPossible)
        { 
            // The claim label appears only when the raid has ended, compCount is 0 and the player
            // qualified; with compCount not 0 it reads as already claimed, and in any other case
            // the label is left as it was.
            rewardButtonLabel.text = Localization.Localize("RAID_REWARD_POSSIBLE");
        }
        else if(raidInfo.compCount!=0)
        {
            rewardButtonLabel.text = Localization.Localize("RAID_REWARD_END");
        }

        lastAttackReward.SetReward(raidInfo);

        //UI호출
        base.Show();
        // Rows 8 to 15 are the percentile bands; for them the scroll view resets to relative
        // position (0,1) instead of (0,0), the other end of its vertical range.
        if(rankIndex>7)
        {
            rewardLineDragPanel.relativePositionOnReset=new Vector2(0,1);
        }
        else
        {
            rewardLineDragPanel.relativePositionOnReset=new Vector2(0,0);
        }
        rewardLineDragPanel.ResetPosition();
    }

   /// <summary>
   /// Recomputes the HP fraction and reruns InitHighLight, which also resets the highlights on the
   /// panel, then returns the table amount for the player's cell, or 0 when rank is not positive;
   /// damage against minDamage is not compared here.
   /// </summary>
   public int GetRewardNep(RaidInfo info)
   {
        raidInfo=info;
        hpBar.sliderValue=(float)(info.raidRunningStatus.monsterHp-info.raidRunningStatus.damage+info.raidRunningStatus.healHp)/(float)info.raidRunningStatus.monsterHp;
        InitHighLight();
        if (raidInfo.raidRank.rank > 0)
        {
            return raidInfo.comTable[verticalHighLightIndex].rewardNepList[rankIndex];
        }
        else
        {
            return 0;
        }

   }

    //HP구간 가로하이라이트 초기화
   void InitHighLight()
   {
        // Clears every column highlight, cell color, focus marker and row highlight first, so that
        // only the cells chosen below end up marked.
        foreach (GameObject g in verticalHighLight)
        {
            g.SetActive(false);
        }
        foreach (RaidRewardLine rL in rewardLineList)
        {
            foreach (UILabel l in rL.rewardByRateLabel)
            {
                l.color = rewardOriginColor;
            }
            for (int index = 0; index < rL.focusHighLight.Count; index++)
            {
                rL.focusHighLight[index].gameObject.SetActive(false);
            }
            rL.highlightHorizon.SetActive(false);
        }

        //HP구간 하이라이트 동작
        if (hpBar.sliderValue <= 0.1f)
        {
            // Columns: up to 0.1 is 0, above 0.1 up to 0.5 is 1, above 0.5 up to 1.0 is 2; a value
            // matching none leaves verticalHighLightIndex unchanged.
            verticalHighLight[0].SetActive(true);
            verticalHighLightIndex = 0;
        }
        else if (0.1f < hpBar.sliderValue && hpBar.sliderValue <= 0.5f)
        {
            verticalHighLight[1].SetActive(true);
            verticalHighLightIndex = 1;
        }
        else if (0.5f<hpBar.sliderValue && hpBar.sliderValue <= 1.0f)
        {
            verticalHighLight[2].SetActive(true);
            verticalHighLightIndex = 2;
        }

        //세로 순위 하이라이트 초기화
        if (raidInfo.raidRank.rank > 0)
        {       
            // Rank bands map to rows: 1 to 0, 2–5 to 1, 6–10 to 2, 11–20 to 3, 21–30 to 4, 31–50
            // to 5, 51–75 to 6, 76–100 to 7; above 100 the percentile picks rows 8–15, so
            // rewardLineList must hold 16 lines.
            if (raidInfo.raidRank.rank == 1)
            {
                rewardLineList[0].highlightHorizon.SetActive(true);
                rankIndex=0;
            }
            else if (2 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 5)
            {
                rewardLineList[1].highlightHorizon.SetActive(true);
                rankIndex=1;
            }
            else if (6 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 10)
            {
                rewardLineList[2].highlightHorizon.SetActive(true);
                rankIndex=2;
            }
            else if (11 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 20)
            {
                rewardLineList[3].highlightHorizon.SetActive(true);
                rankIndex=3;
            }
            else if (21 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 30)
            {
                rewardLineList[4].highlightHorizon.SetActive(true);
                rankIndex=4;
            }
            else if (31 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 50)
            {
                rewardLineList[5].highlightHorizon.SetActive(true);
                rankIndex=5;
            }
            else if (51 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 75)
            {
                rewardLineList[6].highlightHorizon.SetActive(true);
                rankIndex=6;
            }
            else if (76 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 100)
            {
                rewardLineList[7].highlightHorizon.SetActive(true);
                rankIndex=7;
            }
            else if (raidInfo.raidRank.persent <=5)
            {
                // Percentile bands: up to 5 is row 8, then (5,8], (8,12], (12,18], (18,30],
                // (30,50], (50,70], (70,100] are rows 9 to 15; e.g. rank 150 at 6.2 percent lands
                // on row 9, and a percent above 100 matches none, leaving rankIndex as it was.
                rewardLineList[8].highlightHorizon.SetActive(true);
                rankIndex=8;
            }
            else if (5 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 8)
            {
                rewardLineList[9].highlightHorizon.SetActive(true);
                rankIndex=9;
            }
            else if (8 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 12)
            {
                rewardLineList[10].highlightHorizon.SetActive(true);
                rankIndex=10;
            }
            else if (12 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 18)
            {
                rewardLineList[11].highlightHorizon.SetActive(true);
                rankIndex=11;
            }
            else if (18 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 30)
            {
                rewardLineList[12].highlightHorizon.SetActive(true);
                rankIndex=12;
            }
            else if (30 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 50)
            {
                rewardLineList[13].highlightHorizon.SetActive(true);
                rankIndex=13;
            }
            else if (50 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 70)
            {
                rewardLineList[14].highlightHorizon.SetActive(true);
                rankIndex=14;
            }
            else if (70 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 100)
            {
                rewardLineList[15].highlightHorizon.SetActive(true);
                rankIndex=15;
            }
        }
   }

   /// <summary>
   /// After a 0.5 second wait, turns on the focus marker in the player's cell at row rankIndex and
   /// column verticalHighLightIndex, only for a positive rank.
   /// </summary>
   IEnumerator FocusHighlightOn()
   {
        yield return new WaitForSeconds(0.5f);
        if (raidInfo.raidRank.rank > 0)
        {
            rewardLineList[rankIndex].focusHighLight[verticalHighLightIndex].gameObject.SetActive(true);
        }
   }
}
