/*
 * Shows one daily lucky bag reward in two stages. SetLuckyBag stores a GatcharResult, shows the
 * closed pocket and builds the reward content hidden beneath it. OpenBag later hides the pocket
 * and reveals that content. The result kinds are tested in a fixed order: monster, bait, gem, then
 * money type 0. OpenBag repeats the same test, so it reveals the parts that SetLuckyBag prepared,
 * and it does nothing until SetLuckyBag has run.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class DailyLuckyBag : MonoBehaviour
{
    public GameObject monsterCardPrefab;

    public GameObject baitPrefab;

    public GameObject gemPrefab;

    public GameObject pocketObject;

    public GameObject itemsParentObject;

    public GameObject nepIconObject;

    public UILabel nepAmountLabel;

    /// <summary>
    /// Result stored by SetLuckyBag. OpenBag reads it to choose which hidden parts to reveal, and
    /// returns early while it is null.
    /// </summary>
    private GatcharResult gatcharResult;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// Sets the lucky bag.
    /// </summary>
    /// <param name="container">Container.</param>
    /// <param name="dragPanel">Drag panel.</param>
    public void SetLuckyBag(GatcharResult container, UIDraggablePanel dragPanel)
    {
        this.gatcharResult = container;
        // Resets to the closed state: the pocket is visible, and the reward content, icon and
        // amount stay hidden until OpenBag.
        if (this.pocketObject)
        {
            this.pocketObject.SetActive(true);
        }
        if (this.itemsParentObject)
        {
            this.itemsParentObject.SetActive(false);
        }
        if (this.nepIconObject)
        {
            this.nepIconObject.SetActive(false);
        }
        if (this.nepAmountLabel)
        {
            this.nepAmountLabel.gameObject.SetActive(false);
        }
        // Activated before the kind checks. The last line of the method switches it off again when
        // the result matches none of them.
        base.gameObject.SetActive(true);
        if (container.IsMonster)
        {
            MonsterCard monsterCard = NGUITools.AddChild(this.itemsParentObject, this.monsterCardPrefab).GetComponent<MonsterCard>();
            monsterCard.Monster = container.resultMonster;
            // State is read, its stat field is set so the card shows the monster name, and it is
            // assigned back through the State property.
            MonsterCard.MonsterCardState state = monsterCard.State;
            state.statField = MonsterField.MONSTER_NAME;
            monsterCard.State = state;
            monsterCard.SetDraggablePanel(dragPanel, false);
            return;
        }
        if (container.IsBait)
        {
            BaitCard baitCard = NGUITools.AddChild(this.itemsParentObject, this.baitPrefab).GetComponent<BaitCard>();
            baitCard.Bait = container.resultBait;
            this.nepAmountLabel.text = container.resultBait.amount.ToString();
            baitCard.framed = false;
            return;
        }
        if (container.IsGem)
        {
            GemObject gemObject = NGUITools.AddChild(this.itemsParentObject, this.gemPrefab).GetComponent<GemObject>();
            gemObject.SetGem(container.resultGem, false);
            this.nepAmountLabel.text = container.resultGem.amount.ToString();
            return;
        }
        // Money of type 0 builds no child object. Only the amount text is set, and OpenBag shows
        // it beside the icon instead of the items parent.
        if (container.moneyType.HasValue && container.moneyType.Value == 0)
        {
            this.nepAmountLabel.text = container.resultMoneyAmount.ToString();
            return;
        }
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Openes the bag.
    /// </summary>
    public void OpenBag()
    {
        // Without a stored result there is nothing to reveal, so the bag stays closed.
        if (this.gatcharResult == null)
        {
            return;
        }
        if (this.gatcharResult.IsMonster || this.gatcharResult.IsBait || this.gatcharResult.IsGem)
        {
            if (this.itemsParentObject)
            {
                this.itemsParentObject.SetActive(true);
            }
            if (this.nepAmountLabel)
            {
                this.nepAmountLabel.gameObject.SetActive(true);
            }
        }
        else if (this.gatcharResult.moneyType.HasValue && this.gatcharResult.moneyType.Value == 0)
        {
            if (this.nepIconObject)
            {
                this.nepIconObject.SetActive(true);
            }
            if (this.nepAmountLabel)
            {
                this.nepAmountLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            base.gameObject.SetActive(false);
        }
        // Reached for every stored result, including one whose bag was just deactivated in the
        // else branch.
        this.pocketObject.SetActive(false);
    }
}
