/*
 * Runs a panel where the player fills every card slot with a monster and then mixes them. Clicking
 * an empty slot opens MonsterInventoryPanel in single-select mode: the monsters already placed are
 * excluded and the choice is limited to a rarity taken from a filled slot. The pick comes back
 * through Restore or Show into OnCardSelect. The mix button is enabled only while all slots are
 * filled. Pressing it plays a spiral animation driven from Update and sends the mix request once a
 * card reaches the centre. The inventory sync that follows clears the used monsters and opens the
 * first new monster in MonsterInfoPanel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

[AddComponentMenu("Zeus/Panel/MixMonsterPanel")]
public class MixMonsterPanel : PanelBase
{
    public GameObject CardPrefab;
    public CardSlot[] CardSlots;
    public UIImageButton MixButton;

    public BoxCollider blockCollider;

    public AudioClip cardSelectSound;
    public AudioClip mixSound;

    /// <summary>
    /// The slot that the next inventory pick fills. Restore clears it after it is used.
    /// </summary>
    private CardSlot selectedSlot;
    /// <summary>
    /// True while a pick is deferred or is the automatic first pick opened by Show. Restore reads
    /// it to decide whether a cancelled pick sends the player back.
    /// </summary>
    private bool initialSelect = false;

    /// <summary>
    /// A deferred pick, written into lastSelectedSlot on the next Update and then cleared.
    /// </summary>
    private Monster selectedMonster;
    private CardSlot lastSelectedSlot;

    /// <summary>
    /// While true, Update moves the cards along their spiral. AnimateResult sets it and
    /// OnChangeMonster clears it.
    /// </summary>
    private bool animation = false;
    /// <summary>
    /// Holds AnimateResult in its loop. Update clears it once any slot's radius reaches 0.01 or
    /// less.
    /// </summary>
    private bool waiting = true;
    private Vector3 animationScaleSpeed;

    /// <summary>
    /// One mix slot: an anchor object CardPos, a button shown while the slot is empty, a reused
    /// card instance and spherical coordinates that drive the animation.
    /// </summary>
    [Serializable]
    public class CardSlot
    {
        public GameObject CardPos;
        public GameObject TouchButton;
        [HideInInspector]
        public MonsterCard Card;
        private Vector3 initialPosition;
        private Vector3 initialScale;
        public SphericalCoordinates sc;
        public Vector3 pivotPoint;

        /// <summary>
        /// The card is created only once and reused on later calls. The scale and world position
        /// are captured before Reset, and Reset restores that scale.
        /// </summary>
        public void Init(GameObject cardPrefab, int index)
        {
            if (Card == null)
            {
                Card = NGUITools.AddChild(CardPos, cardPrefab).GetComponent<MonsterCard>();
                Card.FrameVisible = false;
            }
            Card.gameObject.SetActive(false);
            CardPos.SetActive(true);
            initialScale = CardPos.transform.localScale;
            initialPosition = CardPos.transform.position;
            Reset(index);
        }

        /// <summary>
        /// Setting a monster hides the touch button and shows the card. Setting null does the
        /// reverse, which is how a slot reads as empty.
        /// </summary>
        public Monster Monster
        {
            get
            {
                return Card.Monster;
            }
            set
            {
                Card.Monster = value;
                TouchButton.SetActive(value == null);
                Card.gameObject.SetActive(value != null);
            }
        }

        /// <summary>
        /// Puts the anchor back at a fixed local position and rebuilds the spherical coordinates
        /// around its new world position. Slots after index 0 also get polar and elevation angles
        /// set to 0. Elevation looping is turned on for every slot.
        /// </summary>
        public void Reset(int index)
        {
            CardPos.transform.localScale = initialScale;
            CardPos.transform.localPosition = new Vector3(-5f, -5f, 0);
            CardPos.transform.rotation = new Quaternion(0, 0, 0, 0);

            if (index == 0)
            {
                sc = new SphericalCoordinates(CardPos.transform.position, 0.01f, 1f, 0f, 360f, 0f, 360f);

            }
            else
            {
                sc = new SphericalCoordinates(CardPos.transform.position, 0.01f, 1f, 0f, 360f, 0f, 360f);
                sc.SetPolarAngle(0f);
                sc.SetElevationAngle(0f);
            }
            sc.loopElevation = true;
        }

        public float radius
        {
            get
            {
                return sc.radius;
            }
        }
    }

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        blockCollider.enabled = false;
        Init();
    }


    /// <summary>
    /// Pauses the achievement popup until OnSyncInventoryData unpauses it. It blocks input with the
    /// collider and disables the button, then waits for Update to clear waiting. The mix request is
    /// sent only after that, with the monsters still in the slots.
    /// </summary>
    private IEnumerator AnimateResult(Monster monster)
    {
        SceneManager.AchievementPopup.Pause();
        blockCollider.enabled = true;
        MixButton.isEnabled = false;
        NGUITools.PlaySound(mixSound);
        animation = true;
        waiting = true;
        while (waiting)
        {
            yield return null;
        }
        SceneManager.InventoryData.MixMonster(Monsters);
    }
    
    /// <summary>
    /// Waits one frame after stopping the animation before it removes the history entry and opens
    /// MonsterInfoPanel in popup mode with "mix".
    /// </summary>
    private IEnumerator OnChangeMonster(Monster monster)
    {
        animation = false;
        blockCollider.enabled = false;
        // The animation stops here, and the button state follows the current slots.
        Refresh();
        yield return null;
        SceneManager.RemoveHistory();
        SceneManager.ShowPanel("MonsterInfoPanel", monster,
            new MonsterInfoPanel.Options() { PopupMode = true, parameter = "mix" });
    }

    void Update()
    {
        // Applies a pick deferred by OnCardSelect, so a monster chosen during Show reaches its
        // slot one frame later.
        if (selectedMonster != null)
        {
            lastSelectedSlot.Monster = selectedMonster;
            lastSelectedSlot = null;
            selectedMonster = null;
            Refresh();
        }

        if (animation)
        {
            // Per frame, each slot's elevation turns by deltaTime × 3.5 and its radius shrinks by
            // deltaTime × 0.55, offset by the pivot. At 60 fps (deltaTime ≈ 0.0167) that is about
            // 0.058 and 0.0092. The 35-degree spin is per frame, not scaled by time.
            animationScaleSpeed = new Vector3(
                    Time.deltaTime * 0.3f,
                    Time.deltaTime * 0.3f,
                    0);
            foreach (var slot in CardSlots)
            {
                float angle = Time.deltaTime * 3.5f;
                slot.CardPos.transform.position = slot.sc
                                                      .RotateElevationAngle(angle)
                                                      .TranslateRadius(-Time.deltaTime * 0.55f)
                                                      .toCartesian + slot.pivotPoint;
                slot.CardPos.transform.Rotate(Vector3.forward, 35f);
                if (waiting)
                    slot.CardPos.transform.localScale -= animationScaleSpeed;
                // The first slot to reach the threshold ends waiting. Slots after it in the same
                // loop then stop shrinking that frame.
                if (slot.radius <= 0.01f)
                    waiting = false;
            }
        }
    }
    
    /// <summary>
    /// The monsters of the filled slots, in slot order, with empty slots skipped.
    /// </summary>
    private List<Monster> Monsters
    {
        get
        {
            List<Monster> list = new List<Monster>();

            foreach (CardSlot slot in CardSlots)
            {
                if (slot.Monster != null)
                    list.Add(slot.Monster);
            }

            return list;
        }
    }

    /// <summary>
    /// Runs on every Show. The ClickAction null check makes the click handler and pivot point get
    /// assigned only once per card. The pivot is 75 units above the panel's origin, turned into
    /// world space.
    /// </summary>
    private void Init()
    {
        int index = 0;
        foreach (CardSlot slot in CardSlots)
        {
            slot.Init(CardPrefab, index++);
            if (slot.Card.ClickAction == null)
            {
                slot.Card.ClickAction = (card) => OnClickSlot(card);
                slot.pivotPoint = transform.TransformPoint(new Vector3(0,  75, 0));
            }
            slot.Card.Monster = null;
        }
    }

    /// <summary>
    /// Clears every slot whose monster the server deleted. The first inserted monster is treated as
    /// the mix result, and any further inserts are ignored here.
    /// </summary>
    public override void OnSyncInventoryData(ResultModifyContainer data)
    {
        SceneManager.AchievementPopup.Unpause();
        if (data.deleteMonsterNums != null)
        {
            foreach (var slot in CardSlots)
            {
                if (slot.Monster != null && data.deleteMonsterNums.Contains(slot.Monster.playerMonsterNum))
                {
                    slot.Monster = null;
                }
            }
            Refresh();
        }

        if (data.insertMonsters != null && data.insertMonsters.Count > 0)
        {
            Monster monster = data.insertMonsters[0];
            StartCoroutine(OnChangeMonster(monster));

        }
    }

    private void OnClickMix()
    {
        StartCoroutine(AnimateResult(null));
    }

    private void OnClickSlot(CardSlot slot)
    {
        if (slot.Monster != null)
        {
            if (cardSelectSound != null)
                NGUITools.PlaySound(cardSelectSound);

            slot.Monster = null;
            Refresh();
        }
        else
        {
            // sourceSelect
            List<Monster> excluded = new List<Monster>();
            // Ends as the rarity of the last filled slot in array order. It stays null when every
            // slot is empty, so the picker is not filtered by rarity.
            MonsterRarity? rarity = null;
            foreach (var s in CardSlots)
            {
                Monster m = s.Monster;
                if (m != null)
                {
                    excluded.Add(m);
                    rarity = m.rarity;
                }
            }

            selectedSlot = slot;


            // mixable monsters check
            if (SceneManager != null && SceneManager.Inventory != null &&
                SceneManager.Inventory.monsters.FindAll(m => m.mixable && m.isFreeMonster && !excluded.Contains(m)).Count <= 0)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_MIX_MONSTER", () => SceneManager.GoBack());
            }
            else
            {
                SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.MIX_SINGLE_SELECT, new MonsterInventoryParams() { excluded = excluded, monsterRarity = rarity });
            }
        }
    }

    /// <summary>
    /// Maps a card click to its slot. A card that belongs to no slot is ignored.
    /// </summary>
    private void OnClickSlot(MonsterCard card)
    {
        foreach (CardSlot slot in CardSlots)
        {
            if (slot.Card == card)
            {
                OnClickSlot(slot);
                break;
            }
        }
    }

    private void OnClickSlot1()
    {
        OnClickSlot(CardSlots[0]);
    }

    private void OnClickSlot2()
    {
        OnClickSlot(CardSlots[1]);
    }

    /// <summary>
    /// During an initial selection the pick is only stored for Update to apply. Otherwise it fills
    /// selectedSlot at once.
    /// </summary>
    private void OnCardSelect(Monster monster)
    {
        if (initialSelect)
        {
            lastSelectedSlot = selectedSlot;
            selectedMonster = monster;
        }
        else
        {
            selectedSlot.Monster = monster;
            Refresh();
        }
    }

    /// <summary>
    /// Returns true when Inventory is null, so the check never blocks before the inventory has
    /// loaded.
    /// </summary>
    private bool CheckMixableMonster()
    {
        if (SceneManager.Inventory != null)
        {
            // mixable monsters check
            if (SceneManager.Inventory.monsters.FindAll(m => m.mixable && m.isFreeMonster).Count == 0)
            {
                SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_NO_MIXABLE_MONSTER", () => SceneManager.GoBack());
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// With all slots filled the button is enabled, and one empty slot disables it. An empty
    /// CardSlots array also leaves it enabled.
    /// </summary>
    private void Refresh()
    {
        bool visible = true;
        foreach (CardSlot slot in CardSlots)
        {
            if (slot.Card.Monster == null)
            {
                visible = false;
                break;
            }
        }

        MixButton.isEnabled = visible;
    }

    public override void Show(params object[] param)
    {
        // The first parameter is optional. A value that is not a Monster counts as no
        // preselection.
        var selectedMonster = param.Length == 0 ? null : param[0] as Monster;
        Init();

        if (SceneManager.Inventory != null)
        {
            // combat monsters check
            if (SceneManager.Inventory.monsters.FindAll(m => m.isCombatMonster).Count <= 0)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", () => SceneManager.GoBack());
                return;
            }
        }

        // A preselected monster goes into slot 0 through the deferred path, and the panel then
        // shows normally.
        if (selectedMonster != null)
        {
            initialSelect = true;
            selectedSlot = CardSlots[0];
            OnCardSelect(selectedMonster);
            initialSelect = false;
        }

        Refresh();

        // Without a preselection, the picker for slot 0 opens at once with initialSelect set, and
        // base.Show is not called.
        if (selectedMonster == null)
        {
            if (CheckMixableMonster())
            {
                initialSelect = true;
                OnClickSlot1();
            }
        }
        else
        {
            base.Show();
        }
    }

    public override void Restore(object param)
    {
        Monster monster = null;
        // A returned Monster fills selectedSlot, or is deferred if initialSelect is still set.
        if (param != null && param is Monster)
        {
            monster = param as Monster;
            OnCardSelect(param as Monster);
        }

        bool isPop = initialSelect;

        initialSelect = false;
        selectedSlot = null;
        // Cancelling the automatic first pick leaves nothing to mix, so the panel goes back. Any
        // other return resets the slot positions and checks again that something mixable remains.
        if (monster == null && isPop)
        {
            SceneManager.GoBack();
        }
        else
        {
            int index = 0;
            foreach (CardSlot slot in CardSlots)
            {
                slot.Reset(index++);
            }

            base.Restore(null);

            CheckMixableMonster();
        }
    }
}
