// Stand-in for the phone's Java side (the Android activity with its sign-in, billing and push
// SDKs), reached from src/IAPobject.cs through AndroidJavaClass("com.unity3d.player.UnityPlayer")
// .GetStatic<AndroidJavaObject>("currentActivity"). Not the SDKs' code: it plays them plainly and
// answers, as the phone does, by a message to the IAPobject game object on a later frame.
// Sign-in answers with the account that `account` names (none: the login fails as a cancelled
// one); logout succeeds; push answers a registration key; every billing request answers unpaid,
// unless a test's own call to AnswerPaid says otherwise (a paid answer's receipt is recorded for
// the server's check, Redeem); the rest log and return defaults.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static readonly PhoneActivity currentActivity = new PhoneActivity();
	}

	public class PhoneActivity
	{
		/// <summary>The phone's signed-in account (the host's --account); null: none.</summary>
		public static string account;

		/// <summary>The installed package's name (the host's --package); null: none.</summary>
		public static string packageName;

		static bool paid;
		static readonly System.Collections.Generic.HashSet<string> receipts = new System.Collections.Generic.HashSet<string>();

		/// <summary>For tests only: whether the stores answer a purchase as paid.</summary>
		public static void AnswerPaid(bool value) { paid = value; }

		/// <summary>
		/// The stores' record, asked by the game's server as a store is: true, once, for a receipt
		/// (signed data and signature) that a store gave for a paid purchase.
		/// </summary>
		public static bool Redeem(string signedData, string signature)
		{
			lock (receipts) return receipts.Remove(signedData + "|||" + signature);
		}

		/// <summary>A paid purchase's receipt: the product in signed data, and a signature no one else can make.</summary>
		static string Receipt(string productId)
		{
			string receipt = "{\"productId\":\"" + productId + "\"}|||" + System.Guid.NewGuid().ToString("N");
			lock (receipts) receipts.Add(receipt);
			return receipt;
		}

		static void Answer(string method, string arg)
		{
			Debug.Log("Phone -> IAPobject." + method + "(" + arg + ")");
			PlayerLoop.Schedule(0f, () =>
			{
				foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
					if (go.name.StartsWith("IAPobject")) { go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver); return; }
				Debug.Log("Phone: no IAPobject to answer " + method);
			});
		}

		static string Sign(string text)
		{
			using (SHA1 sha = SHA1.Create())
				return System.BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
		}

		// sign-in
		public void qqLogin()
		{
			if (string.IsNullOrEmpty(account)) Answer("OnLoginFail", "cancel");
			else Answer("LoginCompleteQQ", account + "|" + account + "|" + Sign(account));
		}

		public void ifengGuestLogin() { Answer("OnGetUserAccount", account ?? ""); }
		public void onLogout() { Answer("OnLogoutSuccess", ""); }

		public void ifengBindUser()
		{
			if (string.IsNullOrEmpty(account)) Answer("OnBindFail", "cancel");
			else Answer("OnBindSuccess", account);
		}

		// push
		public void registGCM() { Answer("onRegistered", getGoogleRegistKey()); }
		public void unregistGCM() { Answer("onUnregistered", ""); }
		public string getGoogleRegistKey() { return "push-" + Sign(SystemInfo.deviceUniqueIdentifier).Substring(0, 16); }

		// billing: unpaid unless a test said paid
		public void RequestGoogleIAP(string iapid, string devPayload)
		{
			if (paid) Answer("GOOGLE_OnComplete", Receipt(iapid));
			else Answer("GOOGLE_OnError", "cancelled");
		}

		public void TStorePaymentRequest(string appid, string pid, string devPayload)
		{
			if (paid) Answer("TSTORE_OnComplete", Receipt(pid));
			else Answer("TSTORE_OnFail", "cancelled");
		}

		public void InitlaizeNaverIAPObject(string productID, object price, object productNum, bool guest, string memberNo)
		{
			if (paid) Answer("NaverIAP_OnPaymentCompleted", Receipt(productID));
			else Debug.Log("Phone: Naver purchase of " + productID + " cancelled");
		}

		public void showIAPDialog_LGUPLUS(string applicationID, string productID)
		{
			if (paid)
			{
				Answer("onPurchaseCompleteUKEY", "ukey");
				Answer("onPurchaseCompleteTXID", Sign(productID));
				Answer("onPurchaseCompleteCTN", "ctn");
				Answer("onPurchaseClose", "");
			}
			else Answer("onPurchaseCancel", "cancelled");
		}

		public void qqPay(string serverNum, string serverName, string memberNo, string billno, object price, string unit)
		{
			Answer(paid ? "OnCompletePayQQ" : "OnCancelPayQQ", "");
		}

		// the rest
		public string GetPackageName() { return packageName; }
		public bool isPackageExisted(string package) { return false; }
		public void ShowToast(string msg) { Debug.Log("Toast: " + msg); }
		public void installShortcut(string name) { Debug.Log("Phone: shortcut " + name); }
		public void ifengCustomerCenter() { Debug.Log("Phone: customer center"); }
		public void qqLevelUp(string serverNum, string serverName, string memberNo, int level) { Debug.Log("Phone: level " + level); }
	}
}
