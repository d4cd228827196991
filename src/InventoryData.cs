/*
 * Keeps the player's inventory model in a static property and routes the server requests that
 * change it. Load fetches the whole inventory. Sync merges a ResultModifyContainer into that model
 * and then hands it to the scene manager so open panels can react. Many public actions follow the
 * same chain: a confirm or choice popup, then the request behind a loading popup, then a private
 * On... handler that checks the result before calling the caller's callback. Instance and
 * sceneManager are set in Start, so the instance methods need Start to have run, and the static
 * Sync only notifies while a component is alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zeus/Common/InventoryData")]
public class InventoryData : MonoBehaviour
{
    private const short InventoyExtendSlotCount = 5;
    
    /// <summary>
    /// Shared model that the static checks and Sync read. It is null until a Load callback runs.
    /// Load replaces the whole object, while Sync changes it in place.
    /// </summary>
    public static Zenrilin.Model.Inventory Inventory { get; private set; }

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy. Static members use it only when it is non-null.
    /// </summary>
    public static InventoryData Instance { get; private set; }

    /// <summary>
    /// Taken from the same GameObject. Every instance method uses it for popups, panel messages or
    /// sync notifications.
    /// </summary>
    private SceneManager sceneManager;
    

    // Use this for initialization
    void Start()
    {
        sceneManager = GetComponent<SceneManager>();
        // Instance stays null until this runs, so a Sync that arrives earlier updates the model
        // but notifies nobody.
        Instance = this;
    }
    
    void OnDestroy()
    {
        Instance = null;
    }


    /// <summary>
    /// Returns the coroutine from Send without starting it, so the caller must yield it or pass it
    /// to StartCoroutine. Inventory changes only when the callback fires.
    /// </summary>
    public IEnumerator Load()
    {
        return ApiRequestFactory.GetInventory().Send<Zenrilin.Model.Inventory>((Zenrilin.Model.Inventory inv) =>
        {
            Inventory = inv;           

        });
    }
    

    /// <summary>
    /// Same request as the other Load overload, but it runs through the given popup's ShowProgress
    /// so a loading indicator is shown while it waits.
    /// </summary>
    public IEnumerator Load(CommonPopup loadingPopup)
    {
        yield return loadingPopup.ShowProgress<Zenrilin.Model.Inventory>(ApiRequestFactory.GetInventory(), (Zenrilin.Model.Inventory inv) =>
        {
            Inventory = inv;

           
        });
    }

    /// <summary>
    /// The model is updated before listeners are notified, so panels that read Inventory during the
    /// notification see the merged state. Each step is skipped on its own when its target is
    /// missing.
    /// </summary>
    public static void Sync(ResultModifyContainer data)
    {
        if (data == null)
            return;

        if (Inventory != null)
            Inventory.Sync(data);

        if (Instance != null)
            Instance.NotifySync(data);
    }


    /// <summary>
    /// Returns true only when a popup was shown. With isBothMonster true and both gem and monster
    /// slots full, one combined popup gets both used/total pairs. If isBothMonster is true but only
    /// gem slots are full, it falls through to the gem-only popup. A null Inventory, player or
    /// SceneManager.Instance returns false, so callers carry on as if there were room.
    /// </summary>
    public static bool CheckGemInventoryFull(bool isBothMonster, Action action = null)
    {
        Zenrilin.Model.Player player = SessionUtil.FindPlayer();
        if (isBothMonster && Inventory != null && player != null && Inventory.IsGemInventoryFull && Inventory.IsMonsterInventoryFull && SceneManager.Instance != null)
        {
            SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup")
                .Show(InventoryType.MONSTER_GEM, 
                    CommonPopup.ButtonType.OK_CANCEL, 
                    "ALERT_GEM_AND_MONSTER_INVENTORY_FULL_POPUP", 
                    Inventory.gemUsedSlot,
                    player.gemInventorySlot,
                    Inventory.monsters.Count, 
                    (int)player.inventorySlot, 
                    action);

            return true;
        }
        else if (Inventory != null && player != null && Inventory.IsGemInventoryFull && SceneManager.Instance != null)
        {
            SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup")
                .Show(InventoryType.GEM, 
                    CommonPopup.ButtonType.OK_CANCEL, 
                    "ALERT_GEM_INVENTORY_FULL_POPUP",
                    Inventory.gemUsedSlot,
                    player.gemInventorySlot, 
                    action);

            return true;
        }

        return false;
    }
    /// <summary>
    /// Compares the monster count against player.inventorySlot through IsMonsterInventoryFull. It
    /// returns false, and shows nothing, when any of the needed objects is null.
    /// </summary>
    public static bool CheckMonsterInventoryFull(Action action = null)
    { 
        Zenrilin.Model.Player player = SessionUtil.FindPlayer();
        if (Inventory != null && player != null && Inventory.IsMonsterInventoryFull && SceneManager.Instance != null)
        {
            SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup")
                .Show(InventoryType.MONSTER,
                    CommonPopup.ButtonType.OK_CANCEL, 
                    "ALERT_INVENTORY_FULL_POPUP",
                    Inventory.monsters.Count, 
                    (int)player.inventorySlot,
                    action);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the list order: monsters A(7), B(3) give [7, 3]. An empty list gives an empty array. A
    /// null list throws when ForEach is called on it.
    /// </summary>
    public static long[] GetPlayerMonsterNumArray(List<Monster> monsters)
    {
        List<long> monsterNums = new List<long>();
        monsters.ForEach((Monster m) => monsterNums.Add(m.playerMonsterNum));
        return monsterNums.ToArray();
    }

    // sync result
    private void NotifySync(ResultModifyContainer data)
    {
        // Reached only from Sync, and only when Instance is set, so sceneManager has already been
        // assigned.
        sceneManager.NotifySyncInventoryData(data);
    }


    /// <summary>
    /// The raw response is read with Convert.ToBoolean. On true, the callback gets 0 before the
    /// message popup opens. On false, nothing happens.
    /// </summary>
    private void OnExpandCombatDeck(object success, Action<int> onSuccess)
    {
        if (Convert.ToBoolean(success))
        {
            if (onSuccess != null)
                onSuccess(0);

            sceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MSG_EXPAND_DECK", null);
        }
    }

    private void RequestExpandCombatDeck(Action<int> onSuccess)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.ExpandCombatDeck(), (object res) => 
        {
            OnExpandCombatDeck(res, onSuccess);
        });
    }

    // comat expand
    public void ExpandCombatDeck(Action<int> onSuccess = null)
    {
        // The expand request is sent only from the confirm popup's action, so cancelling sends
        // nothing.
        sceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_EXPAND_DECK", () =>
        {
            RequestExpandCombatDeck(onSuccess);
        });
    }

    /// <summary>
    /// With popup true, onSuccess becomes the OK popup's action instead of being called directly. A
    /// false result skips both paths.
    /// </summary>
    private void OnSaveCombatDeck(object success, Action onSuccess, bool popup = false)
    {
        if (Convert.ToBoolean(success))
        {
            if (popup)
                sceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MSG_SAVE_COMBAT_DECK", onSuccess);
            else
            {
                if (onSuccess != null)
                    onSuccess();
            }
        }
    }
    

    // save_combat_deck
    public void SaveCombatDeck(UpdateCombatDeckData data, Action onSuccess = null, bool popup = false)
    {
        // No confirmation step here: the request goes out at once behind the loading popup.
        sceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.UpdateCombatDeck(data), ((object res) =>
        {
            OnSaveCombatDeck(res, onSuccess, popup);
        }));
    }
    

    /// <summary>
    /// Failure, or no SceneManager, calls nothing. The handler added to onCloseSmartAdviceEvent
    /// removes itself once it runs or once the callback runs right away.
    /// </summary>
    private void OnExtendInventory(bool success, Action<bool> onSuccess)
    {
        if (success && SceneManager.Instance != null)
        {
            // Declared as null first so the lambda can refer to itself and unsubscribe when it
            // runs.
            Action<Zenrilin.Model.SmartAdvice.SmartAdvice> onClose = null;
            onClose = (Zenrilin.Model.SmartAdvice.SmartAdvice advice)
                => { SceneManager.Instance.onCloseSmartAdviceEvent -= onClose; Debug.Log("sas"); if (onSuccess != null) onSuccess(success); };
            SceneManager.Instance.onCloseSmartAdviceEvent += onClose;

            // When SmartAdviceOnAny reports that no advice was shown, no close event will come. So
            // the handler is removed here and the callback is called directly, and it still runs
            // once.
            if (!SceneManager.Instance.SmartAdviceOnAny(Zenrilin.Model.SmartAdvice.CheckPoint.COMPLETE_EXPAND_SLOT))
            {
                SceneManager.Instance.onCloseSmartAdviceEvent -= onClose;
                Debug.Log("no sas");
                if (onSuccess != null)
                    onSuccess(success);
            }
        }
    }

    private void RequestExtendInventory(Action<bool> onSuccess)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.ExtendInventory(), (object success) =>
            {
                OnExtendInventory(Convert.ToBoolean(success), onSuccess);
            });
    }

    public void ExtendInventory(Action<bool> onSuccess)
    {
        sceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_EXTEND_INVENTORY", () =>
        {
            RequestExtendInventory(onSuccess);
        });
    }

    public void ExtendGemInventory(Action<bool> onSuccess)
    {
        // The localized confirm text gets 50 put into its first placeholder before it is shown.
        sceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, 
            string.Format(Localization.Localize("CONFIRM_EXTEND_GEM_INVENTORY"), 50), 
            () => 
        {
            RequestExtendGemInventory(onSuccess);
        });
    }


    private void RequestExtendGemInventory(Action<bool> onSuccess)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.ExtendGemInventory(), (object success) => 
        {
            OnExtendGemInventory(Convert.ToBoolean(success), onSuccess);
        });
    }

    /// <summary>
    /// A false result or a null callback does nothing. Unlike OnExtendInventory, it does not wait
    /// for smart advice.
    /// </summary>
    private void OnExtendGemInventory(bool success, Action<bool> onSuccess)
    {
        if (success && onSuccess != null)
        {
            onSuccess(success);
        }
    }


    /// <summary>
    /// Passes the result through even when it is null, unlike OnUpdateMonster.
    /// </summary>
    private void OnSellMonster(List<MonsterSellResult> results, Action<List<MonsterSellResult>> onSuccess)
    {
        if (onSuccess != null)
            onSuccess(results);
    }

    private void RequestSellMonster(List<Monster> monsters, Action<List<MonsterSellResult>> onSuccess)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<List<MonsterSellResult>>(ApiRequestFactory.SellMonster(GetPlayerMonsterNumArray(monsters)), (List<MonsterSellResult> res) =>
        {
            OnSellMonster(res, onSuccess);
        });
    }

    // sell monster
    public void SellMonster(List<Monster> monsters, Action<List<MonsterSellResult>> onSuccess = null)
    {
        // SellMonsterPopup receives the list and calls the request only from its action, so
        // closing it sends nothing.
        sceneManager.Popup<SellMonsterPopup>("SellMonsterPopup").Show(monsters, () => 
        {
            RequestSellMonster(monsters, onSuccess);
        });
    }

    /// <summary>
    /// Wraps the single monster in a one-element list and uses the same popup and request path as
    /// the list overload.
    /// </summary>
    public void SellMonster(Monster monster, Action<List<MonsterSellResult>> onSuccess)
    {
        List<Monster> monsters = new List<Monster>();
        monsters.Add(monster);

        sceneManager.Popup<SellMonsterPopup>("SellMonsterPopup")
            .Show(monsters, () =>
            {
                RequestSellMonster(monsters, onSuccess);
            });
    }

    /// <summary>
    /// A null result suppresses the callback. Grow, upgrade and mix share this handler.
    /// </summary>
    private void OnUpdateMonster(Monster result, Action<Monster> onSuccess)
    {
        if (result != null && onSuccess != null)
        {
            onSuccess(result);
        }
    }
    
    // grow monster
    public void GrowMonster(Monster targetMonster, List<Monster> sourceMonsters, Action<Monster> onSuccess = null)
    {
        // No loading popup here: the request coroutine runs on this component, so it stops if this
        // component's GameObject is deactivated or destroyed.
        StartCoroutine(ApiRequestFactory.GrowMonster(targetMonster.playerMonsterNum, GetPlayerMonsterNumArray(sourceMonsters))
            .Send<Monster>((Monster res) => OnUpdateMonster(res, onSuccess)));
    }

    // upgrade monster
    public void UpgradeMonster(bool premiumUpgrade, Monster targetMonster, List<Monster> sourceMonsters, int vip, Action<Monster> onSuccess = null)
    {
        StartCoroutine(ApiRequestFactory.UpgradeMonster(premiumUpgrade, targetMonster.playerMonsterNum, GetPlayerMonsterNumArray(sourceMonsters), vip)
            .Send<Monster>((Monster res) => OnUpdateMonster(res, onSuccess)));
    }

    // mix monster
    public void MixMonster(List<Monster> monsters, Action<Monster> onSuccess = null)
    {
        StartCoroutine(ApiRequestFactory.MixMonster(GetPlayerMonsterNumArray(monsters)).Send<Monster>((Monster res) => OnUpdateMonster(res, onSuccess)));
    }
    

    /// <summary>
    /// The caller's callback runs first. Then every panel receives "OnSellBait" with the same
    /// result through SendMessageToPanels.
    /// </summary>
    private void OnSellBait(BaitSellResult results, Action<BaitSellResult> onSuccess)
    {
        if (onSuccess != null)
            onSuccess(results);

        sceneManager.SendMessageToPanels("OnSellBait", results);
    }

    private void RequestSellBait(Bait bait, int count, Action<BaitSellResult> onSuccess)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<BaitSellResult>(ApiRequestFactory.SellBait(bait.baitNum, count), (BaitSellResult res) =>
        {
            OnSellBait(res, onSuccess);
        });
    }
    
    // bait sell
    public void SellBait(Bait bait, Action<BaitSellResult> onSuccess = null)
    {
        // The popup supplies the count n that the player chose, and that count goes into the sell
        // request.
        sceneManager.Popup<SellBaitPopup>("SellBaitPopup").Show(bait, (int n) =>
        {
            RequestSellBait(bait, n, onSuccess);
        });
    }

    /// <summary>
    /// Public, unlike the other handlers. A null result is dropped and never reaches the callback.
    /// </summary>
    public void OnUpdateYardDeck(YardInfo res, Action<YardInfo> onSuccess)
    {
        if (res != null)
        {
            if (onSuccess != null)
                onSuccess(res);
        }
    }

    // yard deck update
    public void UpdateYardDeck(UpdateYardDeckData data, Action<YardInfo> onSuccess = null)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.UpdateYardDeck(data), (YardInfo res) =>
        {
            OnUpdateYardDeck(res, onSuccess);
        });
    }

    // yard bait update
    public void UpdateBaitYardDeck(UpdateYardDeckData data, Action<YardInfo> onSuccess = null)
    {
        sceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.UpdateYardDeck(data), (YardInfo res) =>
        {
            OnUpdateYardDeck(res, onSuccess);
        });
    }


}
