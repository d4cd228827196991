/*
 * Plays a level-up popup that compares two Player snapshots. ShowLevelUp blocks clicks through
 * SceneManager, fills the HP, deck cost and friend rows and the level gauge, and plays a sound.
 * After three seconds it destroys the popup and unblocks clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class LevelUpPopup : MonoBehaviour
{
    public UIGrid[] grids;

    public UILabel hpLabel;

    public UILabel costLabel;

    public UILabel friendLabel;

    public UILabel tuneEssenceLabel;

    public GameObject hpTitle;

    public GameObject costTitle;

    public GameObject friendTitle;

    public GameObject tuneEssenceTitle;

    public AudioClip playSound;

    public AudioClip playBG;

    public UISlider levelProgress;

    public UILabel levelLabel;

    /// <summary>
    /// Shows up level.
    /// </summary>
    /// <returns>The up level.</returns>
    /// <param name="oldPlayer">Old player.</param>
    /// <param name="newPlayer">New player.</param>
    public IEnumerator ShowLevelUp(Player oldPlayer, Player newPlayer)
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.EnableClick(false, 0f);
        }
        // A row is shown only when its new value is larger. A stat that stayed the same or dropped
        // hides both its label and its title.
        int hpDiff = newPlayer.baseHp - oldPlayer.baseHp;
        int costDiff = newPlayer.maxDeckCost - oldPlayer.maxDeckCost;
        int friendDiff = newPlayer.maxFriend - oldPlayer.maxFriend;
        this.hpLabel.gameObject.SetActive(hpDiff > 0);
        this.hpTitle.gameObject.SetActive(hpDiff > 0);
        // NGUI colour tags print the old value in the label's own colour, the arrow in white and
        // the new value in a second colour.
        this.hpLabel.text = string.Format("{0}[ffffff] ▶ [b4f287]{1}", oldPlayer.baseHp, newPlayer.baseHp);
        this.costLabel.gameObject.SetActive(costDiff > 0);
        this.costTitle.SetActive(costDiff > 0);
        this.costLabel.text = string.Format("{0}[ffffff] ▶ [b4f287]{1}", oldPlayer.maxDeckCost, newPlayer.maxDeckCost);
        this.friendLabel.gameObject.SetActive(friendDiff > 0);
        this.friendTitle.SetActive(friendDiff > 0);
        this.friendLabel.text = string.Format("{0}[ffffff] ▶ [b4f287]{1}", oldPlayer.maxFriend, newPlayer.maxFriend);
        this.levelLabel.text = newPlayer.level.ToString();
        // The progress is a 0-100 rate scaled to the slider's 0-1 range, so 75 fills the bar to
        // 0.75.
        this.levelProgress.sliderValue = newPlayer.levelupProgressRate / 100f;
        // Repositioned so the grids close the gaps left by hidden rows.
        foreach (UIGrid grid in this.grids)
        {
            grid.repositionNow = true;
        }
        NGUITools.PlaySound(this.playSound);
        yield return new WaitForSeconds(3f);
        // Unity defers Destroy to the end of the frame, so the click re-enable below still runs.
        UnityEngine.Object.Destroy(base.gameObject);
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.EnableClick(true, 0f);
        }
        yield break;
    }
}
