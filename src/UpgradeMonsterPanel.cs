/*
 * Runs a Unity panel where a target monster is upgraded by consuming the monsters placed in the
 * source slots, in a normal (essence) or premium (NEP) mode. Selections come back from the
 * inventory panel through Restore into OnSingleSelect or OnMultiSelect, and Refresh then drops
 * incompatible sources and updates the cost label and the upgrade button. OnClickUpgrade checks
 * funds and asks for confirmation, then PlayAnimation runs the slot and effect animations and
 * sends the upgrade request. The server result arrives in OnSyncInventoryData, which starts
 * AnimateUpgrade or AnimateFail. The fee table loaded in Start, together with selectedSlot,
 * animating, skipped and monsterPopupClosed, is state shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

[AddComponentMenu("Zeus/Panel/UpgradeMonsterPanel")]
public class UpgradeMonsterPanel : PanelBase
{
	/// <summary>
	/// One slot on the panel: Panel is the parent the card is created under, and TouchButton is the
	/// tap target shown while the slot is empty; the fill and drain animators raise onCompleteFill
	/// and onCompleteDrain when they finish.
	/// </summary>
	[Serializable]
	public class CardSlot
	{
		public GameObject Panel;
		public GameObject TouchButton;
		MonsterCard card;
		public tk2dSpriteAnimator fillAnimation;
		public tk2dSpriteAnimator drainAnimation;
		public EventHandler onCompleteFill;
		public EventHandler onCompleteDrain;

		/// <summary>
		/// Combined with an empty card, this decides whether TouchButton is visible; a disabled
		/// slot hides the button even when empty.
		/// </summary>
		bool enabled = true;

		/// <summary>
		/// Assigning AnimationCompleted with = replaces any earlier callback on the animator, so
		/// calling Init again (CleanEffect does) does not stack callbacks there.
		/// </summary>
		public void Init()
		{
			if(fillAnimation!=null)
			{
				fillAnimation.gameObject.SetActive(false);
				fillAnimation.AnimationCompleted = OnCompleteFillAnimation;
			}

			if(drainAnimation!=null)
			{
				drainAnimation.gameObject.SetActive(false);
				drainAnimation.AnimationCompleted = OnCompleteDrainAnimation;
			}
		}

		public void StartFillAnimation()
		{
			if(fillAnimation==null) return;
			fillAnimation.gameObject.SetActive(true);
			fillAnimation.Play();
		}

		/// <summary>
		/// The fill graphic is hidden first so the drain graphic does not play on top of it.
		/// </summary>
		public void StartDrainAnimation()
		{
			fillAnimation.gameObject.SetActive(false);
			if(drainAnimation==null) return;
			drainAnimation.gameObject.SetActive(true);
			drainAnimation.Play();
		}

		void OnCompleteFillAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
		{
			if(onCompleteFill!=null)
				onCompleteFill(this, EventArgs.Empty);
		}

		/// <summary>
		/// The drain object is hidden before the event is raised, so listeners see the slot already
		/// cleared.
		/// </summary>
		void OnCompleteDrainAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
		{
			drainAnimation.gameObject.SetActive(false);
			if(onCompleteDrain!=null)
				onCompleteDrain(this, EventArgs.Empty);
		}

		/// <summary>
		/// Creates the card only once, so Show can call Init repeatedly without duplicating cards;
		/// the card starts hidden until a Monster is assigned, and its click goes to the parent's
		/// OnClickCardSlot with this slot.
		/// </summary>
		public void CreateCard(UpgradeMonsterPanel parent, GameObject prefab, bool frameVisible=true)
		{
			if (card == null) {
				card = NGUITools.AddChild (Panel, prefab).GetComponent<MonsterCard> ();
				card.FrameVisible = frameVisible;
				card.ClickAction = (c) => {
					parent.OnClickCardSlot (this);
				};

				card.gameObject.SetActive (false);
			}
		}
		
		/// <summary>
		/// Dereferences card, so CreateCard must run first; setting null shows the touch button and
		/// hides the card, and a non-null value does the opposite, regardless of Enabled.
		/// </summary>
		public Monster Monster
		{
			get { return card.Monster; }
			set {
				card.Monster = value;
				TouchButton.SetActive(value == null);
				card.gameObject.SetActive (value != null);
			}
		}

		/// <summary>
		/// Hides the card but leaves card.Monster set, so SourceMonsters still reports this
		/// monster; PlayAnimation relies on that when it sends the request after hiding the slots.
		/// </summary>
		public void HideMonster()
		{
			Enabled = false;
			if(card != null)
				card.gameObject.SetActive(false);
		}

		public void ShowMonster()
		{
		}

		public bool Enabled
		{
			get { return enabled; }
			// The button is shown only when the slot is both empty and enabled.
			set { enabled = value; TouchButton.SetActive(card.Monster == null && enabled);}
		}
	}

	/// <summary>
	/// Central upgrade effect: four animators, the sounds for each stage, and one shared completion
	/// callback raised by whichever stage finishes.
	/// </summary>
	[Serializable]
	public class EffectInformation
	{
		public BoxCollider bgBox;
		public UISlider slider;
		public tk2dSpriteAnimator aniFill;
		public tk2dSpriteAnimator aniLoop;
		public tk2dSpriteAnimator aniFail;
		public tk2dSpriteAnimator aniSuccess;
		public AudioClip toilet1;
		public AudioClip toilet2;
		public AudioClip success;
		public AudioClip fail;

		public EventHandler onCompleteAnimation;

		public void Init()
		{
			aniFill.gameObject.SetActive(false);
			aniLoop.gameObject.SetActive(false);
			aniFail.gameObject.SetActive(false);
			aniSuccess.gameObject.SetActive(false);
		}

		/// <summary>
		/// Accepts "fill", "loop", "success" or "fail"; any other string does nothing. Each stage
		/// rebinds its animator to raise onCompleteAnimation, so callers set onCompleteAnimation
		/// before starting the stage they want to wait on.
		/// </summary>
		public void StartAnimation(string tmp)
		{
			switch(tmp)
			{
			case "fill":
				aniFill.AnimationCompleted = (arg1, arg2) =>
				{
					if(onCompleteAnimation!=null)
						onCompleteAnimation(this, EventArgs.Empty);
				};

				aniFill.gameObject.SetActive(true);
				aniFill.Play();
				break;
			case "loop":
				aniFill.gameObject.SetActive(false);
				aniLoop.AnimationCompleted = (arg1, arg2) =>
				{
					if(onCompleteAnimation!=null)
						onCompleteAnimation(this, EventArgs.Empty);
				};

				aniLoop.gameObject.SetActive(true);
				aniLoop.Play();
				break;
			case "success":
				aniLoop.Stop();
				aniLoop.gameObject.SetActive(false);
				aniSuccess.AnimationCompleted = (arg1, arg2) =>
				{
					if(onCompleteAnimation!=null)
						onCompleteAnimation(this, EventArgs.Empty);
					
				};
				
				aniSuccess.gameObject.SetActive(true);
				aniSuccess.Play();
				break;
			case "fail":
				aniLoop.Stop();
				aniLoop.gameObject.SetActive(false);
				aniSuccess.gameObject.SetActive(false);
				aniFail.AnimationCompleted = (arg1, arg2) =>
				{
					if(onCompleteAnimation!=null)
						onCompleteAnimation(this, EventArgs.Empty);
				};

				aniFail.gameObject.SetActive(true);
				aniFail.Play();
				break;
			}
		}
	}

	public GameObject TargetCardPrefab;
	public GameObject SourceCardPrefab;
	public CardSlot TargetCardSlot;
	public CardSlot[] SourceCardSlot;
	public EffectInformation effectInformation;

	public Monster TargetMonster { get { return TargetCardSlot.Monster; } }
	/// <summary>
	/// Builds a new list of the filled slots in slot order, e.g. slots [A, empty, B] give [A, B];
	/// changing the list does not change the slots.
	/// </summary>
	public List<Monster> SourceMonsters
	{
		get {
			var ret = new List<Monster>();
			foreach (var slot in SourceCardSlot) {
				if(slot.Monster != null) ret.Add(slot.Monster);
			}
			return ret;
		}
	}

	public enum UpgradeMode
	{
		NORMAL,
		PREMIUM
	}

	public GameObject NormalModeToggle;
	public GameObject PremiumModeToggle;
	public UILabel CostLabel;
	public GameObject NepIcon;
	public GameObject EssenceIcon;
	public UIImageButton UpgradeButton;
	public UIImageButton MultiSelectButton;
	public UILocalize TipLocalize;
	public UISprite backgroundSprite;
	public VipBenefitCounter vipBenefitCounter;
	public CRollingNums Probability;

	public GameObject PremiumSign;

	public GameObject saleInformationObject;
	public UILabel salePriceLabel;

	CardSlot selectedSlot;
	bool animating;
	bool skipped;

	UpgradeMode mode;
	public UpgradeMode Mode {
		get { return mode; }
		// Switches toggles, currency icons, tip text, header currencies and background (0 for
		// normal, 1 for premium), then calls Refresh. The sale banner and the discounted price
		// appear only in premium mode when the VIP premiumGrow value is above zero.
		set {
			var normal = (value == UpgradeMode.NORMAL);
			var premium = (value == UpgradeMode.PREMIUM);
			mode = value;

			NormalModeToggle.SetActive(normal);
			PremiumModeToggle.SetActive(premium);
			NepIcon.SetActive(premium);
			EssenceIcon.SetActive(normal);
			TipLocalize.key = (normal ? "TIP_NORMAL_UPGRADE" : "TIP_PREMIUM_UPGRADE");
			TipLocalize.Localize();

			HeaderOptions.EssenceVisible = normal;
			HeaderOptions.NepVisible = premium;
			SceneManager.HeaderPanel.Options = HeaderOptions;

			SceneManager.Background.GetComponent<UpgradeMonsterBG>().Mode = (UpgradeMonsterBG.BgMode)(normal?0:1);
			
			Refresh();
	
			saleInformationObject.SetActive(premium && Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.premiumGrow > 0);
			if(premium && Constant.clientVIPInformation != null)
			{
				vipBenefitCounter.gameObject.SetActive(true);
				vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT,Constant.clientVIPInformation , PremiumCost);
				if(Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.premiumGrow > 0)
					salePriceLabel.text = PremiumCost.ToString();
			}
			else
			{
				vipBenefitCounter.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns 0 when there is no target, the target cannot be upgraded, or the fee table has not
	/// arrived yet, since Start loads it asynchronously.
	/// </summary>
	int NormalCost { get {
		var target = TargetMonster;
		if(target == null || !target.upgradable || inventoryFee == null) return 0;
			return inventoryFee.CalcNormalUpgradeCost(target, SourceMonsters);
	}}
	int OriginalPremiumCost { get { 
		var target = TargetMonster;
		if(target == null || !target.upgradable || inventoryFee == null) return 0;
		var original  =  inventoryFee.CalcPremiumUpgradeCost(target, SourceMonsters);
		return original;
	}}
	/// <summary>
	/// With the VIP premiumGrow discount the price is halved and truncated, e.g. 1001 becomes 500.5
	/// and then 500.
	/// </summary>
	int PremiumCost
	{ get {
			var original  =  OriginalPremiumCost;
			if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.premiumGrow > 0)
			{
				original = (int)(original / 2.0f);
			}
			return original;
		}}

	/// <summary>
	/// Cost is the amount checked against the player's money; OriginalCost is what CostLabel shows,
	/// so in premium mode the label keeps the undiscounted price while salePriceLabel shows the
	/// discounted one.
	/// </summary>
	private int Cost { get { 
		if(Mode == UpgradeMode.NORMAL) return NormalCost;
		return PremiumCost;
	}}

	private int OriginalCost { get { 
			if(Mode == UpgradeMode.NORMAL) return NormalCost;
			return OriginalPremiumCost;
		}}

	/// <summary>
	/// Uses the atlas from the background resource when it exists, then requests the fee table
	/// behind a loading popup; SetInventoryFee stores it and refreshes the costs.
	/// </summary>
	void Start()
	{
		var original = Resources.Load<GameObject>("Background2/MonsterEnhance");
		if(original != null)
		{
			var atlas = original.GetComponent<UIAtlas>();
			if(atlas != null && backgroundSprite != null)
			{
				backgroundSprite.atlas = atlas;
			}
		}
		SceneManager.Popup("LoadingPopup").ShowProgress<InventoryFee>(ApiRequestFactory.GetInventoryFee(), SetInventoryFee, (Func<int,string,bool>)null);

	}
	InventoryFee inventoryFee;

	void SetInventoryFee(InventoryFee inventoryFee)
	{
		this.inventoryFee = inventoryFee;
		Refresh();
	}

	/// <summary>
	/// Called from every Show; the target card is created without a frame, and each source slot's
	/// animators are reset before its card is created.
	/// </summary>
	void Init()
	{
		TargetCardSlot.CreateCard (this, TargetCardPrefab, false);
		foreach (var c in SourceCardSlot) {
			c.Init();
			c.CreateCard (this, SourceCardPrefab);
		}
	}

	/// <summary>
	/// In normal mode a source is kept only if it has the target's monsterNum, or is an
	/// upgrade-source monster of the target's rarity; with no target every source is cleared. E.g.
	/// target num 12 rarity B keeps num 12, keeps num 7 with useUpgradeSource and rarity B, and
	/// drops num 7 with rarity A.
	/// </summary>
	void Refresh()
	{
		if (Mode == UpgradeMode.NORMAL) {
			var target = TargetMonster;
			foreach(var c in SourceCardSlot)
			{
				if (c.Monster != null) {
					if (target == null || c.Monster.monsterNum != target.monsterNum && (!c.Monster.useUpgradeSource || c.Monster.rarity != target.rarity)) { c.Monster = null; }
				}
			}
		}
		
		CostLabel.text = OriginalCost.ToString ("N0");
		// Normal mode needs a positive cost to enable the button; premium mode always enables it.
		UpgradeButton.isEnabled = (Mode == UpgradeMode.NORMAL && Cost > 0) || (Mode == UpgradeMode.PREMIUM);
		
		if (Mode == UpgradeMode.PREMIUM) 
		{
			salePriceLabel.text = PremiumCost.ToString();
		}
	}

	#region Actions

	void OnClickToggleMode()
	{
		Mode = (Mode == UpgradeMode.NORMAL ? UpgradeMode.PREMIUM : UpgradeMode.NORMAL);
		UpdateCombineProbability();
	}

	/// <summary>
	/// Cards are only clickable while visible, so a source click always hits a filled slot and
	/// empties it; a target click reopens the target picker instead.
	/// </summary>
	void OnClickCardSlot(CardSlot slot)
	{
		if (slot == TargetCardSlot)
		{
			ShowTargetInventory();
			return;
		}
		
		slot.Monster = null;
		UpdateCombineProbability();
		Refresh ();
	}

	/// <summary>
	/// Writes into whichever slot ShowTargetInventory or ShowSourceInventory remembered; with no
	/// remembered slot the selection is ignored.
	/// </summary>
	void OnSingleSelect(Monster monster)
	{
		if (selectedSlot != null)
		{
			selectedSlot.Monster = monster;
			Refresh();
		}
	}

	/// <summary>
	/// Fills slots in order and empties the rest, e.g. two monsters fill the first two slots and
	/// clear the others.
	/// </summary>
	void OnMultiSelect(List<Monster> monsters)
	{
		int i = 0;
		foreach(var slot in SourceCardSlot)
			slot.Monster = (monsters.Count<=i? null: monsters[i++]);
		
		Refresh();
	}
	
	/// <summary>
	/// Deleted source monsters are removed from their slots. If the modified list contains the
	/// target, the success animation starts; if it does not, achievements are unpaused. With no
	/// modified list, removed sources alone mean the upgrade failed. The multi-select button is
	/// re-enabled in every case.
	/// </summary>
	public override void OnSyncInventoryData(ResultModifyContainer data)
	{
		bool changed = false;
		if (data.deleteMonsterNums != null)
		{
			foreach (var slot in SourceCardSlot)
			{
				if (slot.Monster != null && data.deleteMonsterNums.Contains(slot.Monster.playerMonsterNum))
				{
					slot.Monster = null;
					changed = true;
				}
			}
			
			Refresh();
		}
		
		if (data.modifyMonsters != null)
		{
			if (TargetMonster != null)
			{
				Monster target = data.modifyMonsters.Find(
					(m) => { return (m.playerMonsterNum == TargetMonster.playerMonsterNum); });
				
				if (target != null)
				{
					StartCoroutine(AnimateUpgrade(TargetMonster, target));
				}
				else
				{
					SceneManager.AchievementPopup.Unpause();
				}
			}
		}
		else if (changed)
		{
			SceneManager.AchievementPopup.Unpause();
			StartCoroutine(AnimateFail());
		}
		
		MultiSelectButton.isEnabled = true;
	}

	/// <summary>
	/// Set when the MonsterInfoPanel popup closes; Show and Restore consume it to reopen the target
	/// picker.
	/// </summary>
	bool monsterPopupClosed = false;

	void OnCloseMonsterPopup()
	{
		Debug.Log("monsterPopupClosed");
        monsterPopupClosed = true;
    }

    void ShowNoMoreUpgrade(Monster monster)
	{
		
		// The current history entry is removed before showing the info popup with the "upgrade"
		// parameter.
		SceneManager.RemoveHistory();

		SceneManager.ShowPanel("MonsterInfoPanel", monster, new MonsterInfoPanel.Options{ PopupMode = true, parameter = "upgrade",CloseAction = () => {OnCloseMonsterPopup();} });
    }
    /// <summary>
    /// Resets the skip flag, hides every effect and slot animator, and turns off the background
    /// collider that blocks input while an animation plays.
    /// </summary>
    void CleanEffect()
    {
        skipped = false;
        effectInformation.Init();
        foreach (var slot in SourceCardSlot)    
        {
            slot.Init();
        }
        effectInformation.bgBox.enabled = false;
    }
	/// <summary>
	/// The fail banner is shown even when the animation is skipped; otherwise the coroutine waits
	/// for the fail stage's completion callback before cleaning up.
	/// </summary>
	IEnumerator AnimateFail()
	{
		var playing = true;
		if (!skipped)
		{
			effectInformation.onCompleteAnimation = (sender, e) =>
			{
				playing = false;
			};

			effectInformation.StartAnimation("fail");
			NGUITools.PlaySound(effectInformation.fail);
		}

		SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("BANNER_UPGRADE_FAIL"), true);
		
		while (playing && !skipped)
			yield return null;
		CleanEffect();
        skipped = false;
        effectInformation.Init();
    }
	
	/// <summary>
	/// When the VIP discount is active, this first waits for UpdateFree to finish. Slots and
	/// multi-select stay locked while the success effect plays, and animating blocks the target
	/// picker. The target card shows m1 at once, and Refresh may clear sources that no longer match
	/// it in normal mode.
	/// </summary>
	IEnumerator AnimateUpgrade(Monster m0, Monster m1)
	{
        if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.premiumGrow > 0)
        {
            yield return StartCoroutine(ClientVIPInformation.UpdateFree(true));
        }

        var playing = true;
		if (!skipped)
		{
			effectInformation.onCompleteAnimation = (sender, e) =>
			{
				playing = false;
			};

			effectInformation.StartAnimation("success");
			NGUITools.PlaySound(effectInformation.success);
		}

		animating = true;
		yield return null;

		foreach (var slot in SourceCardSlot)
		{
			slot.Enabled = false;
		}

		MultiSelectButton.isEnabled = false;
		
		TargetCardSlot.Monster = m1;
		Refresh();
		
		while (playing && !skipped)
			yield return null;

		CleanEffect();
        skipped = false;
        effectInformation.Init();
        SceneManager.AchievementPopup.Unpause();
		// upgrading is done!
		
		if (!m1.upgradable)
		{
			ShowNoMoreUpgrade(m1);
		}
		
		foreach (var slot in SourceCardSlot)
		{
			slot.Enabled = true;
		}
		
		MultiSelectButton.isEnabled = true;
		UpgradeButton.isEnabled = m1.upgradable;

        animating = false;
	}

	/// <summary>
	/// Returns early without a player, and opens the charge popup when funds are short. Essence is
	/// used in normal mode and NEP in premium mode.
	/// </summary>
	void OnClickUpgrade()
	{
		Player player = SessionUtil.FindPlayer();
		
		if (player == null)
		{
			return;
		}
		
		MoneyType type = MoneyType.ESSENCE;
		if (Mode != UpgradeMode.NORMAL)
		{
			type = MoneyType.NEP;
		}
		
		
		if (!player.HasMoney(type, Cost))
		{
			SceneManager.PopupChargeMoney(type);
			return;
		}
		
		var confirmMessage = "";
		string cost = null;
		switch (type)
		{
		case MoneyType.NEP:
			// The amount is wrapped in NGUI colour markup with the inline currency tag and the
			// localized currency name.
			cost = string.Format("[ffff00][nep:{0:N0}] {1}[-]", Cost, Localization.Localize("%NEP"));
			break;
		case MoneyType.ESSENCE:
			cost = string.Format("[ffff00][essence:{0:N0}] {1}[-]", Cost, Localization.Localize("%E"));
			break;
		}

		// The stronger confirmation text is used when any source has rarity B or above, grade HERO
		// or above, or level 30 or more; either way, OK starts PlayAnimation.
		Monster monster = SourceMonsters.Find(delegate(Monster m) {
			return (m.rarity >= MonsterRarity.B || m.monsterGrade >= MonsterGrade.HERO || m.level >= 30);
		});
        if (monster != null)
        {
             confirmMessage = string.Format(Localization.Localize ("CONFIRM_UPGRADE"), cost);
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, confirmMessage,
                delegate () { 
					StartCoroutine(PlayAnimation());
		         } , null);
        }
        else
        {
             confirmMessage = string.Format(Localization.Localize ("CONFIRM_UPGRADE_NORMAL"), cost);
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, confirmMessage,
                delegate () { StartCoroutine(PlayAnimation()); },
                null);
        }
	}

	/// <summary>
	/// excludeTarget hides the target from the list and, in normal mode, limits it to the target's
	/// monsterNum; otherwise the target is focused. disableSource greys out the current sources and
	/// tags each with its one-based slot number; otherwise selectSource preselects them.
	/// </summary>
	MonsterInventoryParams CreateMonsterInventoryParams(bool excludeTarget, bool disableSource, bool selectSource)
	{
		Monster focus = null;
		List<Monster> excluded = null;
		List<Monster> disabled = null;
		List<Monster> selected = null;
		Dictionary<long, string> tags = null;
		int? monsterNum = null;
		
		
		if (TargetMonster != null)
		{
			if (excludeTarget)
			{
				excluded = new List<Monster>();
				excluded.Add(TargetMonster);
				
				if (Mode == UpgradeMode.NORMAL)
				{
					monsterNum = TargetMonster.monsterNum;
				}
			}
			else
			{
				focus = TargetMonster;
			}
		}
		
		
		if (disableSource)
		{
			// The format receives i + 1, so the first slot is tagged with 1.
			string fmt = Localization.instance.Get("BAND_SELECTED_FMT");
			disabled = SourceMonsters;
			tags = new Dictionary<long, string>();
			
			for (int i = 0; i < SourceCardSlot.Length; i++)
			{
				var slot = SourceCardSlot[i];
				Monster m = slot.Monster;
				if (m != null)
				{
					tags.Add(m.playerMonsterNum, string.Format(fmt, (i + 1)));
				}
			}
		}
		else if (selectSource)
		{
			selected = SourceMonsters;
		}
		
		return new MonsterInventoryParams
		{
			focus = focus,
			disabled = disabled,
			excluded = excluded,
			selected = selected,
			tags = tags,
			monsterNum = monsterNum,
			upgradeMonsterRarity = (TargetMonster == null ? null : (MonsterRarity?)TargetMonster.rarity)
		};
	}
	
	void ShowTargetInventory()
	{
        // Ignored while AnimateUpgrade runs, so the target cannot change mid-effect.
        if (!animating)
        {
            selectedSlot = TargetCardSlot;
            SceneManager.ShowPanel("MonsterInventoryPanel",
                (Mode == UpgradeMode.NORMAL ? MonsterInventoryMode.UPGRADE_TARGET_NORMAL : MonsterInventoryMode.UPGRADE_TARGET_PREMIUM),
                CreateMonsterInventoryParams(false, true, false));
        }

    }

    /// <summary>
    /// Returns false with no target. In normal mode it also needs a free inventory monster, other
    /// than the target, that shares the target's monsterNum, or a free upgrade-source monster of
    /// the target's rarity; otherwise it shows UPGRADE_NO_SOURCE. Premium mode skips that search.
    /// </summary>
    bool CheckSourceCardExists()
    {
        if (SceneManager == null || SceneManager.Inventory == null || TargetMonster == null) return false;
        if (mode == UpgradeMode.NORMAL &&
         SceneManager.Inventory.monsters.FindAll((Monster r) => (r.playerMonsterNum != TargetMonster.playerMonsterNum && r.monsterNum == TargetMonster.monsterNum && r.isFreeMonster || r.useUpgradeSource && r.rarity == TargetMonster.rarity && r.isFreeMonster)).Count <= 0)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "UPGRADE_NO_SOURCE");
            return false;
        }
        return true;
    }

    void ShowSourceInventory(CardSlot slot)
	{
        if (CheckSourceCardExists())
        {
            selectedSlot = slot;
            SceneManager.ShowPanel("MonsterInventoryPanel",
                MonsterInventoryMode.UPGRADE_SOURCE_SINGLE_SELECT, CreateMonsterInventoryParams(true, true, false));
        }
	}

	void OnClickMultiSelect()
	{
       if(CheckSourceCardExists())
        {
            SceneManager.ShowPanel("MonsterInventoryPanel",
                MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT, CreateMonsterInventoryParams(true, false, true));
        }

    }
	/// <summary>
	/// The buttons are one-based and index slots 0 to 4, so at least five source slots must be
	/// assigned.
	/// </summary>
	void OnClickSourceSlot1() { ShowSourceInventory(SourceCardSlot[0]); }
	void OnClickSourceSlot2() { ShowSourceInventory(SourceCardSlot[1]); }
	void OnClickSourceSlot3() { ShowSourceInventory(SourceCardSlot[2]); }
	void OnClickSourceSlot4() { ShowSourceInventory(SourceCardSlot[3]); }
	void OnClickSourceSlot5() { ShowSourceInventory(SourceCardSlot[4]); }
	void OnClickTargetSlot() { ShowTargetInventory(); }
	
	#endregion


	/// <summary>
	/// Shows an alert that returns to the previous screen when no monster in the inventory can be
	/// upgraded; it passes when the inventory is not loaded.
	/// </summary>
	bool CheckUpgradableMonster()
	{
		if (SceneManager.Inventory != null)
		{
			if (SceneManager.Inventory.monsters.FindAll((m) => { return m.upgradable; }).Count == 0)
			{
				SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_NO_UPGRADABLE_MONSTER", () => { SceneManager.GoBack(); });

				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// Init runs each time, but cards are created only once. Without a combat monster the panel
	/// leaves. Without a target it opens the picker, first showing MSG_NO_MORE_UPGRADE if the info
	/// popup was just closed. base.Show runs only when a target was passed.
	/// </summary>
	public override void Show(params object[] param)
	{
		Init ();
		TargetCardSlot.Monster = (param.Length == 0? null : param[0] as Monster);
		Refresh();

        if (SceneManager.Inventory != null)
        {
            if (SceneManager.Inventory.monsters.FindAll((m) => { return m.isCombatMonster; }).Count <= 0)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", () => { SceneManager.GoBack(); });
                return;
            }
        }

        if (TargetCardSlot.Monster == null)
        {
			if (CheckUpgradableMonster())
			{
                if (monsterPopupClosed)
                {
                    monsterPopupClosed = false;
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MSG_NO_MORE_UPGRADE",
                        () => { TargetCardSlot.Monster = null; ShowTargetInventory(); });


                }
                else
                {
					ShowTargetInventory();
				}
			}
		}
		else 
		{
			base.Show();
		}
	}
	
	/// <summary>
	/// A Monster or list comes back from the picker; "switchPremium" switches to premium and
	/// reopens the target picker, and "fromMonsterInfoPanel" leaves. After any selection the
	/// remembered slot is cleared, and the panel leaves if there is still no target.
	/// </summary>
	public override void Restore(object param)
	{
		if (param != null)
		{
			if(param is Monster) OnSingleSelect(param as Monster);
			else if (param is List<Monster>) OnMultiSelect(param as List<Monster>);
			else if (param is String) 
			{
				string p = (string)param;
				
				switch (p)
				{
				case "switchPremium":
					base.Restore(null);
					Mode = UpgradeMode.PREMIUM;
					ShowTargetInventory ();
					return;
				case "fromMonsterInfoPanel":
					SceneManager.GoBack();
					return;
				}
			}
		}

		selectedSlot = null;
		
		if (TargetMonster == null)
		{
			SceneManager.GoBack();
		}
		else
		{
			base.Restore(null);

			if (CheckUpgradableMonster() && monsterPopupClosed)
			{
                monsterPopupClosed = false;
                ShowTargetInventory();
			}
		}
		UpdateCombineProbability();
	}
	
	/// <summary>
	/// Leaves the order unchanged while no sort field is set; cards without a MonsterCard are
	/// compared as null.
	/// </summary>
	private int CompareMonster(Transform x, Transform y)
	{
		MonsterCard l = x.GetComponent<MonsterCard>();
		MonsterCard r = y.GetComponent<MonsterCard>();
		
		if (!this.sortBy.HasValue)
		{
			return 0;
		}
		return SimpleMonster.Compare((l == null ? null : l.SimpleMonster), (r == null ? null : r.SimpleMonster), SimpleMonster.SortOrder[this.sortBy.Value]);
	}
	
	private MonsterField? sortBy;
	
	private void Sort(MonsterField sortBy)
	{
		this.sortBy = sortBy;
		int num = 0;
		switch (sortBy)
		{
		case MonsterField.ATTACK_POWER:
			num = 0;
			break;
		case MonsterField.MONSTER_GRADE:
			num = 1;
			break;
		case MonsterField.CREATE_DTM:
			num = 2;
			break;
		case MonsterField.MONSTER_COST:
			num = 3;
			break;
		case MonsterField.HP:
			num = 4;
			break;
		case MonsterField.LEVEL:
			num = 5;
			break;
		case MonsterField.MONSTER_RARITY:
			num = 6;
			break;
		case MonsterField.DILIGENCY:
			num = 7;
			break;
		}
	}


	/// <summary>
	/// The premium sign is shown only in premium mode.
	/// </summary>
	private void HandlePremiumSignDisplay()
	{
		if (this.mode == UpgradeMode.NORMAL)
		{
			this.PremiumSign.SetActive(false);
		}
		else
		{
			this.PremiumSign.SetActive(true);
		}
	}

    /// <summary>
    /// Normal mode with sources asks the fee table, which must be loaded by then because it is used
    /// without a null check. With no sources, Random.Next(0) always returns 0; premium mode always
    /// shows 100.
    /// </summary>
    private void UpdateCombineProbability()
	{

		List<Monster> sourceMonsters = new List<Monster>();

		for (int i = 0; i < SourceCardSlot.Length; i++)
		{
			if(SourceCardSlot[i] == null || SourceCardSlot[i].Monster == null) continue;
			sourceMonsters.Add(SourceCardSlot[i].Monster);
		}
		if (this.mode == UpgradeMode.NORMAL)
		{
			if (0 < sourceMonsters.Count)
			{
				Probability.To(inventoryFee.CalcCombineProbability(TargetCardSlot.Monster, sourceMonsters));
            }
			else
			{
				Probability.To(new System.Random().Next(0));
			}
		}
		else
		{
			Probability.To(100);
		}

		HandlePremiumSignDisplay();
	}
	
	#region Animation

    /// <summary>
    /// Pauses achievements, blocks input with the background collider and disables both buttons.
    /// Each stage waits on a counter that completion callbacks lower; setting skipped ends the
    /// waits early. The request is sent at the end, and the result returns through
    /// OnSyncInventoryData.
    /// </summary>
    IEnumerator PlayAnimation()
	{

		SceneManager.AchievementPopup.Pause();
        
        effectInformation.bgBox.enabled = true;
		MultiSelectButton.isEnabled = false;
		UpgradeButton.isEnabled = false;
		int slotCount = 0;
		if (!skipped)
		{
			foreach (var slot in SourceCardSlot)
			{
				if (slot.Monster == null) continue;
				slotCount++;
				// One count per filled slot, e.g. three filled slots wait for three fill
				// completions.
				slot.onCompleteFill += (sender, e) => { slotCount--; };
				slot.StartFillAnimation();
			}
			NGUITools.PlaySound(effectInformation.toilet1);
		}

		while (slotCount > 0 && !skipped) yield return null;
		
		if (!skipped)
		{
			slotCount = 0;
			foreach (var slot in SourceCardSlot)
			{
				if (slot.Monster == null) continue;
				slot.HideMonster();
				slotCount++;
				slot.onCompleteDrain += (sender, e) => { slotCount--; };
				slot.StartDrainAnimation();
			}

			// The central fill effect adds one more count, so this wait ends only after every
			// drain and the central fill have finished.
			slotCount++;
			effectInformation.onCompleteAnimation = (sender, e) => { slotCount--; };
			effectInformation.StartAnimation("fill");
			NGUITools.PlaySound(effectInformation.toilet2);
		}

		while (slotCount > 0 && !skipped) yield return null;

		if (!skipped)
		{
			effectInformation.StartAnimation("loop");
		}

		int vip = 0;
		// The value sent with the request depends on the same VIP premiumGrow condition that
		// PremiumCost uses for the discount.
		if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipFree != null && Constant.clientVIPInformation.vipFree.premiumGrow > 0)
		{
			vip = 8;
		}
		// SourceMonsters still lists the hidden monsters because HideMonster leaves card.Monster
		// set.
		SceneManager.InventoryData.UpgradeMonster(Mode == UpgradeMode.PREMIUM, TargetMonster, SourceMonsters, vip);

		yield return null;
	}

	#endregion

	#region Trash

	void OnClickBG()
	{
	}
	#endregion
}
