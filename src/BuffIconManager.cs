/*
 * Displays active buffs using a fixed pool of icon GameObjects laid out by a SortedGrid.
 * SetBuffIcon either restarts the icon that already holds the same skill slot or fills an inactive
 * one. The ResetBuffIcon overloads and AllReset put icons back to the "noneSkill" sprite and hide
 * them, and each ends with Reposition. The grid's sort callback orders icons by skillSortOrder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenrilin.Ingame;

public class BuffIconManager : MonoBehaviour {

    public List<GameObject> buffIcon;

    /// <summary>
    /// Starts at 0 and keeps its value between calls, so if no icon is inactive, the previous index
    /// is reused and that icon is overwritten.
    /// </summary>
    int newIconIndex = 0;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<SortedGrid>().sorted = true;
        gameObject.GetComponent<SortedGrid>().SortAction = SortIcon;
    }

    public void SetBuffIcon(ISkill skill)
    {
        // A skill with this sprite is shown at most once: if any icon already holds one, the call
        // returns without refreshing it.
        if (skill.GetIconSpriteName() == "skill_icon_32")
        {
            for (int i = 0; i < buffIcon.Count; i++)
            {
                // Icons cleared by a reset have a null skill, so they are skipped here.
                if (buffIcon[i].GetComponent<BuffIcon>().skill != null)
                {
                    if (buffIcon[i].GetComponent<BuffIcon>().skill.GetIconSpriteName() == "skill_icon_32")
                    {
                        return;
                    }
                }
            }
        }


        // If the same slot is already shown, its duration restarts instead of taking a new icon.
        // Only active icons are checked because only they are sure to have a skill.
        for (int i = 0; i < buffIcon.Count; i++)
        {
            if (buffIcon[i].activeSelf)
            {
                if (skill.slotNum == buffIcon[i].GetComponent<BuffIcon>().skill.slotNum)
                {
                    buffIcon[i].GetComponent<BuffIcon>().StartDuration();
                    return;
                }
            }
        }

        // Picks the highest inactive index. The loop keeps the last match it finds.
        for (int i = 0; i < buffIcon.Count; i++)
        {
            if (buffIcon[i].activeSelf == false)
            {
                newIconIndex = i;
            }
        }

        buffIcon[newIconIndex].GetComponent<BuffIcon>().Init(skill);
        buffIcon[newIconIndex].GetComponent<BuffIcon>().StartDuration();
        buffIcon[newIconIndex].SetActive(true);

        gameObject.GetComponent<SortedGrid>().Reposition();


        
    }

    public void ResetBuffIcon(int slotNum)
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            // Only the first matching active icon is cleared. The grid is repositioned even if
            // nothing matched.
            if (buffIcon[i].activeSelf && buffIcon[i].GetComponent<BuffIcon>().skill.slotNum == slotNum)
            {
                buffIcon[i].GetComponent<BuffIcon>().icon.spriteName = "noneSkill";
                buffIcon[i].GetComponent<BuffIcon>().skill = null;
                buffIcon[i].SetActive(false);

                break;
            }
        }

        gameObject.GetComponent<SortedGrid>().Reposition();
    }

    public void ResetBuffIcon(string iconName)
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            // Matches by sprite name on any icon, active or not.
            if (buffIcon[i].GetComponent<BuffIcon>().icon.spriteName == iconName)
            {
                buffIcon[i].GetComponent<BuffIcon>().icon.spriteName = "noneSkill";
                buffIcon[i].GetComponent<BuffIcon>().skill = null;
                buffIcon[i].SetActive(false);
                break;
            }
        }

        gameObject.GetComponent<SortedGrid>().Reposition();
    }

    public void DecreaseBuffIconTime(float time)
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            if (buffIcon[i].GetComponent<BuffIcon>().icon.spriteName != "noneSkill")
            {
                buffIcon[i].GetComponent<BuffIcon>().DecreaseDurationTime(time);
            }
        }
    }

    public void ActivateBuffIconEffect(string iconName)
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            if (buffIcon[i].GetComponent<BuffIcon>().icon.spriteName == iconName)
                buffIcon[i].GetComponent<BuffIcon>().HighLighting();
        }
    }

    public void SetItemCount(string name, int val)
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            if (buffIcon[i].GetComponent<BuffIcon>().SkillNumCheck(name)) buffIcon[i].GetComponent<BuffIcon>().SetItemCount(val);
        }
    }

    int CompareIconsType(GameObject a, GameObject b)
    {
        // The reversed comparison sorts by descending skillSortOrder, so orders 1 and 3 end up as
        // 3, then 1. Both icons must hold a skill.
        if (a.GetComponent<BuffIcon>().skill.skillSortOrder < b.GetComponent<BuffIcon>().skill.skillSortOrder ) return 1;
        else if (a.GetComponent<BuffIcon>().skill.skillSortOrder > b.GetComponent<BuffIcon>().skill.skillSortOrder) return -1;
        else return 0;
    }

    public void SortIcon(List<Transform> icons)
    {
        icons.Sort((x, y) => CompareIconsType(x.gameObject, y.gameObject));
    }

    public void AllReset()
    {
        for (int i = 0; i < buffIcon.Count; i++)
        {
            buffIcon[i].GetComponent<BuffIcon>().icon.spriteName = "noneSkill";
            buffIcon[i].GetComponent<BuffIcon>().skill = null;
            buffIcon[i].SetActive(false);
        }
        
        gameObject.GetComponent<SortedGrid>().Reposition();
    }
}
