/*
 * Two-tab switch between not-completed and completed achievements. Start selects the not-completed
 * tab, and OnToggleButton flips the selection. It then raises OnToggle with true when the
 * completed tab is selected.
 */
using System;
using UnityEngine;
using Entity = Zenrilin.Model;

public class AchievementTopButton : MonoBehaviour {
    
    public delegate void OnToggleEventDelegate(bool completeButton);
    public event OnToggleEventDelegate OnToggle;
    private bool isCompleteSelected;
    /// <summary>
    /// Must hold exactly two entries: index 0 is the not-completed tab and index 1 is the completed
    /// tab.
    /// </summary>
    public ButtonLabel[] buttonLabels;

    private static Color colorSelected = new Color(0f, 0f, 0f);
    /// <summary>
    /// The selected tab label is black; the unselected one is grey, 176/255 in each channel.
    /// </summary>
    private static Color colorNotSelected = new Color(176f / 255f, 176f / 255f, 176f / 255f);

    void Start()
    {
        SetNotComplete();
    }

    void OnToggleButton()
    {
        if (isCompleteSelected)
        {
            SetNotComplete();
        }
        else
        {
            SetComplete();
        }

        if (OnToggle != null) OnToggle(isCompleteSelected);
    }

    private void SetNotComplete()
    {
        // With the wrong length, colors and isCompleteSelected are left unchanged, so
        // OnToggleButton then reports the unchanged state.
        if (buttonLabels.Length != 2)
        {
            Debug.Log("[!] Assign Button Labels");
            return;
        }
        buttonLabels[1].label.color = colorNotSelected;
        buttonLabels[0].label.color = colorSelected;

        NGUITools.SetActive(buttonLabels[1].sprite, false);
        NGUITools.SetActive(buttonLabels[0].sprite, true);
        isCompleteSelected = false;
    }

    private void SetComplete()
    {
        if (buttonLabels.Length != 2)
        {
            Debug.Log("[!] Assign Button Labels");
            return;
        }
        buttonLabels[0].label.color = colorNotSelected;
        buttonLabels[1].label.color = colorSelected;

        NGUITools.SetActive(buttonLabels[0].sprite, false);
        NGUITools.SetActive(buttonLabels[1].sprite, true);
        isCompleteSelected = true;
    }

    public bool IsCompleteSelected
    {
        get { return isCompleteSelected; }
    }

    [Serializable]
    public class ButtonLabel
    {
        public UILabel label;
        public GameObject sprite;
    }
}
