/*
 * Builds HTTP requests for the game server and runs them as Unity coroutines that wait on the
 * request, turn the body into an API response and route it by result code. The URL comes from the
 * chosen or saved server host plus Path and a query string flattened from Args, or from binaryUrl
 * in binary mode, and each request carries the session id and fixed client headers. A request
 * exception becomes code 9001 and shows a retry popup, while code 9003 shows a maintenance popup.
 * In the two Send methods, other codes go through ProcessResponse, which syncs inventory, daily
 * event and player state and lets the caller's handler take errors.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;
using HTTP;
using Zenrilin;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;



namespace Zenrilin.Support
{
	public class ApiRequest
	{
		private const string AcceptLanguageHeaderValue = "ko-KR";
		public string Method = "GET";
		public string Path;
		public string NickName;
		public Dictionary<string, object> Args;
		public string postData;
		public bool isBinaryMode;
		public string binaryUrl;
		public byte[] binaryData = null;

		public string QueryString
		{
			get {
				string result = string.Empty;
				List<KeyValuePair<string, object>> flattenArgs = new List<KeyValuePair<string, object>>();

				// Values that are generic collections or arrays expand into one pair per element
				// under the same key, so ids = [3, 7] gives ids=3&ids=7, while strings and other
				// scalars stay single. Every value must be non-null, because GetType is called on
				// it.
				if (Args != null) {
					foreach (KeyValuePair<string, object> arg in Args) {
						if (arg.Value.GetType().IsGenericType &&
							arg.Value is System.Collections.IEnumerable) {
							foreach (object element in (System.Collections.IEnumerable)arg.Value) {
								flattenArgs.Add(new KeyValuePair<string, object>(arg.Key, element));
							}
						} else if (arg.Value.GetType().IsArray) {
							foreach (object element in (System.Array)arg.Value) {
								flattenArgs.Add(new KeyValuePair<string, object>(arg.Key, element));
							}
						} else {
							flattenArgs.Add(arg);
						}
					}
				}

				if (flattenArgs.Count > 0) {
					List<string> querys = new List<string>();

					flattenArgs.ForEach(delegate(KeyValuePair<string, object> arg) {
						querys.Add(string.Format("{0}={1}",
							WWW.EscapeURL(arg.Key),
							WWW.EscapeURL(arg.Value.ToString())
						));
					});

					result = "?" + string.Join("&", querys.ToArray());
				}
				return result;
			}
		}


		public string RequestUrl
		{
			get {
				string ApiHost = Constant.selectedServerHost;
				// Host priority is the in-memory selection first, then the value saved under
				// SavedServer, then Constant.ApiHost. The network error path in Send<T> clears the
				// first two, so a retry there falls back to Constant.ApiHost.
				if( string.IsNullOrEmpty(ApiHost)){
					ApiHost = PlayerPrefs.GetString("SavedServer", Constant.ApiHost);
					if( string.IsNullOrEmpty(ApiHost)){
						ApiHost = Constant.ApiHost;
					}
				}				
				
				return string.Format("{0}{1}{2}{3}",
					Constant.Protocol(),
					ApiHost,
					this.Path,
					QueryString);
			}
		}

		public HTTP.Request CreateHttpRequest()
		{
			// Binary mode requests binaryUrl exactly as given, so Path, Args and the host lookup
			// are not used.
			HTTP.Request request = isBinaryMode
				? new HTTP.Request(Method, binaryUrl)
				: new HTTP.Request(Method, RequestUrl);
			request.timeout = Constant.REQUEST_TIME_OUT;
			
			// These headers are added the same way on each request; only the content type differs
			// between binary and JSON mode.
			request.headers.Add(Constant.REQUEST_SID, SessionUtil.FindSID());
			if (isBinaryMode) {
				request.headers.Add(Constant.REQUEST_CONTENT_TYPE_HEADER_NAME, string.Format("image.touchhunter;charset=utf-8"));
				
			} else {
				request.headers.Add(Constant.REQUEST_CONTENT_TYPE_HEADER_NAME, "application/json;charset=utf-8");
			}
			request.headers.Add("Accept-Language", AcceptLanguageHeaderValue);
			
			request.headers.Add("User-Agent", Constant.USER_AGENT);
			
			request.headers.Add("App-Version", Constant.CLIENT_VERSION);

			
			return request;
		}

		/// <summary>
		/// Runs before the callbacks for every non-network result of the Send methods. Inventory
		/// changes are applied first, and the daily event is saved whether or not the call
		/// succeeded.
		/// </summary>
		private void ProcessResponse(
			ResultModifyContainer modifyData,
			DailyEvent dailyEvent,
			HTTP.Response response,
			int code,
			string message,
			Func<int, string, bool> errorHandler)
		{
			if (modifyData != null) {
				InventoryData.Sync(modifyData);
			}

			SessionUtil.SaveDailyEvent(dailyEvent);



			// On 200 the player state is read from the Player response header, not from the body.
			// Code 9003 is left to the caller's maintenance handling.
			switch (code) {
				case 200:
					Player player = JsonParser.Parse<Player>(response.headers.Get("Player"));
					SessionUtil.SavePlayer(player);
					break;
				case 9003:
					break;
				default:
					// The caller's errorHandler gets the first look at the error. Returning true
					// marks it handled and skips SceneManager.ProcessApiError, while false or a
					// missing handler falls back to it. Parse failures, code 9002, arrive here
					// too.
					if (errorHandler == null || !errorHandler(code, message)) {
						SceneManager.ProcessApiError(code, message);
					}
					break;
			}
		}

		/// <summary>
		/// The do/while loop builds and sends a fresh request whenever the network error popup's OK
		/// callback sets retry; every other outcome ends after one pass.
		/// </summary>
		public IEnumerator Send<T>(
			Action<T> okAction,
			Func<int, string, bool> errorHandler = null,
			Action<float> progressAction = null)
		{
			bool retry = false;
			do {
				retry = false;
				HTTP.Request request = CreateHttpRequest();
				// A body is attached only for POST, compared case-insensitively, with non-empty
				// postData; other methods carry their data in the query string.
				if (Method.ToLower() == "post" && !string.IsNullOrEmpty(postData)) {
					request.bytes = Encoding.UTF8.GetBytes(postData);
				}
				
				request.Send();
				// The request is polled once per frame, and progressAction, when given, receives
				// its Progress each frame until it completes.
				while (!request.isDone) {
					if (progressAction != null) {
						progressAction(request.Progress);
					}
					yield return null;
				}
				
					
				
				Zenrilin.Model.ApiResponse<T> response = null;
				
				if (request.exception == null) {
					bool isWaiting = true;
					string content = null;
					// Decoding and JSON parsing run on a thread pool thread while the coroutine
					// polls isWaiting each frame. isWaiting is cleared only after response has
					// been set, in both the success path and the catch path.
					ThreadPool.QueueUserWorkItem(state => {
						try {
							
							
							
							content = Encoding.UTF8.GetString(request.response.Bytes);
							
							
							
							response = JsonParser.Parse<Zenrilin.Model.ApiResponse<T>>(content);
						} catch (Exception e) {
							
							// Any decode or parse exception becomes code 9002 carrying the
							// exception message, which later reaches ProcessResponse's error
							// branch.
							response = new Zenrilin.Model.ApiResponse<T>();
							response.code = 9002;
							response.msg = e.Message;
							response.innerException = e;
						}
						isWaiting = false;
					});
					
					
					
					while (isWaiting) {
						yield return null;
					}
										
					if( response.innerException != null ) {
						Debug.Log("EXP1:" + response.innerException);	
					}
				} else {
					Debug.LogWarning("EXP2:" + request.exception);
					
					// A transport exception from the request is mapped to 9001, the only code that
					// triggers the retry popup below.
					response = new Zenrilin.Model.ApiResponse<T>();
					response.innerException = request.exception;
					response.code = 9001;
					response.msg = request.exception.Message;
				}
				
				
				
				if (response.code == 9001) { // 네트워크 에러

					bool closed = false;
					Debug.Log("Client Exception");					
					
					// Forgetting the chosen host and the saved server makes the retried request
					// use Constant.ApiHost, as RequestUrl shows.
					Constant.selectedServerHost = null;
					PlayerPrefs.DeleteKey("SavedServer");
					
					if( SceneManager.Instance != null) {
						SceneManager.Instance.EnableClick(true,0.0f);
						SceneManager.Instance.Popup("LoadingPopup").Hide();
						

					}
					bool waiting = true;
					// Only the OK callback clears waiting and sets retry. In the stage scene it
					// moves to theme, and outside the two ingame scenes it reopens the current
					// scene through SceneManager.
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM",
						() => {																			 
							waiting = false;
							retry = true;
							
							if( Application.loadedLevelName == "stage" ) {
								
								SceneManager.Instance.GoToScene( "theme" );
							} else if( Application.loadedLevelName != "ingame" && Application.loadedLevelName != "essenceDungeonIngame" ){
								SceneManager.Instance.GoToScene( Application.loadedLevelName );
							}
						},
						() => {
							// The second callback loads a fallback scene directly and leaves
							// waiting and retry unchanged. ingame goes to theme,
							// essenceDungeonIngame to essenceDungeon, raidIngame to raid, and any
							// other scene reloads itself.
							if( Application.loadedLevelName == "ingame" ) {
								Application.LoadLevel("theme");
							} else if( Application.loadedLevelName == "essenceDungeonIngame" ) {
								Application.LoadLevel("essenceDungeon");
							} else if( Application.loadedLevelName == "raidIngame" ) {
								Application.LoadLevel("raid");	
							} else {
								Application.LoadLevel(Application.loadedLevelName);
							}
						});
						
					
					while (waiting) {
						yield return null;
					}
					
					
				} else {
					
					// okAction receives response.result only for code 200. Every other code has
					// already been routed by ProcessResponse, and only 9003 gets further handling
					// here.
					ProcessResponse(response.modifyData, response.dailyEvent, request.response, response.code, response.msg, errorHandler);
					if (response.code == 200 && okAction != null) {
						okAction(response.result);
					} else if( response.code == 9003 ) {
				
						SceneManager.Instance.Popup("LoadingPopup").Hide();
						// The body is parsed again as ApiResponse<ServerMaintainStatus> because
						// the first parse typed result as the caller's T.
						Zenrilin.Model.ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<Zenrilin.Model.ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
						
						
						ServerMaintainStatus status = res.result;
					
						// beginDtm and endDtm are converted with JavaTimeStampToDateTime and
						// formatted as yyyy-MM-dd HH:mm into the localized text. OK then loads
						// login, and cancel quits the application.
						string msg = string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
							FunctionUtil.JavaTimeStampToDateTime(status.beginDtm ).ToString("yyyy-MM-dd HH:mm"),
							FunctionUtil.JavaTimeStampToDateTime(status.endDtm ).ToString("yyyy-MM-dd HH:mm"));
				
				
						SceneManager.Instance.EnableClick(true,0f);	
					
						SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, msg, () => {
							Application.LoadLevel("login");
						}, delegate() {
							Application.Quit();
						});
					}
					
				}
				
			} while (retry);
		}
		
		
		/// <summary>
		/// Fetches raw bytes with no JSON envelope. binaryData is reset first so it holds only this
		/// call's bytes, and on success response stays null and okAction, when given, receives the
		/// bytes.
		/// </summary>
		public IEnumerator GetBinary(Action<byte[]> okAction, Func<int, string, bool> errorHandler = null, Action<float> progressAction = null)
		{
			
			binaryData = null;
			bool retry = false;
			do {
				retry = false;
				HTTP.Request request = CreateHttpRequest();
				request.Send();
				
				while (!request.isDone) {
					if (progressAction != null) {
						progressAction(request.Progress);
					}
					yield return null;
				}
				
				
				ApiResponse response = null;
				if (request.exception == null) {
					try {
						binaryData = request.response.Bytes;
					} catch (Exception e) {
						response = new ApiResponse();
						response.code = 9002;
	                    response.msg = e.Message;
					}
				} else {
					response = new ApiResponse();
					response.code = 9001;
					response.msg = request.exception.Message;
					response.innerException = request.exception;
				}
				
				// This shows the same retry popup as Send<T>, but the selected and saved server
				// hosts are kept here.
				if (response != null && response.code == 9001) { // 네트워크 에러
					
					bool closed = false;
					Debug.Log("Client Exception");
					if( SceneManager.Instance != null) {
						SceneManager.Instance.EnableClick(true,0.0f);
						SceneManager.Instance.Popup("LoadingPopup").Hide();
					}
					bool waiting = true;
					
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM",
						() => {																			 
							waiting = false;
							retry = true;
							
							if( Application.loadedLevelName == "stage" ) {
								SceneManager.Instance.GoToScene( "theme" );
							} else if( Application.loadedLevelName != "ingame" && Application.loadedLevelName != "essenceDungeonIngame" ){
								SceneManager.Instance.GoToScene( Application.loadedLevelName );
							}
						},
						() => {
							// Here the ingame and essenceDungeonIngame scenes both fall back to
							// stage.
							if( Application.loadedLevelName == "ingame" || Application.loadedLevelName == "essenceDungeonIngame") {
								Application.LoadLevel("stage");
							} else {
								Application.LoadLevel(Application.loadedLevelName);
							}
						});
						
					while (waiting) {
						yield return null;
					}
				} else if( okAction != null ) {
					okAction( binaryData );
				} else if( response != null && response.code == 9003 ){
					
					SceneManager.Instance.Popup("LoadingPopup").Hide();
					Zenrilin.Model.ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<Zenrilin.Model.ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
					
					
					ServerMaintainStatus status = res.result;
				
					SceneManager.Instance.EnableClick(true,0f);	
					
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
						FunctionUtil.JavaTimeStampToDateTime(status.beginDtm ).ToString("yyyy-MM-dd HH:mm"),
						FunctionUtil.JavaTimeStampToDateTime(status.endDtm ).ToString("yyyy-MM-dd HH:mm")), () => {
						Application.LoadLevel("login");
					}, delegate() {
						Application.Quit();
					});						
					
				}
				
			} while (retry);
		}
		
		
		/// <summary>
		/// Follows the same flow as Send&lt;T&gt; for calls with no result payload. okAction takes
		/// no argument and runs only on code 200.
		/// </summary>
		public IEnumerator Send(
			Action okAction,
			Func<int, string, bool> errorHandler = null,
			Action<float> progressAction = null)
		{
			bool retry = false;
			do {
				retry = false;
				HTTP.Request request = CreateHttpRequest();
				if (Method.ToLower() == "post" && !string.IsNullOrEmpty(postData)) {
					request.bytes = Encoding.UTF8.GetBytes(postData);
				}
				
				request.Send();
				while (!request.isDone) {
					if (progressAction != null) {
						progressAction(request.Progress);
					}
					yield return null;
				}
				
				
				ApiResponse response = null;
				if (request.exception == null) {
					try {
						// Parsing happens synchronously in this frame rather than on the thread
						// pool, into a plain ApiResponse.
						string content = Encoding.UTF8.GetString(request.response.Bytes);
						response = JsonParser.Parse<ApiResponse>(content);
					} catch (Exception e) {
						response = new ApiResponse();
						response.code = 9002;
						response.msg = e.Message;
					}
				} else {
					response = new ApiResponse();
					response.code = 9001;
					response.msg = request.exception.Message;
					response.innerException = request.exception;
				}
				
				// As in GetBinary, the selected and saved server hosts are kept, and the second
				// popup callback sends both ingame scenes to stage.
				if (response.code == 9001) { // 네트워크 에러
					
					bool closed = false;
					Debug.Log("Client Exception");
					if( SceneManager.Instance != null) {
						SceneManager.Instance.EnableClick(true,0.0f);
						SceneManager.Instance.Popup("LoadingPopup").Hide();
					}
					bool waiting = true;
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM",
						() => {																			 
							waiting = false;
							retry = true;
							
							if( Application.loadedLevelName == "stage" ) {
								SceneManager.Instance.GoToScene( "theme" );
							} else if( Application.loadedLevelName != "ingame" && Application.loadedLevelName != "essenceDungeonIngame") {
								SceneManager.Instance.GoToScene( Application.loadedLevelName );
							}
						},
						() => {
							if( Application.loadedLevelName == "ingame"|| Application.loadedLevelName == "essenceDungeonIngame" ) {
								Application.LoadLevel("stage");
							} else {
								Application.LoadLevel(Application.loadedLevelName);
							}
						});
						
					while (waiting) {
						yield return null;
					}
				} else {
					ProcessResponse(response.modifyData, response.dailyEvent, request.response, response.code, response.msg, errorHandler);
					if (response.code == 200 && okAction != null) {
						okAction();
					}else if( response.code == 9003 ){
						
						SceneManager.Instance.Popup("LoadingPopup").Hide();
						Zenrilin.Model.ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<Zenrilin.Model.ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
						
						
						ServerMaintainStatus status = res.result;
				
						SceneManager.Instance.EnableClick(true,0f);	
					
						SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
							FunctionUtil.JavaTimeStampToDateTime(status.beginDtm ).ToString("yyyy-MM-dd HH:mm"),
							FunctionUtil.JavaTimeStampToDateTime(status.endDtm ).ToString("yyyy-MM-dd HH:mm")), () => {
							Application.LoadLevel("login");
						}, delegate() {
							Application.Quit();
						});						
					
					}
				}
			} while (retry);
		}
	}
}
