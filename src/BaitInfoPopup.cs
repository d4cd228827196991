/*
 * Fills a bait detail popup from one BaitCollectionData record. The public Show passes that record
 * to four serializable sub-panels in turn: bait card and text, target monster, stage list and
 * worker monster cards. It then activates the popup and starts the stage list's scroll reset
 * coroutine. Each sub-panel creates its card instances under its anchor objects the first time it
 * is shown and reuses them later, so repeated Show calls only rebind data. Clicking the background
 * or pressing back both just deactivate the object.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using UnityEngine;

[AddComponentMenu("Zeus/Popup/BaitInfoPopup")]
public class BaitInfoPopup : MonoBehaviour
{
    [Serializable]
    public class BaitInfoPanel
    {
        public GameObject BaitCardPrefab;
        public GameObject CardPanel;
        public UILabel BaitName;
        public UILabel BaitDescription;

        BaitCard Card;

        public void Show(BaitCollectionData bait)
        {
            // The card is instantiated once under CardPanel and kept in Card, so reopening the
            // popup rebinds the same instance instead of adding another child.
            if (Card == null)
            {
                Card = NGUITools.AddChild(CardPanel, BaitCardPrefab).GetComponent<BaitCard>();
            }
            Card.BaitCollectionData = bait;

            // A null name or description is written as empty text, so the previous bait's text is
            // never left on screen.
            BaitName.text = bait.baitName ?? string.Empty;
            BaitDescription.text = bait.baitDescription ?? string.Empty;
        }
    }

    [Serializable]
    public class TargetMonsterInfoPanel
    {
        public GameObject Panel;
        public GameObject MonsterCardPrefab;
        public GameObject CardPanel;
        public UILabel MonsterName;

        MonsterCard Card;

        public void Show(BaitCollectionData bait)
        {
            // The card is created before the null check, so it exists even when the panel ends up
            // hidden.
            if (Card == null)
            {
                Card = NGUITools.AddChild(CardPanel, MonsterCardPrefab).GetComponent<MonsterCard>();
            }

            // With no target monster the whole panel is hidden, and the card is not rebound.
            if (bait.targetMonster == null)
            {
                Panel.SetActive(false);
                return;
            }
            Card.SimpleMonster = bait.targetMonster;
            MonsterName.text = bait.targetMonster.monsterName;
            Panel.SetActive(true);
        }
    }

    [Serializable]
    public class StageListView : ListView<EffectThemeItem, ThemeStageInfo>
    {
        public GameObject Panel;

        protected override void InitItem(EffectThemeItem item, ThemeStageInfo value)
        {
            item.EffectTheme = value;
        }

        public void Show(BaitCollectionData bait)
        {
            // A null stage list leaves the list items unchanged and hides the panel, while an
            // empty list is still initialised and shown.
            if (bait.targetStageInfos != null)
            {
                InitList(bait.targetStageInfos);
            }

            Panel.SetActive(bait.targetStageInfos != null);
        }
    }

    [Serializable]
    public class WorkerMonsterPanel
    {
        public GameObject CardPrefab;
        public GameObject[] CardPanels;

        [HideInInspector]
        public MonsterCard[] Cards;

        public void Show(BaitCollectionData bait)
        {
            // The cards are built when absent or when their count no longer matches CardPanels,
            // with one card per anchor in the same order.
            if (Cards == null || Cards.Length != CardPanels.Length)
            {
                List<MonsterCard> list = new List<MonsterCard>();
                foreach (GameObject cardPanel in CardPanels)
                {
                    list.Add(NGUITools.AddChild(cardPanel, CardPrefab).GetComponent<MonsterCard>());
                }
                Cards = list.ToArray();
            }

            // Slots 0 to 2 are bound by fixed index, so CardPanels needs at least three entries. A
            // card is dimmed only when a worker is present but not owned, and an empty slot (null
            // worker) is never dimmed.
            Cards[0].SimpleMonster = bait.firstWorker;   
            Cards[0].Dimmed = !bait.firstWorkerOwned && bait.firstWorker != null;

            Cards[1].SimpleMonster = bait.secondWorker;
            Cards[1].Dimmed = !bait.secondWorkerOwned && bait.secondWorker != null;

            Cards[2].SimpleMonster = bait.thirdWorker;
            Cards[2].Dimmed = !bait.thirdWorkerOwned && bait.thirdWorker != null;
            
        }
    }

    public BaitInfoPanel BaitInfo;
    public TargetMonsterInfoPanel TargetMonsterInfo;
    public StageListView StageList;
    public WorkerMonsterPanel WorkerMonster;

    public void Show(BaitCollectionData bait)
    {
        BaitInfo.Show(bait);
        TargetMonsterInfo.Show(bait);
        StageList.Show(bait);
        WorkerMonster.Show(bait);

        gameObject.SetActive(true);

        // The scroll reset is started after SetActive(true) because Unity cannot start a coroutine
        // on an inactive object.
        StartCoroutine(StageList.ResetScrollPosition());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnClickBG()
    {
        Hide();
    }

	void OnBackButtonPressed()
	{
		Hide();
	}
}
