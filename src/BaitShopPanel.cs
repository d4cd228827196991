/*
 * Runs the bait shop screen: lists the baits on sale for one theme and stage, shows details for
 * the selected bait, and offers one buy button per sales product. Start waits for SceneManager,
 * takes the filter from the player's recent theme and stage, loads the theme list, and prepares
 * the monster info panel. LoadBaitShop then fetches the baits, and Init sorts them into four lists
 * whose presses go to OnFocus. OnFocus keeps a single selected card and rebuilds the info panel
 * and buttons. A finished purchase syncs the card amounts from the inventory, and choosing a new
 * filter reloads the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class BaitShopPanel : PanelBase {
	/// <summary>
	/// Info panel for baits that are not ENABLE_STAGE; Init must run before Show, because Show
	/// writes to the MonsterCard that Init creates.
	/// </summary>
	[Serializable]
	public class MonsterBaitPanel {
		public GameObject Panel;
		public GameObject MonsterCardPos;
		public GameObject MonsterCardPrefab;
		public UILabel baitName;
		public UILabel baitDescription;
		public GameObject baitCardParent;
		public GameObject baitCardPrefab;
		public UITweener animation;

		[HideInInspector]
		public MonsterCard MonsterCard;

		public void Init() {
			MonsterCard = NGUITools.AddChild(MonsterCardPos, MonsterCardPrefab).GetComponent<MonsterCard>();
		}

		public void Show(BaitProduct bait) {
			// A null bait clears the monster card but leaves the name, description and preview
			// card from the previous Show in place.
			MonsterCard.MonsterCollectionData = bait == null ? null : bait.effectiveMonster;

			if (bait != null) {
				if (baitName != null) {
					baitName.text = bait.baitName;
				}
				if (baitDescription != null) {
					baitDescription.text = bait.baitDescription;
				}
				if (baitCardParent != null && baitCardPrefab != null) {
					// The true argument includes inactive children, so every earlier preview card
					// is removed before a new one is added.
					foreach(BaitCard card in baitCardParent.GetComponentsInChildren<BaitCard>(true)) {
						NGUITools.Destroy(card.gameObject);
					}
					
					var obj = NGUITools.AddChild(baitCardParent, baitCardPrefab);
					var card2 = obj.GetComponent<BaitCard>();
					if (card2 != null) {
						card2.framed = false;
						card2.BaitProduct = bait;
					}
					obj.transform.localPosition = new Vector3(-104, -7, 0);
					obj.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				}
			}

			if(animation != null) {
				// Reset before Play restarts the tween from its start each time the panel is
				// shown.
				animation.Reset();
				animation.Play(true);
			}

			Panel.SetActive(true);
		}
		
		public void Hide() {
			Panel.SetActive(false);
		}
	}

	/// <summary>
	/// Info panel for ENABLE_STAGE baits, listing one EffectThemeItem for each stage in the bait's
	/// effectiveStages.
	/// </summary>
	[Serializable]
	public class GroupBaitPanel : ListView<EffectThemeItem, ThemeStageInfo> {
		public GameObject Panel;
		public UILabel baitName;
		public UILabel baitDescription;
		public GameObject baitCardParent;
		public GameObject baitCardPrefab;
		public UITweener animation;

		protected override void InitItem(EffectThemeItem item, ThemeStageInfo stage) {
			item.EffectTheme = stage;
		}

		public void Show(BaitProduct bait) {
			// A null bait passes a null source list to InitList.
			InitList(bait == null ? null : bait.effectiveStages);

			if (baitName != null) {
				baitName.text = bait.baitName;
			}
			if (baitDescription != null) {
				baitDescription.text = bait.baitDescription;
			}
			if (baitCardParent != null && baitCardPrefab != null) {
				foreach(BaitCard card in baitCardParent.GetComponentsInChildren<BaitCard>(true)) {
					NGUITools.Destroy(card.gameObject);
				}
				
				var obj = NGUITools.AddChild(baitCardParent, baitCardPrefab);
				var card2 = obj.GetComponent<BaitCard>();
				if (card2 != null) {
					card2.framed = false;
					card2.BaitProduct = bait;
				}
				obj.transform.localPosition = new Vector3(-104, -7, 0);
				obj.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			}

			if(animation != null) {
				animation.Reset();
				animation.Play(true);
			}

			Panel.SetActive(true);

			// Runs after the items are built and the panel is active.
			ResetPosition();
		}
		
		public void Hide() {
			// Items are cleared before the panel is deactivated, so the next Show builds the list
			// from empty.
			ClearItems();
			Panel.SetActive(false);
		}
	}

	/// <summary>
	/// Sorted list of bait cards; each card receives its product through InitItem.
	/// </summary>
	[Serializable]
	public class BaitListPanel : SortedListView<BaitCard, BaitProduct> {
		protected override void InitItem(BaitCard card, BaitProduct bait) {
			card.BaitProduct = bait;
		}
	}

	public MonsterBaitPanel MonsterBaitInfo;
	public GroupBaitPanel GroupBaitInfo;
	public BaitListPanel BaitListCommon;
	public BaitListPanel BaitListTheme;
	public BaitListPanel BaitListMonster;
	public BaitListPanel BaitListStage;
	public UITable BaitListTable;
	public UILabel FilterLabel;
	/// <summary>
	/// Theme and stage filter used by GetBaitShopList; the defaults of 1 are replaced by the
	/// player's recent values in Start and by SetFilter.
	/// </summary>
	private int filterTheme = 1;
	private int filterStage = 1;
	private List<Theme> themeList = null;
	/// <summary>
	/// The selected card, or null; only OnFocus assigns it.
	/// </summary>
	private BaitCard focused;
	private List<BaitProduct> baitList = null;

	public GameObject buttonBuyBaitPrefab;
	public GameObject buttonBuyBaitParent;
	public AudioClip baitSelectSound;

	IEnumerator Start() {
		// Polls once per frame until SceneManager is available, because the filter popup and
		// purchases go through it.
		while (SceneManager == null) {
			yield return null;
		}

		Player player = SessionUtil.FindPlayer();
		if(player != null) {
			filterTheme = player.recentThemeNum;
			filterStage = player.recentStageNum;	
		}

		yield return StartCoroutine(ApiRequestFactory.GetThemeList().Send<List<Theme>>(
			(l) => { themeList = l; },
			null
			));
		FilterLabel.text = StageSelectPopup.GetFilterName(themeList, filterTheme, filterStage);
		// Must come before LoadBaitShop: Init may focus a card, which calls MonsterBaitInfo.Show
		// and uses the MonsterCard created here.
		MonsterBaitInfo.Init();

		yield return StartCoroutine(LoadBaitShop());
	}
	
	IEnumerator LoadBaitShop() {
		// Init runs only inside the success callback, so the lists are rebuilt only when a bait
		// list arrives.
		yield return StartCoroutine(ApiRequestFactory.GetBaitShopList(filterTheme, filterStage).Send<List<BaitProduct>>(
			(r) => {
				baitList = r;
				Init();
			},
			null
			));
	}
	
	/// <summary>
	/// Copies owned amounts from the inventory into the cards of all four lists, matching on
	/// baitNum; a card whose amount already matches, or whose bait is not in the inventory, is left
	/// alone.
	/// </summary>
	private void UpdateBaitAmount() {
		var lists = new[] { BaitListCommon, BaitListTheme, BaitListStage, BaitListMonster };
		if(InventoryData.Inventory != null) {
			foreach(BaitListPanel list in lists) {
				foreach(var card in list.Items) {
					var baitCard = card;
					if(baitCard.BaitProduct != null) {
						var bait = InventoryData.Inventory.baits.Find(b => b.baitNum == baitCard.BaitProduct.baitNum);
						if(bait != null) {
							if(bait.amount != baitCard.BaitProduct.amount) {
								var cardBait = baitCard.BaitProduct;
								cardBait.amount = bait.amount;
								// The changed product is assigned back to the card rather than
								// only edited in place.
								baitCard.BaitProduct = cardBait;
							}
						}
					}
				}
			}
		}
		// Applies Focused to the selected card again after its product may have been reassigned.
		if(focused != null) {
			focused.Focused = true;
		}
	}
	
	/// <summary>
	/// Rebuilds every list from baitList and keeps the earlier selection by baitNum. The id is -1
	/// when nothing was focused. Each OnAddItem handler sets firstCard to the first card seen, then
	/// to a card whose baitNum equals id. Example: id 7 and cards 3, 7, 9 give firstCard 3, then 7,
	/// which then stays. When nothing matches, the first card seen is kept.
	/// </summary>
	void Init() {
		int id = -1;
		if(focused != null) {
			id = focused.BaitProduct.baitNum;
		}
		OnFocus(null);
		BaitCard firstCard = null;

		// group by show type
		var commonItems = new List<BaitProduct>();
		var themeItems = new List<BaitProduct>();
		var monsterItems = new List<BaitProduct>();
		var stageItems = new List<BaitProduct>();
		foreach(var item in baitList) {
			// Items of any other show type go into no list.
			item.shopBait = true;
			switch(item.baitShowType) {
				case BaitShowType.COMMON:
					commonItems.Add(item); break;
				case BaitShowType.MONSTER:
					monsterItems.Add(item); break;
				case BaitShowType.STAGE:
					stageItems.Add(item); break;
				case BaitShowType.THEME:
					themeItems.Add(item); break;
			}
		}

		BaitListCommon.OnPressItem = OnFocus;
		BaitListCommon.OnAddItem = delegate(BaitCard item, BaitProduct value) {
			if(firstCard == null || item.BaitProduct.baitNum == id) {
				firstCard = item;
			}
		};
		BaitListCommon.InitList(commonItems);
		StartCoroutine(BaitListCommon.ResetScrollPosition());
		// The grid's parent is hidden when its group is empty.
		NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, commonItems.Count > 0);

		BaitListTheme.OnPressItem = OnFocus;
		BaitListTheme.OnAddItem = delegate(BaitCard item, BaitProduct value) {
			if(firstCard == null || item.BaitProduct.baitNum == id) {
				firstCard = item;
			}
		};
		BaitListTheme.InitList(themeItems);
		StartCoroutine(BaitListTheme.ResetScrollPosition());
		NGUITools.SetActive(BaitListTheme.GridGameObject.transform.parent.gameObject, themeItems.Count > 0);

		// The monster and stage lists are rebuilt only when they have items; in either case their
		// parent is hidden when the group is empty.
		if(monsterItems.Count > 0) {
			BaitListMonster.OnPressItem = OnFocus;
			BaitListMonster.OnAddItem = delegate(BaitCard item, BaitProduct value) {
				if(firstCard == null || item.BaitProduct.baitNum == id) {
					firstCard = item;
				}
			};
			BaitListMonster.InitList(monsterItems);
			StartCoroutine(BaitListMonster.ResetScrollPosition());
		}
		NGUITools.SetActive(BaitListMonster.GridGameObject.transform.parent.gameObject, monsterItems.Count > 0);

		if(stageItems.Count > 0) {
			BaitListStage.OnPressItem = OnFocus;
			BaitListStage.OnAddItem = delegate(BaitCard item, BaitProduct value) {
				if(firstCard == null || item.BaitProduct.baitNum == id) {
					firstCard = item;
				}
			};
			BaitListStage.InitList(stageItems);
			StartCoroutine(BaitListStage.ResetScrollPosition());
		}
		NGUITools.SetActive(BaitListStage.GridGameObject.transform.parent.gameObject, stageItems.Count > 0);

		// Asks the table to lay out again, because sections may have been shown or hidden.
		BaitListTable.repositionNow = true;

		if(firstCard != null) {
			OnFocus(firstCard);
		}
	}
	
	/// <summary>
	/// Does nothing when the card is already selected. Otherwise it unfocuses the old card, focuses
	/// the new one, and plays the sound only for a non-null card. Passing null clears the selection
	/// and the info panels.
	/// </summary>
	private void OnFocus(BaitCard card) {
		if(focused != card) {
			if(focused != null) {
				focused.Focused = false;
			}
			if(card != null) {
				card.Focused = true;
			}
			focused = card;
			if(card != null && baitSelectSound != null) {
				NGUITools.PlaySound(baitSelectSound);
			}
			UpdateBaitInfo();
		}
	}

	/// <summary>
	/// Destroys the old buy buttons and hides both panels first, then shows the panel that fits the
	/// bait type. Buttons get indexes 0, 1, 2 and so on in product order. With no selection, the
	/// monster panel is shown empty.
	/// </summary>
	private void UpdateBaitInfo() {
		ClearBaitPanel();

		if(focused != null) {
			var bait = focused.BaitProduct;

			if(bait.BaitType == BaitType.ENABLE_STAGE) {
				MonsterBaitInfo.Hide();
				GroupBaitInfo.Show(bait);
			} else {
				GroupBaitInfo.Hide();
				MonsterBaitInfo.Show(bait);
			}

			int posIndex = 0;
			if(bait.products != null) {
				foreach(var product in bait.products) {
					var c = NGUITools.AddChild(buttonBuyBaitParent, buttonBuyBaitPrefab).GetComponent<ButtonBuyBait>();
					c.product = product;
					// The lambda captures this call's bait, so every button buys the bait that was
					// selected when it was built.
					c.onClickHandler = (r) => { OnClickBuyBaitButton(bait, r); };
					c.Reposition(posIndex++);
				}
			}	
		} else {
			GroupBaitInfo.Hide();
			MonsterBaitInfo.Show(null);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void Clear() {
		OnFocus(null);
		BaitListCommon.ClearItems();
		BaitListTheme.ClearItems();
	}

	private void ClearBaitPanel() {
		// Includes inactive buttons so none are left from the previous selection.
		var buttons = buttonBuyBaitParent.transform.GetComponentsInChildren<ButtonBuyBait>(true);
		foreach(var button in buttons) {
			NGUITools.Destroy(button.gameObject);
		}

		MonsterBaitInfo.Hide();
		GroupBaitInfo.Hide();
	}
	
	private void OnClickFilter() {
		// SetFilter is handed over as the callback for the chosen theme and stage.
		SceneManager.Popup<StageSelectPopup>("StageSelectPopup").Show(themeList, SetFilter);
	}

	private void OnClickBuyBaitButton(BaitProduct baitProduct, Product baitSales) {
		var buyBaitPopup = SceneManager.Popup<PopupBuyBait>("BuyBaitPopup");
		// The popup reports a finished purchase through OnCompleteBuy.
		buyBaitPopup.onCompleteBuyBait = OnCompleteBuy;
		buyBaitPopup.ShowPopup(baitProduct, baitSales);
	}

	private void OnCompleteBuy(BaitProduct baitProduct, Product product) {
		// Frees unused assets and forces a collection before the amounts are refreshed.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		UpdateBaitAmount();
	}

	/// <summary>
	/// The short theme and stage numbers become the int filter fields; the reload refocuses the
	/// previous bait by baitNum if it is still listed.
	/// </summary>
	private void SetFilter(string filterName, short themeNum, short stageNum) {
		filterTheme = themeNum;
		filterStage = stageNum;
		FilterLabel.text = filterName;
		StartCoroutine(LoadBaitShop());
	}
}
