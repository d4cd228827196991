/*
 * Shows the mailbox panel. Show opens a loading popup and requests the list from the server, and
 * onCompleteLoadList then builds one PostBoxItem row per entry, wiring each row's take button back
 * to this class. Taking a row runs the takeAItem coroutine: it checks for room with CanTakeItem,
 * sends the take request, and may show the received bait, monster card or gem for 1.5 seconds or a
 * currency popup. It then removes the row and updates the count, the empty-list text and the
 * take-all button. takeAllItem walks a snapshot of the rows and takes them one at a time through
 * the same coroutine. postItems is the state all of these read and shrink; ClosePostBox reports
 * whether rows remain, then clears and hides everything.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class PostBox : MonoBehaviour
{
    /// <summary>
    /// Raised by ClosePostBox with true when postItems still holds rows at the moment of closing.
    /// </summary>
    public event Action<bool> OnClosePostbox;

	public GameObject postBoxPanel;

	public UIImageButton buttonGetAll;

	public UILabel centerLabel;
	public UILabel postCountLabel;
	public UIDraggablePanel dragPanel;
	public UIGrid grid;
	public GameObject postBoxItemPrefab;
	
	public GameObject getItemObject;

	public GameObject baitPrefab;
	public GameObject cardPrefab;
    public GameObject gemPrefab;
	public GameObject dimmed;
	
	
	/// <summary>
	/// Rows currently on screen. onCompleteLoadList fills it, takeAItem removes from it and
	/// ClearItems empties it; its Count drives the count label and the take-all button after each
	/// take.
	/// </summary>
	private List<PostBoxItem> postItems = new List<PostBoxItem>();

	void Awake(){
		// Both stay hidden from the start; postBoxPanel is switched on only once the list has
		// loaded.
		getItemObject.SetActive(false);
		postBoxPanel.SetActive(false);
	}

	public void Show(){
		// Without a SceneManager the loading popup and header cannot be driven, so Show leaves the
		// object untouched.
		if (SceneManager.Instance == null)
			return;

		gameObject.SetActive(true);

		SceneManager.Instance.Popup("LoadingPopup").Show();
		
		// Resets the labels before the request so counts from an earlier opening are not shown
		// while waiting.
		Initialize();
		StartCoroutine(ApiRequestFactory.GetMailboxList().Send<MailboxList>(onCompleteLoadList, onErrorLoadList));
	}

	void Initialize() {
		centerLabel.text = Localization.Localize("POSTBOX_WAITING");
		postCountLabel.text = string.Empty;
		buttonGetAll.isEnabled = false;
	}
	
	void InitializeNoItems() {
		centerLabel.text = Localization.Localize("POSTBOX_NO_ITEM");
		postCountLabel.text = "0";
		buttonGetAll.isEnabled = false;
	}
	
	void onCompleteLoadList(MailboxList list) {
		// Earlier rows are dropped first so reopening the box never duplicates entries.
		ClearItems();
		// A zero or negative totalCount shows the no-item text with a count of 0 and takes the
		// empty-list path.
		if (list.totalCount <= 0) {
			InitializeNoItems();
		}
		else {
			centerLabel.gameObject.SetActive(false);
			// totalCount comes from the server and is shown as is; "N0" groups digits, so 1234
			// shows as "1,234" in an English culture.
			postCountLabel.text = string.Format("{0:N0}", list.totalCount);
			if (list.mailboxList != null) {
				foreach(MailboxItem item in list.mailboxList) {
					PostBoxItem postItem = AddMailboxItem(item);
					// Setting Item fills the row's labels, colour and icon from the entry (see
					// PostBoxItem.Item).
					postItem.Item = item;
                    postItem.onClickItemTakeButton = onClickItemTakeButton;
					postItems.Add(postItem);
					postItem.gameObject.SetActive(true);
				}
				grid.repositionNow = true;
			}
			// Take-all is enabled only when at least one row was built from mailboxList.
			buttonGetAll.isEnabled = list.mailboxList != null && list.mailboxList.Count > 0;
		}

        // While the box is open the header back button is set to BACK and routed to ClosePostBox,
        // which later restores the header.
        if (SceneManager.Instance != null && SceneManager.Instance.HeaderPanel != null) {
            CommonHeader.HeaderOptions options = SceneManager.Instance.HeaderPanel.Options;
            options.BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK;
            SceneManager.Instance.HeaderPanel.Options = options;
            SceneManager.Instance.HeaderPanel.BackAction = () => {
                ClosePostBox();
            };
            SceneManager.Instance.BringHeaderFront(-100);
        }

        postBoxPanel.SetActive(true);

        SceneManager.Instance.Popup("LoadingPopup").Hide();
	}

    /// <summary>
    /// Returns false when the item, the player, the SceneManager or its Inventory is missing. Gacha
    /// points fail when the free room is smaller than moneyAmount: with max 100, current 90 and
    /// amount 20 the room is 10 &lt; 20, so the result is false, and a popup appears only when
    /// alert is true. Monsters defer to InventoryData.CheckMonsterInventoryFull, which receives an
    /// action that opens the inventory scene. Every other type passes.
    /// </summary>
    bool CanTakeItem(MailboxItem item, bool alert) {
        Player player = SessionUtil.FindPlayer();
        if (item != null && player != null && SceneManager.Instance != null && SceneManager.Instance.Inventory != null) {
            if (item.productType == PostboxItemType.GATCHAR_POINT && player.maxGatcharPoint - player.gatcharPoint < item.moneyAmount) {
                if (alert) {
                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "POSTBOX_NO_SPACE_GACHA");
                }
                return false;
            }
            if (item.productType == PostboxItemType.MONSTER && InventoryData.CheckMonsterInventoryFull(() => {
                    SceneManager.Instance.GoToScene("inventory");
            })) {
                return false;
            }
            return true;
        }
        return false;
    }
    
    void onClickItemTakeButton(PostBoxItem item) {
        TakePost(item);
    }

	void TakePost(PostBoxItem item, bool animation = true) {
		// Rows whose entry is missing or whose mailboxNum is not positive are ignored.
		if (item != null && item.Item != null && item.Item.mailboxNum > 0) {
            StartCoroutine(takeAItem(item, true));
		}
	}

	void onClickTakeAll() {
		// Take-all does nothing when no rows exist.
		if (postItems != null && postItems.Count > 0) {
            StartCoroutine(takeAllItem());
		}
	}
	
	void onCompleteTakeItem(List<GatcharResult> results) {
	}

	bool onErrorTakeItem(int code, string msg) {
		return false;
	}
	
	/// <summary>
	/// The first yield delays the work by one frame. The alert in CanTakeItem is shown only when
	/// animation is true, so take-all skips items that have no room without a popup. result stays
	/// null unless the success callback runs, and in that case the row stays in place.
	/// </summary>
	IEnumerator takeAItem(PostBoxItem item, bool animation) {
		yield return null;
		if (item != null && item.Item != null && CanTakeItem(item.Item, animation)) {
			List<GatcharResult> result = null;
			yield return StartCoroutine(ApiRequestFactory.TakeMailBoxItem(item.Item.mailboxNum).Send<List<GatcharResult>>(
				(List<GatcharResult> r) => {result = r;},
				onErrorTakeItem
				));
			if (result != null && result.Count > 0) {
				if (animation) {
                    // Only the first result is displayed, even when the server returns several.
                    GatcharResult ret = result[0];

                    // Bait, monster and gem results get a card instance under getItemObject; any
                    // other result falls through to the currency popups below.
                    if (ret.IsBait || ret.IsMonster || ret.IsGem) {
                        GameObject go = null;
                        if (ret.IsBait) {
                            go = NGUITools.AddChild(getItemObject, baitPrefab);
                            if (go != null) {
                                BaitCard card = go.GetComponent<BaitCard>();
                                
                                Vector3 pos = card.gameObject.transform.localPosition;
                                pos.z = -20;
                                card.gameObject.transform.localPosition = pos;
                                
                                // The bait shown carries resultBaitAmount from the result in place
                                // of the bait's own amount.
                                ret.resultBait.amount = ret.resultBaitAmount;
                                card.Bait = ret.resultBait;
                            }
                        }
                        else if (ret.IsMonster) {
                            go = NGUITools.AddChild(getItemObject, cardPrefab);
                            if (go != null) {
                                MonsterCard card = go.GetComponent<MonsterCard>();
                                
                                Vector3 pos = card.gameObject.transform.localPosition;
                                pos.z = -20;
                                card.gameObject.transform.localPosition = pos;
                                
                                card.Monster = ret.resultMonster;
                            }
                        }
                        else if (ret.IsGem) {
                            go = NGUITools.AddChild(getItemObject, gemPrefab);
                            if(go != null) {
                                GemObject gem = go.GetComponent<GemObject>();

                                Vector3 pos = gem.gameObject.transform.localPosition;
                                pos.z = -20;
                                gem.gameObject.transform.localPosition = pos;

                                gem.SetGem(ret.resultGem);
                            }
                        }
                        // Display sequence: the dim layer is set to alpha 0.6 and shown with the
                        // card, held for 1.5 seconds, then both are hidden and the card is
                        // destroyed, so the next take starts with an empty getItemObject.
                        if (go != null) {
                            Vector3 pos = dimmed.transform.localPosition;
                            pos.z = -80;
                            dimmed.transform.localPosition = pos;
                            
                            dimmed.gameObject.GetComponent<UISprite>().alpha = 0.6f;
                            
                            dimmed.SetActive(true);
                            getItemObject.SetActive(true);
                            
                            yield return new WaitForSeconds(1.5f);
                            
                            getItemObject.SetActive(false);
                            dimmed.SetActive(false);
                            
                            Destroy(go);
                        }
                    }
                    else {
                        // NEP and gacha point results each format their localized message with
                        // resultMoneyAmount; other money types show nothing.
                        if (ret.moneyType != null && ret.moneyType.Value == MoneyType.NEP) {
                            SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.Format(Localization.Localize("POSTBOX_TAKE_NEP"), ret.resultMoneyAmount));
                        }
                        
                        if (ret.moneyType != null && ret.moneyType.Value == MoneyType.GATCHAR_POINT) {
                            SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.Format(Localization.Localize("POSTBOX_TAKE_GACHA"), ret.resultMoneyAmount));
                        }
                    }

				}
				// Reached after the display, or straight away when animation is false;
				// TakeComplete only waits one frame.
				yield return StartCoroutine(item.TakeComplete(animation));
				// The row must leave postItems before the label reads the count, so 3 rows become
				// 2 and the label shows "2". From here on the label counts local rows, not the
				// server's totalCount; at zero the no-item text returns and take-all is disabled.
				postItems.Remove(item);
				Destroy(item.gameObject);
				grid.repositionNow = true;
				postCountLabel.text = postItems.Count.ToString("N0");
                if (postItems.Count <= 0) {
                    centerLabel.text = Localization.Localize("POSTBOX_NO_ITEM");
                    centerLabel.gameObject.SetActive(true);
                }
                buttonGetAll.isEnabled = postItems.Count > 0;
			}
		}
	}

	/// <summary>
	/// Iterates a ToArray copy because takeAItem removes rows from postItems during the loop. Bait,
	/// monster and gem types are skipped, so only the other types are taken here, each one awaited
	/// before the next. taken counts items that passed CanTakeItem just before their request, not
	/// confirmed results.
	/// </summary>
	IEnumerator takeAllItem() {
        int taken = 0;
        foreach(PostBoxItem item in postItems.ToArray()) {
            if (item.Item != null && (item.Item.productType == PostboxItemType.BAIT_PRODUCT || item.Item.productType == PostboxItemType.BAIT_CREATE || item.Item.productType == PostboxItemType.MONSTER || item.Item.productType == PostboxItemType.GEM || item.Item.productType == PostboxItemType.GEM_GATCHAR))
                continue;
            if (item.Item != null && CanTakeItem(item.Item, false)) {
                ++taken;
            }
            yield return StartCoroutine(takeAItem(item, false));
        }
        // When at least one item passed, a single summary popup appears. Otherwise gacha-point
        // rows that now have room are taken with animation, all started together without waiting.
        if (taken > 0) {
            SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "POSTBOX_TAKE_ALL_COMPLETE");
        }
        else {
            foreach(PostBoxItem item in postItems.ToArray()) {
                if (item.Item != null && item.Item.productType == PostboxItemType.GATCHAR_POINT && CanTakeItem(item.Item, false)) {
                    StartCoroutine(takeAItem(item, true));
                }
            }
        }
    }

	/// <summary>
	/// Instantiates the row prefab under the grid and returns null when instantiation fails; the
	/// caller uses the result without a null check.
	/// </summary>
	PostBoxItem AddMailboxItem(MailboxItem item) {
		PostBoxItem postBoxItem = null;
		GameObject obj = NGUITools.AddChild(grid.gameObject, postBoxItemPrefab);
		if (obj != null) {
			postBoxItem = obj.GetComponent<PostBoxItem>();
		}
		return postBoxItem;
	}

	void ClearItems() {
		postItems.Clear();
		// Passing true also finds inactive rows, so every PostBoxItem under the grid is destroyed,
		// not only those in postItems. The drag panel is then reset to its start position.
		foreach(PostBoxItem item in grid.gameObject.GetComponentsInChildren<PostBoxItem>(true)) {
			Destroy(item.gameObject);
		}
		dragPanel.ResetPosition();
	}

	bool onErrorLoadList(int code, string msg) {
		return false;
	}
	
	void ClosePostBox() {
        // Restores the header to no back button with a GoBack action, undoing what
        // onCompleteLoadList set.
        if (SceneManager.Instance != null && SceneManager.Instance.HeaderPanel != null) {
            CommonHeader.HeaderOptions options = SceneManager.Instance.HeaderPanel.Options;
            options.BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE;
            SceneManager.Instance.HeaderPanel.Options = options;
            SceneManager.Instance.HeaderPanel.BackAction = () => {
                SceneManager.Instance.GoBack();
            };
            SceneManager.Instance.ResetHeaderPosition();
        }
        if (OnClosePostbox != null) {
            Debug.LogWarning(postItems.Count);
            // The event must fire before ClearItems, which empties postItems and would always
            // report zero.
            OnClosePostbox(postItems.Count > 0);
        }
		ClearItems();
		
		getItemObject.SetActive(false);
		postBoxPanel.SetActive(false);
		gameObject.SetActive(false);
	}
}
