using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home menu button whose counter and tags are changed through setters and refreshed on the next
/// Update.
/// </summary>
public class MainButton : MonoBehaviour
{
    public GameObject holdingEvent;

    public GameObject newTag;

    public GameObject lockTag;

    public GameObject specialTag;

    public UILabel counterLabel;

    public List<UILabel> titleLabels;

    public UISprite iconSprite;

    public string counterFormat;

    private bool isNew;

    private bool isHoldingEvent;

    private int countMax;

    private int countCurrent;

    private bool needInitialize;

    private string counterMsg;

    private bool isSpecial;

    private bool isLocked;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        this.Initialize();
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    private void Initialize()
    {
        if (this.holdingEvent != null)
        {
            this.holdingEvent.SetActive(this.isHoldingEvent);
        }
        if (this.counterLabel != null)
        {
            // A message set through SetCounter(string) takes priority over the number counter.
            if (string.IsNullOrEmpty(this.counterMsg))
            {
                // With no format, current 3 and max 10 show as "3/10"; the counter is hidden when
                // max is 0 or less.
                string arg = (!string.IsNullOrEmpty(this.counterFormat)) ? this.counterFormat : "{0}/{1}";
                this.counterLabel.text = string.Format(arg, this.countCurrent, this.countMax);
                this.counterLabel.gameObject.SetActive(this.countMax > 0);
            }
            else
            {
                this.counterLabel.text = this.counterMsg;
                this.counterLabel.gameObject.SetActive(true);
            }
        }
        if (this.newTag != null)
        {
            this.newTag.SetActive(this.isNew);
        }
        if (this.specialTag != null)
        {
            this.specialTag.SetActive(this.isSpecial);
        }
        if (this.lockTag != null)
        {
            // The lock tag is always hidden; a lock shows only as title and icon alpha 0.5.
            this.lockTag.SetActive(false);
        }
        if (this.titleLabels.Count > 0)
        {
            foreach (UILabel current in this.titleLabels)
            {
                current.alpha = ((!this.isLocked) ? 1f : 0.5f);
            }
        }
        if (this.iconSprite != null)
        {
            this.iconSprite.alpha = ((!this.isLocked) ? 1f : 0.5f);
        }
    }

    /// <summary>
    /// Sets the counter.
    /// </summary>
    /// <param name="current">Current.</param>
    /// <param name="max">Max.</param>
    public void SetCounter(int current, int max)
    {
        // Setters only store values and set a flag, so several calls in one frame cause a single
        // refresh in Update.
        this.countCurrent = current;
        this.countMax = max;
        this.needInitialize = true;
    }

    /// <summary>
    /// Sets the counter.
    /// </summary>
    /// <param name="msg">Message.</param>
    public void SetCounter(string msg)
    {
        // Max is reset to 0 so the number counter stays hidden if the message is cleared later.
        this.countMax = 0;
        this.counterMsg = msg;
        this.needInitialize = true;
    }

    /// <summary>
    /// Sets the event.
    /// </summary>
    /// <param name="isEvent">If set to <c>true</c> is event.</param>
    public void SetEvent(bool isEvent)
    {
        this.isHoldingEvent = isEvent;
        this.needInitialize = true;
    }

    /// <summary>
    /// News the tag.
    /// </summary>
    /// <param name="isNew">If set to <c>true</c> is new.</param>
    public void NewTag(bool isNew)
    {
        this.isNew = isNew;
        this.needInitialize = true;
    }

    /// <summary>
    /// Sets the special tag.
    /// </summary>
    /// <param name="val">If set to <c>true</c> value.</param>
    public void SetSpecialTag(bool val)
    {
        this.isSpecial = val;
        this.needInitialize = true;
    }

    /// <summary>
    /// Sets the lock.
    /// </summary>
    /// <param name="val">If set to <c>true</c> value.</param>
    public void SetLock(bool val)
    {
        this.isLocked = val;
        this.needInitialize = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if (this.needInitialize)
        {
            this.needInitialize = false;
            this.Initialize();
        }
    }

    /// <summary>
    /// Updates the counter.
    /// </summary>
    /// <param name="msg">Message.</param>
    private void UpdateCounter(string msg)
    {
        if (this.counterLabel != null)
        {
            this.counterLabel.text = msg;
            this.counterLabel.gameObject.SetActive(true);
        }
    }
}
