/*
 * Builds a grid with one DailyLuckyBag per GatcharResult, shows the count, then opens the bags one
 * after another on a timer. With no results it shows only the empty-state object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class DailyLuckyBagList : MonoBehaviour
{
    public GameObject dailyLuckbagPrefab;

    public UIGrid grid;

    public GameObject noLuckyBagObject;

    public UILabel luckyBagCountLabel;

    public UIDraggablePanel dragPanel;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// Initialize the specified containerList.
    /// </summary>
    /// <param name="containerList">Container list.</param>
    public void Initialize(List<GatcharResult> containerList)
    {
        base.gameObject.SetActive(true);
        // A null list and an empty list both fall through to the empty-state object.
        if (containerList != null && containerList.Count > 0)
        {
            if (this.noLuckyBagObject)
            {
                this.noLuckyBagObject.SetActive(false);
            }
            foreach (GatcharResult current in containerList)
            {
                GameObject gameObject = NGUITools.AddChild(this.grid.gameObject, this.dailyLuckbagPrefab);
                DailyLuckyBag component = gameObject.GetComponent<DailyLuckyBag>();
                component.SetLuckyBag(current, this.dragPanel);
            }
            this.grid.repositionNow = true;
            // N0 formats with group separators and no decimals, e.g. 1234 becomes 1,234 under an
            // English culture.
            this.luckyBagCountLabel.text = containerList.Count.ToString("N0");
            base.StartCoroutine(this.OpenDailyLuckyBag());
            return;
        }
        if (this.noLuckyBagObject)
        {
            this.noLuckyBagObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the daily lucky bag.
    /// </summary>
    /// <returns>The daily lucky bag.</returns>
    private IEnumerator OpenDailyLuckyBag()
    {
        yield return new WaitForSeconds(2f);
        // Passing false skips inactive children, so bags that SetLuckyBag switched off for an
        // unmatched result are never opened.
        DailyLuckyBag[] bags = this.grid.gameObject.GetComponentsInChildren<DailyLuckyBag>(false);
        DailyLuckyBag[] array = bags;
        // Each bag is centered, opened 0.1 s later, and followed by a 1 s pause. With three bags
        // they open at 2.1 s, 3.2 s and 4.3 s after the coroutine starts.
        for (int i = 0; i < array.Length; i++)
        {
            DailyLuckyBag bag = array[i];
            ClickToCenter clickToCenter = bag.GetComponent<ClickToCenter>();
            if (clickToCenter != null)
            {
                clickToCenter.OnClick();
            }
            yield return new WaitForSeconds(0.1f);
            bag.OpenBag();
            yield return new WaitForSeconds(1f);
        }
        yield break;
    }
}
