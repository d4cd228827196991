/*
 * Connects the Unity game to the native Android activity and to an iOS StoreKit plugin for login,
 * push registration, shortcuts and in-app purchases. StartPurchase picks a store by platform and
 * package name and remembers the product in lastProduct. The string-argument handlers below, such
 * as GOOGLE_OnComplete, match the signature Unity's SendMessage needs and carry each store's
 * result back into HandleonPaymentComplete. That method saves the purchase as JSON under
 * "LastPayment" before asking the server to credit it, so Start can resend it on the next launch.
 * Results end at onPaymentComplete, and the login callbacks are single slots that each new flow
 * overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Text;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using Random = UnityEngine.Random;
using LitJson;

public class IAPobject : MonoBehaviour
{
	/// <summary>
	/// Can be assigned in the inspector; if left null, onSuccessPurchaseNew loads it from Resources
	/// the first time a purchase succeeds.
	/// </summary>
	public AudioClip soundBuyNepSuccess;

    /// <summary>
    /// Set in Awake only on Android. Nearly every native call checks it for null, so off Android
    /// those calls fall through to their else branches or return defaults.
    /// </summary>
    private AndroidJavaObject activity;

    public Action<string> onRegisteredGCM;
    public Action<string> onError;

    /// <summary>
    /// These three slots are replaced by each Login, IfengGuestLogin, Logout or BindUser call, so
    /// starting a new flow drops the callbacks of any earlier flow still waiting for its result.
    /// </summary>
    private Action onSuccess;
    private Action<string> onSuccessArg;
    private Action onFail;

    /// <summary>
    /// Raised by onPurchaseClose only when mMdn, mUkey and mTxid have all arrived.
    /// </summary>
    public Action<string, string, string> onCompletePurchase;
    public Action onCancelPurchase;

    /// <summary>
    /// Cleared by StartPurchase_LGIAP and filled one at a time by the onPurchaseComplete handlers;
    /// onPurchaseClose checks all three together.
    /// </summary>
    private string mUkey;
    private string mMdn;
    private string mTxid;

    /// <summary>
    /// Product currently being bought. It is set when a purchase starts and cleared once a result
    /// is reported; completion handlers that find it null ignore their arguments.
    /// </summary>
    private Product lastProduct;
	/// <summary>
	/// Used on iOS only: built from the verified receipt in onVerificationResponse and swapped in
	/// by HandleonPaymentComplete in place of the info it builds itself.
	/// </summary>
	private IAPInfo lastProductIapInfo;
	
    public Action<Product, bool> onPaymentComplete;
    /// <summary>
    /// Bill number from the QQ server request, kept so OnCompletePayQQ can poll with it after the
    /// native payment screen closes.
    /// </summary>
    private string ppBillNo;


    public void Initialize()
    {
    }

	/// <summary>
	/// Runs before Start. Any copy whose name does not start with "IAPobject" deactivates itself
	/// and returns before the activity is fetched, so only the named instance talks to native code.
	/// </summary>
	private void Awake ()
    {
        AndroidJNI.AttachCurrentThread();

        if (!gameObject.name.StartsWith("IAPobject")) {
			gameObject.SetActive(false);
			return;
		}
		
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        }

        gameObject.SetActive(true);

        // The package name is resolved only once. Off Android GetPackageName returns null, so the
        // fallback is used; that fallback matches none of the cases in StartPurchase and routes
        // purchases to the QQ branch.
        if (string.IsNullOrEmpty(Constant.packageName))
        {
            Constant.packageName = GetPackageName();
            if (string.IsNullOrEmpty(Constant.packageName))
            {
                Constant.packageName = "com.valvador.touchhunter";
            }
        }
	}

	/// <summary>
	/// Recovers a purchase that was saved but never confirmed. Unparseable JSON is treated as
	/// absent. The resend uses an error handler that returns true, and the key is deleted once the
	/// request coroutine finishes, whatever its result.
	/// </summary>
	private IEnumerator Start()
	{
        if (PlayerPrefs.HasKey("LastPayment"))
        {
            IAPInfo info = null;
            try
            {
                info = JsonMapper.ToObject<IAPInfo>(PlayerPrefs.GetString("LastPayment"));
            }
            catch
            {
                info = null;
            }
            if (info != null)
            {
                yield return StartCoroutine(ApiRequestFactory.ChargeNepNew(info).Send<object>(onSuccessPurchaseNew, (a, b) => true));
			}
            PlayerPrefs.DeleteKey("LastPayment");
        }
	}

	/// <summary>
	/// Leaves the global flag unchanged when there is no activity.
	/// </summary>
	public void CheckNaverAppstore()
	{
        if (activity != null)
        {
            Constant.naver_appstore_installed = activity.Call<bool>("isPackageExisted", Constant.NSTORE_PACKAGE);
        }
	}

	private void Dispose()
	{
        if (activity != null)
        {
            activity.Dispose();
        }
	}

	/// <summary>
	/// Installs the home-screen shortcut once per device. The marker key is the 32-character
	/// lowercase hex MD5 of the device id; once it is stored the native call is never made again.
	/// Save runs before the native call so the marker is written first.
	/// </summary>
	public void AddShortcut()
	{
        if (Application.platform == RuntimePlatform.Android && activity != null)
        {
            MD5 mD = new MD5CryptoServiceProvider();
            string arg = BitConverter.ToString(mD.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).Replace("-", string.Empty).ToLower();
            if (!PlayerPrefs.HasKey(arg))
            {
                PlayerPrefs.SetInt(arg, 1);
                PlayerPrefs.Save();
                activity.Call("installShortcut", Localization.Localize("APPLICATION_NAME"));
            }
        }
	}
    
	public void AndroidToast(string msg) {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("ShowToast", msg);
		}
	}

    public void UnregistGCM() {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("unregistGCM");
        }
    }

    public void RegistGCM() {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("registGCM");
        }
    }

    /// <summary>
    /// Returns null off Android, so callers must handle a missing key.
    /// </summary>
    public string GetGCMKey() {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            string key = activity.Call<string>("getGoogleRegistKey");
            return key;
        }
        return null;
    }

    public int GetIfengChannelID() {
        return 0;
    }

	/// <summary>
	/// Forwards the native registration id to whoever set onRegisteredGCM.
	/// </summary>
	private void onRegistered(string arg1) {
        if( onRegisteredGCM != null)
            onRegisteredGCM(arg1);
    }

    private void onUnregistered(string arg1) {

    }

    public void onGCMReceived(string arg1) {
    }



    public string GetPackageName() {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            return activity.Call<string>("GetPackageName");
        }
        return null;
    }

    public bool isPackageExisted(string packageName) {
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            return activity.Call<bool>("isPackageExisted", packageName);
        }
        return false;
    }

    /// <summary>
    /// Off Android onFail runs synchronously, before this method returns.
    /// </summary>
    public void IfengGuestLogin(Action<string> arg1, Action arg2) {
        this.onSuccessArg = arg1;
        this.onFail = arg2;
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("ifengGuestLogin");
        } else {
            if (onFail != null) {
                onFail();
            }
        }
    }

    /// <summary>
    /// Clears any earlier QQ auth data so a stale token cannot be reused; a fresh one is set by
    /// LoginCompleteQQ.
    /// </summary>
    public void Login(Action<string> arg1, Action arg2)
    {
        this.onSuccessArg = arg1;
        this.onFail = arg2;

        Constant.qqAuthData = null;

        if (Application.platform == RuntimePlatform.Android && activity != null)
        {
            activity.Call("qqLogin");
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
        }
    }

	public void OnGameCenter(string arg) {
		Debug.Log("OnGameCenter" + arg);
	}

    public void OpenGameCenter() {
        activity.Call("ifengCustomerCenter");
    }

    /// <summary>
    /// Success is reported through onSuccess by OnLogoutSuccess, but failure goes through onError
    /// in OnLogoutFail, not through the onFail stored here.
    /// </summary>
    public void Logout(Action arg1, Action arg2) {
        onSuccess = arg1;
        onFail = arg2;

        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("onLogout");
        } else {
            if (onFail != null) {
                onFail();
            }
        }
    }

    public bool IfengIsUserBind() {
        return true;
    }

    /// <summary>
    /// Calls arg2 at once and never arg1, so callers must pass a non-null arg2.
    /// </summary>
    public void CheckLogin(Action<string> arg1, Action arg2) {
        string profile = null;
        arg2();
    }

    /// <summary>
    /// A null or empty account string counts as failure.
    /// </summary>
    public void OnGetUserAccount(string arg) {
        if( string.IsNullOrEmpty(arg) ) {
            if( onFail != null)
                onFail();
        } else { 
            if( onSuccessArg != null)
                onSuccessArg(arg);
        }
    }

    /// <summary>
    /// Expects exactly three '|'-separated fields, for example "n|7|s" gives username "n", userId
    /// "7" and sign "s". Any other field count is ignored, so neither callback fires. The server
    /// check's bool result goes to onCompleteTokenQQ, and errors go to onApiError.
    /// </summary>
    public void LoginCompleteQQ(string token) {
        string[] tokens = token.Split('|');
        if( tokens.Length == 3) {
            string name = tokens[0];
            string id = tokens[1];
            string sign = tokens[2];

            Constant.qqAuthData = new ApiRequestFactory.QQAuthTokenData() {
                username = name,
                userId= id,
                sign = sign,
            };
            
            StartCoroutine(ApiRequestFactory.QQAuthToken(Constant.qqAuthData).Send<bool>(onCompleteTokenQQ, onApiError));
        }
    }

    private void  OnLoginCancel(string arg) {
        if(onFail != null)
            onFail();
    }

    /// <summary>
    /// False from the server cancels. True succeeds with the stored userId unless qqAuthData was
    /// cleared in the meantime, for example by another Login call, in which case a failure popup is
    /// shown and the login is cancelled.
    /// </summary>
    private void onCompleteTokenQQ(bool ret) {
        if (!ret) {
            OnLoginCancel(null);
            return;
        }

        if (ret && Constant.qqAuthData != null) {
            OnLoginSuccess(Constant.qqAuthData.userId);
        } else {
            Constant.qqAuthData = null;
            SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
                "Login Fail...",
                null,
                null );
            OnLoginCancel(null);
            return;
        }
    }

    /// <summary>
    /// Turns any API error during login into a cancel after hiding the loading indicator, and
    /// returns true like the other error handlers passed to Send.
    /// </summary>
    private bool onApiError(int code, string msg) {
        Debug.Log("onApiError");
        SceneManager.Instance.LoadingIndicator(false);
        OnLoginCancel(null);
        return true;
    }

    /// <summary>
    /// An empty user id is treated as a cancelled login rather than a success.
    /// </summary>
    public void OnLoginSuccess(string arg) {
        if (string.IsNullOrEmpty(arg))
        {
            OnLoginCancel(null);
        } else if(onSuccessArg != null) {
            onSuccessArg(arg);
        }
    }

    public void OnLoginFail(string arg) {
        OnLoginCancel(arg);
    }

    public void OnLogoutSuccess(string none) {
        if (onSuccess != null) {
            onSuccess();
        }
    }

    public void OnLogoutFail(string arg) {
        Debug.Log("OnLogoutFail:" + arg);
        if (onError != null) {
            onError(arg);
        }
    }

    /// <summary>
    /// Replaces the public onError field as well, so an onError handler set elsewhere is
    /// overwritten by fail.
    /// </summary>
    public void BindUser(Action<string> success, Action<string> fail) {
        this.onSuccessArg = success;
        this.onError = fail;
        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("ifengBindUser");
        }
    }

    public void OnBindSuccess(string arg)
    {
        if( onSuccessArg != null)
            onSuccessArg(arg);
        
    }
    public void OnBindFail(string arg)
    {
        if( onError != null)
            onError(arg);
    }


	/// <summary>
	/// Runs only on iOS. All four listeners are added before loadStore so no store event is missed,
	/// and every product id is registered so the store can load them all. The buy itself happens
	/// later in onStoreKitInitialized using lastProduct. lastProductIapInfo is reset so an old
	/// receipt cannot be sent for this purchase.
	/// </summary>
	public void StartPurchase_AppStore(string iapid, Product product, List<Product> allProducts) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            SceneManager.Instance.Popup("LoadingPopup").Show();
            SceneManager.Instance.EnableClick(false);

            IOSInAppPurchaseManager.instance.addEventListener("transaction_complete", onTransactionComplete);
            IOSInAppPurchaseManager.instance.addEventListener("verification_response", onVerificationResponse);
            IOSInAppPurchaseManager.instance.addEventListener("store_kit_initialized", onStoreKitInitialized);
            IOSInAppPurchaseManager.instance.addEventListener("store_kit_init_failed", onStoreKitInitFailed);

			lastProduct = product;
			lastProductIapInfo = null;

            if (allProducts != null)
            {
                foreach (var t in allProducts)
                {
                    IOSInAppPurchaseManager.instance.addProductId(t.iapProductId);
                }
            }

            IOSInAppPurchaseManager.instance.loadStore();
        }
    }

    /// <summary>
    /// Removes only the two init listeners; the transaction and verification listeners added by
    /// StartPurchase_AppStore stay registered.
    /// </summary>
    private void onStoreKitInitFailed(CEvent e)
    {
        IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", onStoreKitInitialized);
        IOSInAppPurchaseManager.instance.removeEventListener("store_kit_init_failed", onStoreKitInitFailed);

        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);
        IOSNativePopUpManager.showMessage("Fail", "Transaction was failed.");
    }

    private void OnAppStoreError(string e)
    {
        Debug.Log("OnAppStoreError");
        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);
    }

    /// <summary>
    /// Buys only when the store loaded and purchases are enabled; otherwise it unblocks the UI and
    /// shows the failure message.
    /// </summary>
    private void onStoreKitInitialized(CEvent e)
    {
        Debug.Log("onStoreKitInitialized");
        IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", onStoreKitInitialized);
        IOSInAppPurchaseManager.instance.removeEventListener("store_kit_init_failed", onStoreKitInitFailed);

        if (IOSInAppPurchaseManager.instance.IsStoreLoaded && IOSInAppPurchaseManager.instance.IsInAppPurchasesEnabled)
        {
            SceneManager.Instance.EnableClick(false);
            IOSInAppPurchaseManager.instance.buyProduct(lastProduct.iapProductId);
        }
        else
        {
            SceneManager.Instance.EnableClick(true);
            SceneManager.Instance.LoadingIndicator(false);
            IOSNativePopUpManager.showMessage("Fail", "Transaction was failed.");
        }
    }

    /// <summary>
    /// Both Purchased and Restored go on to receipt verification, starting with the production
    /// endpoint. Clicks are re-enabled and then blocked again for the verification round trip.
    /// </summary>
    private void onTransactionComplete(CEvent e)
    {
        Debug.Log("onTransactionComplete");
        IOSInAppPurchaseManager.instance.removeEventListener("transaction_complete", onTransactionComplete);
        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);

        IOSStoreKitResponse response = e.data as IOSStoreKitResponse;
        if (response != null)
        {
            if (response.state == InAppPurchaseState.Purchased || response.state == InAppPurchaseState.Restored)
            {
                SceneManager.Instance.EnableClick(false);
                SceneManager.Instance.LoadingIndicator(true);

                string productIdentifier = response.productIdentifier;
                IOSInAppPurchaseManager.instance.verifyLastPurchase("https://buy.itunes.apple.com/verifyReceipt");
            }
            else
            {
                IOSNativePopUpManager.showMessage("Fail", "Transaction was failed.");
            }
        }
        else
        {
            IOSNativePopUpManager.showMessage("Fail", "Transaction was failed.\n");
        }
    }

    /// <summary>
    /// The listener is removed on entry, so the retry branches must add it again before verifying
    /// once more. Status 0 builds the charge info and hands off. Status 21007 retries against the
    /// sandbox endpoint and 21008 against the production endpoint, and their returns keep them from
    /// reaching the failure report. Any other status, or a null response, ends in
    /// onSuccessPurchaseNew(false).
    /// </summary>
    private void onVerificationResponse(CEvent e)
    {
        IOSInAppPurchaseManager.instance.removeEventListener("verification_response", onVerificationResponse);

        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);

        IOSStoreKitVerificationResponse response = e.data as IOSStoreKitVerificationResponse;

        if (response != null)
        {
            Debug.Log(response.status);
            if (response.status == 0)
            {
                string productIdentifier = response.productIdentifier;
                string originalJSON = response.originalJSON;
                string receipt = response.receipt;

				// The sc value is the SHA-1 of session id, receipt and product number joined with
				// no separator; for session "S", receipt "R" and product 5 the hashed text is
				// "SR5".
				lastProductIapInfo = new IAPInfo() {
					signature = receipt,
					signedData = originalJSON,
					productNum = lastProduct.productNum,
					apple = 1,
					sc = FunctionUtil.ComputeSHA1(string.Format("{0}{1}{2}", SessionUtil.FindSID(), receipt, lastProduct.productNum)),
				};

			    // Null strings are fine here because on iOS HandleonPaymentComplete replaces its
			    // own info with lastProductIapInfo.
			    HandleonPaymentComplete(lastProduct, null, null);

                return;
            }
            else if (response.status == 21007)
            {
                SceneManager.Instance.EnableClick(false);
                SceneManager.Instance.LoadingIndicator(true);
                IOSInAppPurchaseManager.instance.addEventListener("verification_response", onVerificationResponse);
                IOSInAppPurchaseManager.instance.verifyLastPurchase("https://sandbox.itunes.apple.com/verifyReceipt");
                return;
            }
            else if (response.status == 21008)
            {
                SceneManager.Instance.EnableClick(false);
                SceneManager.Instance.LoadingIndicator(true);
                IOSInAppPurchaseManager.instance.addEventListener("verification_response", onVerificationResponse);
                IOSInAppPurchaseManager.instance.verifyLastPurchase("https://buy.itunes.apple.com/verifyReceipt");
                return;
            }
            else
            {
                IOSNativePopUpManager.showMessage("Failed", "Verify failed.\n" + response.status);
            }
        }

		onSuccessPurchaseNew(false);
    }


	/// <summary>
	/// The payload joins the member number, or the stored guest id followed by a guest marker, with
	/// the product number; guest id "g1" with product 3 gives "g1(guest)" as its member part.
	/// </summary>
	public void RequestGooglePurchase(string iapid, Product product) {
        string devPayload = string.Format("회원번호:{0}{1}, 상품번호:{2}", 
            Constant.naverPlayer != null ? Constant.naverPlayer.memberNo : PlayerPrefs.GetString("guestid"),
            Constant.naverPlayer != null ? string.Empty : "(guest)",
            product.productNum);

        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("RequestGoogleIAP", iapid, devPayload);
        } else {
            if (onFail != null) {
                onFail();
            }
        }
    }


    /// <summary>
    /// iOS is checked first and ignores the package name. On other platforms lastProduct is set
    /// before the store helper runs so the completion handlers can find it. Unknown package names
    /// fall into the QQ branch, and every branch that reaches the switch returns true whether or
    /// not a store was actually contacted.
    /// </summary>
    public bool StartPurchase(string applicationID, string productID, Product product, List<Product> allProducts)
    {
		if (Application.platform==RuntimePlatform.IPhonePlayer)
        {
            StartPurchase_AppStore(productID, product, allProducts);
            return true;
        }
		
        if (!string.IsNullOrEmpty(Constant.packageName) && product != null ) { 
            lastProduct = product;

            switch( Constant.packageName) {
                case "com.valvador.touchhunter.naver":
                    StartPurchase_NIAP(productID, product);
                    return true;
                case "com.valvador.touchhunter.tstore":
                    StartPurchase_TStore(applicationID, productID, product);
                    return true;
                case "com.valvador.touchhunter.google":
                    RequestGooglePurchase(productID, product);
                    return true;
				case "com.valvador.touchhunter.qq":
				default:
					StartPurchase_QQ(product);
					return true;
            }
        } else {
            Debug.Log("No Package Name");
            return false;
        }
    }

	/// <summary>
	/// Does nothing off Android and reports no failure.
	/// </summary>
	public void StartPurchase_TStore(string appid, string pid, Product product) {
		if (Application.platform == RuntimePlatform.Android && activity != null) {
            string devPayload = string.Format("회원번호:{0}{1}, 상품번호:{2}", 
                Constant.naverPlayer != null ? Constant.naverPlayer.memberNo : PlayerPrefs.GetString("guestid"),
                Constant.naverPlayer != null ? string.Empty : "(guest)",
                product.productNum);
            activity.Call("TStorePaymentRequest", appid, pid, devPayload);
		}
    }

    /// <summary>
    /// With no logged-in member the native call gets true as its guest flag and the stored guest id
    /// instead of a member number.
    /// </summary>
    public void StartPurchase_NIAP(string productID, Product product)
    {
        if (Application.platform == RuntimePlatform.Android && activity != null)
        {
            if (Constant.naverPlayer != null)
            {
                activity.Call("InitlaizeNaverIAPObject", productID, product.price, product.productNum, false, Constant.naverPlayer.memberNo);
            }
            else
            {
                activity.Call("InitlaizeNaverIAPObject", productID, product.price, product.productNum, true, PlayerPrefs.GetString("guestid"));
            }
        }
    }

    /// <summary>
    /// Clears the three values gathered by the onPurchaseComplete handlers so a previous purchase's
    /// values cannot be combined with this one. Returns whether the native dialog was opened.
    /// </summary>
    public bool StartPurchase_LGIAP(string applicationID, string productID) {
        mUkey = null;
        mMdn = null;
        mTxid = null;

        if (Application.platform == RuntimePlatform.Android && activity != null) {
            activity.Call("showIAPDialog_LGUPLUS", applicationID, productID);
            return true;
        }
        return false;
    }

    private void onPurchaseCompleteUKEY(string ukey) {
        mUkey = ukey;
    }
    private void onPurchaseCompleteTXID(string txid) {
        mTxid = txid;
    }
    private void onPurchaseCompleteCTN(string ctn) {
        mMdn = ctn;
    }


    /// <summary>
    /// Errors and cancels are handled the same way: hide the indicator and raise onCancelPurchase.
    /// </summary>
    private void onPurchaseError(string arg1) {
        SceneManager.Instance.LoadingIndicator(false);
        if (onCancelPurchase != null)
        {
            onCancelPurchase();
        }
    }
    private void onPurchaseCancel(string arg1) {
        SceneManager.Instance.LoadingIndicator(false);
        if (onCancelPurchase != null)
        {
            onCancelPurchase();
        }
    }

    /// <summary>
    /// If any of the three values never arrived, for example no transaction id, closing the dialog
    /// counts as a cancel.
    /// </summary>
    private void onPurchaseClose(string arg1) {
        if (!string.IsNullOrEmpty(mMdn) && !string.IsNullOrEmpty(mUkey) && !string.IsNullOrEmpty(mTxid) && onCompletePurchase != null) {
            onCompletePurchase(mMdn, mUkey, mTxid);
        } else {
            if (onCancelPurchase != null)
            {
                onCancelPurchase();
            }
        }
    }

	/// <summary>
	/// Expects "signedData|||signature". Empty entries are dropped, so "a|||" yields one token and
	/// is ignored; in that case no result is reported and lastProduct stays set.
	/// </summary>
	private void NaverIAP_OnPaymentCompleted(string arg) {
		if (!string.IsNullOrEmpty(arg) && lastProduct != null) {
			var tokens = arg.Split( new string[]{"|||"}, StringSplitOptions.RemoveEmptyEntries);
			if( tokens.Length != 2) {
				return;
			}

			string arg1 = tokens[0];
			string arg2 = tokens[1];

			HandleonPaymentComplete(lastProduct, arg1, arg2);
		}
	}

	private void NaverIAP_OnReceivedPaymentSeq(string arg)
	{
	}

	private void NaverIAP_OnReceivedProductInfos(string arg)
	{
	}

	private void NaverIAP_OnReceivedReceipt(string arg)
	{
	}


	private class NaverErrorObject {
		public string message;
		public string code;
	}

	/// <summary>
	/// Passing a null product makes HandleonPaymentComplete report failure for lastProduct and
	/// clear it.
	/// </summary>
	private void TSTORE_OnFail(string arg) {
		SceneManager.Instance.LoadingIndicator(false);

		HandleonPaymentComplete(null, null, null);
	}

	private void TSTORE_OnError(string arg) {
		SceneManager.Instance.LoadingIndicator(false);

		HandleonPaymentComplete(null, null, null);
	}

	/// <summary>
	/// Same format and two-token rule as the Naver handler.
	/// </summary>
	private void TSTORE_OnComplete(string arg) {
		if (!string.IsNullOrEmpty(arg) && lastProduct != null) {
            var tokens = arg.Split( new string[]{"|||"}, System.StringSplitOptions.RemoveEmptyEntries);
            if( tokens.Length != 2) {
                return;
            }

            string arg1 = tokens[0];
            string arg2 = tokens[1];
            
			HandleonPaymentComplete(lastProduct, arg1, arg2);
		}
	}

    private void GOOGLE_OnError(string arg) {
        SceneManager.Instance.LoadingIndicator(false);

		HandleonPaymentComplete(null, null, null);
    }

    /// <summary>
    /// Only hides the indicator; the purchase result arrives later through GOOGLE_OnComplete or
    /// GOOGLE_OnError.
    /// </summary>
    private void GOOGLE_OnProcess(string none) {
        SceneManager.Instance.LoadingIndicator(false);
    }
    
    /// <summary>
    /// Unlike the Naver and TStore handlers, an empty argument or missing lastProduct reports
    /// failure here. A wrong token count only re-enables clicks and reports nothing.
    /// </summary>
    private void GOOGLE_OnComplete(string arg) {
        if (!string.IsNullOrEmpty(arg) && lastProduct != null) {
            var tokens = arg.Split( new string[]{"|||"}, System.StringSplitOptions.RemoveEmptyEntries);
            if( tokens.Length != 2) {
                SceneManager.Instance.EnableClick(true);
                return;
            }

            string arg1 = tokens[0];
            string arg2 = tokens[1];
            
			HandleonPaymentComplete(lastProduct, arg1, arg2);

            SceneManager.Instance.EnableClick(true);
        } else {
			HandleonPaymentComplete(null, null, null);

		}
	}

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    
    private void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        try
        {
        }

        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Serialized to JSON by HandleLog, one object per exception log entry.
    /// </summary>
    private class ErrorReportData
    {
        public string deviceModel;
        public string deviceName;
        public string deviceType;
        public string deviceID;
        public string operatingSystem;
        public int systemMemorySize;
        public string logString;
        public string stackTrace;
    }


    /// <summary>
    /// Matches Unity's log callback signature. Only Exception entries are reported: device details
    /// plus the log text and stack are turned into JSON and sent as the query part of a synchronous
    /// GET. The response is disposed unread, and any exception is swallowed so reporting never
    /// throws back into logging.
    /// </summary>
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        try
        {
            if (type == LogType.Exception)
            {
                ErrorReportData data = new ErrorReportData();
                data.deviceModel = SystemInfo.deviceModel;
                data.deviceName = SystemInfo.deviceName;
                data.deviceType = SystemInfo.deviceType.ToString();
                data.deviceID = SystemInfo.deviceUniqueIdentifier;
                data.operatingSystem = SystemInfo.operatingSystem;
                data.systemMemorySize = SystemInfo.systemMemorySize;
                data.logString = logString;
                data.stackTrace = stackTrace;

                var request = (HttpWebRequest)WebRequest.Create(new Uri("http://reports.example/report.brm?" + JsonMapper.ToJson(data)));
                request.Method = "GET";
                request.UserAgent = "touchhunter";

                using (var response = (HttpWebResponse)request.GetResponse()) {
                }
            }
        } catch(Exception) {
        }
    }

	/// <summary>
	/// Central result path for every store. A non-null product is saved as JSON under "LastPayment"
	/// before the charge request, so a crash mid-request leaves it for Start to resend. A null
	/// product means failure: the saved entry is dropped, onPaymentComplete gets lastProduct with
	/// false, and lastProduct is cleared.
	/// </summary>
	private void HandleonPaymentComplete(Product product, string arg1, string arg2)
	{
		if (product != null)
		{
			IAPInfo iapInfo = new IAPInfo() {
				signedData = arg1,
				signature = arg2,
				productNum = product.productNum
			};

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                iapInfo = lastProductIapInfo;
                lastProductIapInfo = null;
            }

            
			var json = JsonMapper.ToJson(iapInfo);
			PlayerPrefs.SetString("LastPayment", json);

			SceneManager.Instance.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.ChargeNepNew(iapInfo), 
				onSuccessPurchaseNew, OnErrorCharge);
		}
		else
		{
			PlayerPrefs.DeleteKey("LastPayment");

			if (onPaymentComplete != null)
			{
				onPaymentComplete(lastProduct, false);
			}

			lastProduct = null;
		}
	}

	/// <summary>
	/// Used for server charge results, the iOS verification failure, QQ polling and Start's resend.
	/// Only a boxed true counts as success; false, null or any other type is failure. Both paths
	/// clear "LastPayment" and lastProduct, and onPaymentComplete waits until
	/// VIP_Progressbar.UpdateProgressbar calls back.
	/// </summary>
	private void onSuccessPurchaseNew(object r)
	{
		SceneManager.Instance.LoadingIndicator(false);

		if (r is bool && (bool)r)
		{
			if( soundBuyNepSuccess == null) {
				soundBuyNepSuccess = Resources.Load<AudioClip>("Sound/Yard/se_labor_tune");
			}
			
			if( soundBuyNepSuccess != null) {
				NGUITools.PlaySound(soundBuyNepSuccess);
			}

			PlayerPrefs.DeleteKey("LastPayment");
			SceneManager.Instance.ShowMessage("CHARGE_NEP_SUCCESS");
			lastProduct = null;

            VIP_Progressbar.UpdateProgressbar(() =>
            {
                if (onPaymentComplete != null)
                {
					onPaymentComplete(lastProduct, true);

					// DontRequireReceiver lets objects without an UpdateVipInfo method ignore the
					// broadcast instead of logging an error.
					SceneManager.Instance.gameObject.BroadcastMessage("UpdateVipInfo", SendMessageOptions.DontRequireReceiver);
                }
            });
        }
		else
		{
			SceneManager.Instance.Popup("CommonPopup").Hide();
			PlayerPrefs.DeleteKey("LastPayment");
			lastProduct = null;

            VIP_Progressbar.UpdateProgressbar(() =>
            {
                if (onPaymentComplete != null)
                {
                    onPaymentComplete(lastProduct, false);
                }
            });            
		}
	}

	/// <summary>
	/// Does not delete "LastPayment", so a charge that failed at the server is resent by Start on
	/// the next launch.
	/// </summary>
	private bool OnErrorCharge(int code, string msg)
	{
		if (onPaymentComplete != null)
		{
			onPaymentComplete(lastProduct, false);
		}

		lastProduct = null;
		SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "IAP_PURCHASE_CANCEL");
		return true;
	}

	/// <summary>
	/// Returns silently when the product or player is missing. A guest, meaning no member is logged
	/// in, gets onPaymentComplete(null, false) and a popup instead of a purchase.
	/// </summary>
	private void StartPurchase_QQ(Product product)
	{
		if (product == null)
		{
			return;
		}

		var player = SessionUtil.FindPlayer();
		if (player == null)
		{
			return;
		}

		if (Constant.naverPlayer == null)
		{
			SceneManager.Instance.LoadingIndicator(false);

			if (onPaymentComplete != null)
			{
				onPaymentComplete(null, false);
			}

			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "GUEST_CANT_PURCHASE");
			return;
		}

		StartCoroutine(FetchBillingNo(product));
	}

	/// <summary>
	/// Proceeds only when a QQ login has stored auth data; otherwise the coroutine ends without
	/// reporting anything. lastProduct is set again before the server request so
	/// onCompleteFetchBillingNo can use it.
	/// </summary>
	private IEnumerator FetchBillingNo(Product product) {
        var player = SessionUtil.FindPlayer();

        if( Constant.qqAuthData != null) {
            IapQQ iapIfeng = new IapQQ() {
                productNum = product.productNum,
                username = Constant.qqAuthData.username
            };

            
            lastProduct = product;

            yield return StartCoroutine(ApiRequestFactory.QQNep(iapIfeng).Send<string>(onCompleteFetchBillingNo, onApiErrorNep));
        }
    }

    /// <summary>
    /// Error handler for both the bill request and each poll. StopCoroutine with a name works here
    /// because CheckQQPurchase is started with the string overload in OnCompletePayQQ.
    /// </summary>
    private bool onApiErrorNep(int code, string msg)
    {
        StopCoroutine("CheckQQPurchase");
        NepPopup popup = SceneManager.Instance.Popup("NepPopup").GetComponent<NepPopup>();
        popup.Hide();

        SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "UNABLE_CHARGE_NEP");
        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);
        return true;
    }

    /// <summary>
    /// Each guard returns without reporting a result. The bill number is saved for polling, and the
    /// server passed to native code is the entry in serverList whose host matches the selected
    /// host.
    /// </summary>
    private void onCompleteFetchBillingNo(string billno)
    {
        if (lastProduct == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(billno))
        {
            return;
        }

        var player = SessionUtil.FindPlayer();

        if (player == null) {
            return;
        }

        ppBillNo = billno;

        int vipLevel = 0;
        if (Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipGiftInfo != null) {
            vipLevel = Constant.clientVIPInformation.vipGiftInfo.vipLevel;
        }
        int playerLevel = player.level;
        string playerName = player.nickname;
        string qqId = Zenrilin.Support.Constant.naverPlayer != null ? Zenrilin.Support.Constant.naverPlayer.memberNo : string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            ServerInformation svr = Constant.serverList.Find(s => s.host == Constant.selectedServerHost);
            activity.Call("qqPay", 
                svr.num.ToString(),
                svr.name,
                string.Format("{0}", Constant.naverPlayer.memberNo),
                billno,
                lastProduct.price,
                Localization.Localize("%NEP"));
        }
    }


    /// <summary>
    /// Starts polling with the bill number saved by onCompleteFetchBillingNo; it is started by name
    /// so onApiErrorNep can stop it.
    /// </summary>
    private void OnCompletePayQQ() {
        StartCoroutine("CheckQQPurchase", ppBillNo);
    }

    private void OnCancelPayQQ() {
        SceneManager.Instance.EnableClick(true);
        SceneManager.Instance.LoadingIndicator(false);
    }

    /// <summary>
    /// The check at the top runs for count 0 through 20, so at most 21 requests are sent, each
    /// followed by a 3-second wait, which is about a minute in the worst case. Polling stops at the
    /// first nonzero result; only a result of 1 counts as success, and the 3-second wait still runs
    /// after that last response.
    /// </summary>
    private IEnumerator CheckQQPurchase(string billno) {
        SceneManager.Instance.EnableClick(false);
        int count = 0;
        IapResult ret = null;
        while(count <= 20 && (ret == null || ret.result == 0)) {
            count++;
            yield return StartCoroutine(ApiRequestFactory.QQCheck(billno).Send<IapResult>( r => {
                ret = r;
            }, onApiErrorNep));
            yield return new WaitForSeconds(3f);        
        }
        SceneManager.Instance.EnableClick(true);
        onSuccessPurchaseNew(ret != null && ret.result == 1);

    }

    /// <summary>
    /// Sends the selected server's number and name, the member number or an empty string for
    /// guests, and the new level.
    /// </summary>
    public void QQLevelup(int level) {
        if (Application.platform == RuntimePlatform.Android && activity != null)
        {
            ServerInformation svr = Constant.serverList.Find(s => s.host == Constant.selectedServerHost);
            activity.Call("qqLevelUp",
                svr.num.ToString(),
                svr.name,
                string.Format("{0}", Constant.naverPlayer != null ? Constant.naverPlayer.memberNo : string.Empty),
                level);
        }
    }

    public class QQRetData {
        public int  errcode;
        public string errMsg;
    }
}
