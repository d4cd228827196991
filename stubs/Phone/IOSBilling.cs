// Stand-in for the iPhone's App Store billing and native popup plugin that src/IAPobject.cs calls
// on the iPhone platform (this build runs as the Android phone, so nothing reaches it there). Not
// the plugin's code: the store never loads, so every purchase ends unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CEvent
{
	public string name;
	public object data;
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResponse
{
	public InAppPurchaseState state = InAppPurchaseState.Failed;
	public string productIdentifier = "";
}

public class IOSStoreKitVerificationResponse
{
	public int status = 21002;
	public string productIdentifier = "";
	public string originalJSON = "";
	public string receipt = "";
}

public class IOSNotificationDeviceToken
{
	public string tokenString = "";
}

public class IOSInAppPurchaseManager
{
	public static readonly IOSInAppPurchaseManager instance = new IOSInAppPurchaseManager();

	readonly Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

	public bool IsStoreLoaded { get { return false; } }
	public bool IsInAppPurchasesEnabled { get { return false; } }

	public void addEventListener(string name, Action<CEvent> listener)
	{
		if (!listeners.ContainsKey(name)) listeners[name] = new List<Action<CEvent>>();
		listeners[name].Add(listener);
	}

	public void removeEventListener(string name, Action<CEvent> listener)
	{
		if (listeners.ContainsKey(name)) listeners[name].Remove(listener);
	}

	public void addProductId(string id) { }

	public void loadStore() { Dispatch("store_kit_init_failed", null); }

	public void buyProduct(string id) { Dispatch("transaction_complete", new IOSStoreKitResponse { productIdentifier = id }); }

	public void verifyLastPurchase(string url) { Dispatch("verification_response", new IOSStoreKitVerificationResponse()); }

	void Dispatch(string name, object data)
	{
		List<Action<CEvent>> list;
		if (!listeners.TryGetValue(name, out list)) return;
		foreach (Action<CEvent> listener in list.ToArray()) listener(new CEvent { name = name, data = data });
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message) { Debug.Log("iOS popup: " + title + " " + message); }
}
