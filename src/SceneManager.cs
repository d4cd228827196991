using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;

/// <summary>
/// The app shell, one in each Unity scene: it opens the screens (panels) by scene name and keeps
/// their history, opens popups by name, blocks clicks, shows API errors and holds the header, the
/// inventory and the phone's IAP object. The table below is what the scenes held: for each name,
/// the panel class and the Unity scene it lives in. A name whose panel is in another Unity scene
/// loads that scene; the new scene's SceneManager then shows it. The history outlives the scenes.
/// </summary>
public class SceneManager : MonoBehaviour
{
	class Screen
	{
		public readonly Type type;
		public readonly string scene;

		public Screen(Type type, string scene)
		{
			this.type = type;
			this.scene = scene;
		}
	}

	class Entry
	{
		public string name;
		public object[] param;
		public bool restore;
		public object restoreParam;
	}

	const string Login = "login", Main = "main", Loading = "loading";

	static readonly Dictionary<string, Screen> screens = new Dictionary<string, Screen>
	{
		{ "login", new Screen(typeof(ResourceDownloadPanel), Login) },
		{ "Panel2_SelectMethod", new Screen(typeof(SelectLoginMethodPanel), Login) },
		{ "Panel6_Terms&Conditions", new Screen(typeof(TermsConditionsPanel), Login) },
		{ "Panel7_InputCharacter", new Screen(typeof(InputNicknamePanel), Login) },
		{ "Panel10_story", new Screen(typeof(StoryPanel), Login) },
		{ "Panel11_SelectServer", new Screen(typeof(ServerStatusPanel), Login) },
		{ "Panel9_PopupNotice", new Screen(typeof(PopupNoticePanel), Login) },
		{ "FindPasswordPanel", new Screen(typeof(FindPasswordPanel), Login) },
		{ "ChangePasswordPanel", new Screen(typeof(ChangePasswordPanel), Main) },

		{ "main", new Screen(typeof(RewardPanel), Main) },
		{ "RewardPanel", new Screen(typeof(RewardPanel), Main) },
		{ "UIPanel", new Screen(typeof(MainPanel), Main) },
		{ "MainManager", new Screen(typeof(MainManager), Main) },
		{ "theme", new Screen(typeof(ThemeListPanel), Main) },
		{ "stage", new Screen(typeof(StageListPanel), Main) },
		{ "deck", new Screen(typeof(CombatDeckSettingPanel), Main) },
		{ "CombatDeckSelectPanel", new Screen(typeof(CombatDeckSelectPanel), Main) },
		{ "grow", new Screen(typeof(GrowMonsterPanel), Main) },
		{ "upgrade", new Screen(typeof(UpgradeMonsterPanel), Main) },
		{ "mix", new Screen(typeof(MixMonsterPanel), Main) },
		{ "monsterBook", new Screen(typeof(MonsterBookPanel), Main) },
		{ "BookMonsterInfoPanel", new Screen(typeof(BookMonsterInfoPanel), Main) },
		{ "MonsterInfoPanel", new Screen(typeof(MonsterInfoPanel), Main) },
		{ "MonsterInventoryPanel", new Screen(typeof(MonsterInventoryPanel), Main) },
		{ "inventory", new Screen(typeof(MonsterInventoryPanel), Main) },
		{ "gem", new Screen(typeof(GemPanel), Main) },
		{ "dailyMission", new Screen(typeof(DailyMissionPanel), Main) },
		{ "DailyMissionRewardPanel", new Screen(typeof(DailyMissionRewardPanel), Main) },
		{ "achievement", new Screen(typeof(AchievementPanel), Main) },
		{ "championShip", new Screen(typeof(ChampionShipPanel), Main) },
		{ "essenceDungeon", new Screen(typeof(EssenceDungeonEntrancePanel), Main) },
		{ "raid", new Screen(typeof(RaidReadyManager), Main) },
		{ "RaidReadyManager", new Screen(typeof(RaidReadyManager), Main) },
		{ "RaidCombatReadyPanel", new Screen(typeof(RaidCombatReadyPanel), Main) },
		{ "RaidRewardPanel", new Screen(typeof(RaidRewardPanel), Main) },
		{ "setup", new Screen(typeof(ConfigPanel), Main) },
		{ "Terms&Conditions", new Screen(typeof(TermsConditionsPanel), Main) },
		{ "InquiryPanel", new Screen(typeof(InquiryPanel), Main) },
		{ "AttackRankInfoPopup", new Screen(typeof(PlayerScorePopup), Main) },
		{ "FriendInformationPopup", new Screen(typeof(FriendInformationPopup), Main) },
		{ "shop", new Screen(typeof(BaitShopPanel), Main) },
		{ "baitSelect", new Screen(typeof(BaitSelectPanel), Main) },
		{ "testScene", new Screen(typeof(TestScene), Main) },
		{ "yard", new Screen(typeof(YardPanel), Main) },
		{ "friend", new Screen(typeof(FriendPanel), Main) },
		{ "myinfo", new Screen(typeof(MyInfoPanel), Main) },
		{ "NoticePanel", new Screen(typeof(NoticePanel), Main) },
		{ "notice", new Screen(typeof(NoticePanel), Main) },

		{ "loading", new Screen(typeof(LoadingPanel), Loading) },
		{ "gacha", new Screen(typeof(GachaPanel), "gacha") },
		{ "ingame", new Screen(typeof(IngamePanel), "ingame") },
		{ "IngamePanel", new Screen(typeof(IngamePanel), "ingame") },
		{ "StageReadyPanel", new Screen(typeof(CombatDeckSelectPanel), "ingame") },
		{ "essenceDungeonIngame", new Screen(typeof(IngamePanel), "essenceDungeonIngame") },
		{ "raidIngame", new Screen(typeof(IngamePanel), "raidIngame") },
		{ "cutScene0", new Screen(typeof(Tutorial_CutScene01), "cutScene0") },
		{ "cutScene1", new Screen(typeof(CutSceneManager), "cutScene1") },
	};

	/// <summary>Popups by name: the class of each (CommonPopup when the name is not listed).</summary>
	static readonly Dictionary<string, Type> popups = new Dictionary<string, Type>
	{
		{ "LoadingPopup", typeof(LoadingPopup) },
		{ "BannerText", typeof(BannerText) },
		{ "MoneyPopup_TUNE", typeof(MoneyPopup) },
		{ "MoneyPopup_ESSENCE", typeof(MoneyPopup) },
		{ "NepPopup", typeof(NepPopup) },
	};

	static readonly List<Entry> history = new List<Entry>();
	static Entry pending;

	public static SceneManager Instance { get; private set; }

	public CommonHeader HeaderPanel;
	public GameObject Background;
	public IAPobject iapObject;
	public LoginManager LoginManager;
	public AchievementPopup AchievementPopup;
	public GameObject ClickBlocker;
	public GameObject ActivityIndicator;
	/// <summary>
	/// The advices the screens check for: on entering the home screen with a full monster
	/// inventory, one whose button extends it ("extendSlot"); after an extension, one that tells
	/// of it.
	/// </summary>
	public List<SmartAdvice> smartAdvices = new List<SmartAdvice>
	{
		new SmartAdvice(1, scene: Main, checkPoint: CheckPoint.ENTER, type: ButtonType.OK, parameter: "extendSlot", conditions: new ICondition[] { new InventoryCondition(inventory => inventory.IsMonsterInventoryFull) }),
		new SmartAdvice(2, scene: Main, checkPoint: CheckPoint.COMPLETE_EXPAND_SLOT, type: ButtonType.OK, conditions: new ICondition[] { new InventoryCondition() }),
	};

	public Action<SmartAdvice> onCloseSmartAdviceGameObject;
	public event Action<SmartAdvice> onCloseSmartAdviceEvent;

	readonly Dictionary<Type, PanelBase> panels = new Dictionary<Type, PanelBase>();
	readonly Dictionary<string, GameObject> popupObjects = new Dictionary<string, GameObject>();
	PanelBase currentPanel;
	ResultModifyContainer recentModify;

	public InventoryData InventoryData { get { return GetComponent<InventoryData>(); } }

	public Inventory Inventory { get { return InventoryData.Inventory; } }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Shows what this scene was loaded for: the screen asked for, else the latest history entry of
	/// this scene, else the scene's first screen with the history started anew.
	/// </summary>
	void Start()
	{
		string scene = Application.loadedLevelName;
		Entry entry = pending;
		pending = null;
		if (entry != null && SceneOf(entry.name) == scene)
		{
			if (entry.restore)
				ShowRestored(entry.name, entry.restoreParam);
			else
				ShowPanel(entry.name, entry.param);
			return;
		}
		Entry top = history.Count > 0 ? history[history.Count - 1] : null;
		if (top != null && SceneOf(top.name) == scene)
		{
			Open(top.name, top.param);
			return;
		}
		if (screens.ContainsKey(scene))
		{
			history.Clear();
			ShowPanel(scene);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && currentPanel != null && !ClickBlocker.activeSelf)
			currentPanel.OnBackButtonPressed();
	}

	static string SceneOf(string name)
	{
		Screen screen;
		return name != null && screens.TryGetValue(name, out screen) ? screen.scene : null;
	}

	// ---- screens ----

	/// <summary>
	/// Goes to the screen of that name: in this scene it is shown; in another Unity scene, or when
	/// it is a scene's own first screen, that scene is loaded to show it. A name with no screen
	/// logs and stays.
	/// </summary>
	public void GoToScene(string name, params object[] param)
	{
		string scene = SceneOf(name);
		if (scene == null)
		{
			Debug.Log("SceneManager: no screen for \"" + name + "\"; staying");
			return;
		}
		if (scene == Application.loadedLevelName && name != scene || Holds(name))
		{
			ShowPanel(name, param);
			return;
		}
		pending = new Entry { name = name, param = param ?? new object[0] };
		EnableClick(true);
		Application.LoadLevel(scene);
	}

	public void GoToScene<T>(string name, T param)
	{
		GoToScene(name, new object[] { param });
	}

	/// <summary>Shows a screen of this scene and puts it in the history.</summary>
	public PanelBase ShowPanel(string name, params object[] param)
	{
		if (SceneOf(name) != Application.loadedLevelName && !Holds(name))
		{
			GoToScene(name, param);
			return null;
		}
		param = param ?? new object[0];
		PanelBase panel = GetPanel(name);
		// The loading screen and a theme's cut scene are passages on the way to a screen.
		if (name != Loading && !(panel is CutSceneManager))
			history.Add(new Entry { name = name, param = param });
		Open(panel, param);
		return panel;
	}

	void Open(string name, object[] param)
	{
		Open(GetPanel(name), param ?? new object[0]);
	}

	void Open(PanelBase panel, object[] param)
	{
		if (currentPanel != null && currentPanel != panel)
			currentPanel.Hide(false);
		currentPanel = panel;
		DefaultBackAction();
		shown.Add(panel);
		panel.Show(param);
	}

	/// <summary>The screens shown since this scene loaded.</summary>
	readonly HashSet<PanelBase> shown = new HashSet<PanelBase>();

	void ShowRestored(string name, object param)
	{
		PanelBase panel = GetPanel(name);
		if (currentPanel != null && currentPanel != panel)
			currentPanel.Hide(true);
		currentPanel = panel;
		DefaultBackAction();
		// A screen new to this scene (its scene was loaded again) is shown first, with the params
		// it was opened with, so that it holds what it held before; one with a Restore of its own
		// (the raid's ready screen, whose Show reads the lobby's answer) restores itself unless it
		// had params.
		Entry opened = history.FindLast(e => e.name == name);
		object[] openedWith = opened != null ? opened.param : new object[0];
		if (shown.Add(panel) && (openedWith.Length > 0 || panel.GetType().GetMethod("Restore").DeclaringType == typeof(PanelBase)))
			panel.Show(openedWith);
		panel.Restore(param);
	}

	float headerZ;

	/// <summary>Puts the header in front of a screen at that z (a popup that keeps the header).</summary>
	public void BringHeaderFront(float z)
	{
		headerZ = HeaderPanel.transform.localPosition.z;
		HeaderPanel.gameObject.BringUp(z);
	}

	public void ResetHeaderPosition()
	{
		HeaderPanel.gameObject.BringUp(headerZ);
	}

	void DefaultBackAction()
	{
		HeaderPanel.BackAction = () => GoBack();
	}

	/// <summary>
	/// Leaves the current screen for the one before it in the history, which gets param through
	/// Restore (loading its Unity scene first when it is in another one).
	/// </summary>
	public void GoBack(object param = null)
	{
		if (history.Count > 0 && currentPanel != null && GetPanelType(history[history.Count - 1].name) == currentPanel.GetType()
			&& SceneOf(history[history.Count - 1].name) == Application.loadedLevelName)
			history.RemoveAt(history.Count - 1);
		if (history.Count == 0)
		{
			Debug.Log("SceneManager: nothing to go back to");
			return;
		}
		Entry previous = history[history.Count - 1];
		if (SceneOf(previous.name) == Application.loadedLevelName)
		{
			ShowRestored(previous.name, param);
			return;
		}
		pending = new Entry { name = previous.name, restore = true, restoreParam = param };
		Application.LoadLevel(SceneOf(previous.name));
	}

	static Type GetPanelType(string name)
	{
		Screen screen;
		return screens.TryGetValue(name, out screen) ? screen.type : null;
	}

	/// <summary>Adds a screen to the history without showing it (the next scene shows it).</summary>
	public void InsertHistory(string name, params object[] param)
	{
		history.Add(new Entry { name = name, param = param ?? new object[0] });
	}

	/// <summary>Drops the latest history entry.</summary>
	public void RemoveHistory()
	{
		if (history.Count > 0)
			history.RemoveAt(history.Count - 1);
	}

	/// <summary>Drops the history entries of this Unity scene's screens from the top, so that going back leaves the scene.</summary>
	public void ResetPanelHistory()
	{
		while (history.Count > 0 && SceneOf(history[history.Count - 1].name) == Application.loadedLevelName)
			history.RemoveAt(history.Count - 1);
	}

	/// <summary>Starts the current Unity scene anew, with a new history.</summary>
	public static void ResetScene(bool keepHistory)
	{
		if (!keepHistory)
			history.Clear();
		pending = null;
		Application.LoadLevel(Application.loadedLevelName);
	}

	/// <summary>Whether this scene holds a screen of that name itself, though the name's own scene is another (the fight's deck select).</summary>
	bool Holds(string name)
	{
		return Array.Exists(GetComponentsInChildren<PanelBase>(true), p => p.name == name && p.transform.parent == transform && p.GetType() == GetPanelType(name));
	}

	/// <summary>The screen of that name in this scene, made the first time it is asked for.</summary>
	public PanelBase GetPanel(string name)
	{
		Type type = GetPanelType(name);
		if (type == null)
		{
			Debug.Log("SceneManager: no screen for \"" + name + "\"");
			return null;
		}
		PanelBase panel;
		if (panels.TryGetValue(type, out panel) && panel != null)
			return panel;
		// A panel the scene holds is used as it is; any other comes from its prefab.
		panel = Array.Find(GetComponentsInChildren<PanelBase>(true), p => p.GetType() == type);
		if (panel == null)
		{
			GameObject prefab = (GameObject)Resources.Load("Panels/" + name);
			prefab.SetActive(false);
			GameObject go = NGUITools.AddChild(gameObject, prefab);
			go.name = name;
			panel = (PanelBase)go.GetComponent(type);
		}
		panel.SceneManager = this;
		panels[type] = panel;
		return panel;
	}

	public PanelBase GetCurrentPanel()
	{
		return currentPanel;
	}

	public void DestroyPanel(string name)
	{
		Type type = GetPanelType(name);
		PanelBase panel;
		if (type == null || !panels.TryGetValue(type, out panel))
			return;
		panels.Remove(type);
		if (currentPanel == panel)
			currentPanel = null;
		if (panel != null)
			Destroy(panel.gameObject);
	}

	public void SendMessageToPanels(string method, object value)
	{
		foreach (PanelBase panel in panels.Values)
			if (panel != null)
				panel.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	public void NotifySyncInventoryData(ResultModifyContainer data)
	{
		recentModify = data;
		foreach (PanelBase panel in new List<PanelBase>(panels.Values))
			if (panel != null && panel.gameObject.activeSelf)
				panel.OnSyncInventoryData(data);
	}

	/// <summary>The inventory changes of the latest answer that had some.</summary>
	public ResultModifyContainer GetRecentModify()
	{
		return recentModify;
	}

	// ---- popups ----

	public CommonPopup Popup(string name)
	{
		return Popup<CommonPopup>(name);
	}

	/// <summary>The popup of that name in this scene, made the first time it is asked for.</summary>
	public T Popup<T>(string name) where T : Component
	{
		GameObject go;
		if (!popupObjects.TryGetValue(name, out go) || go == null)
		{
			GameObject prefab = (GameObject)Resources.Load("Popups/" + name);
			prefab.SetActive(false);
			go = NGUITools.AddChild(gameObject, prefab);
			go.name = name;
			Type type;
			go.GetComponent(popups.TryGetValue(name, out type) ? type : typeof(T));
			popupObjects[name] = go;
		}
		return go.GetComponent<T>();
	}

	public void RemovePopup(string name)
	{
		GameObject go;
		if (popupObjects.TryGetValue(name, out go))
		{
			popupObjects.Remove(name);
			if (go != null)
				Destroy(go);
		}
	}

	public void ShowMessage(string message)
	{
		Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message);
	}

	public static void ShowAlert(string message)
	{
		Instance.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, message);
	}

	/// <summary>
	/// The popup that sells the money the player lacks: NEP for real money, tune and essence for
	/// NEP.
	/// </summary>
	public void PopupChargeMoney(MoneyType type, Action okAction = null, Action cancelAction = null)
	{
		if (type == MoneyType.NEP)
		{
			Popup<NepPopup>("NepPopup").ShopPopup(null, okAction, cancelAction);
			return;
		}
		if (type != MoneyType.TUNE && type != MoneyType.ESSENCE)
			return;
		MoneyPopup popup = Popup<MoneyPopup>("MoneyPopup_" + type);
		popup.chargeType = type;
		if (startedMoneyPopups.Add(popup))
			StartCoroutine(OpenMoneyPopup(popup, okAction, cancelAction));
		else
			popup.ShopPopup(null, okAction, cancelAction);
	}

	readonly HashSet<MoneyPopup> startedMoneyPopups = new HashSet<MoneyPopup>();

	/// <summary>
	/// A new money popup opens its shop itself when it starts (later openings ask it again); the
	/// actions are given after. Money already full gets the popup's message and no popup.
	/// </summary>
	IEnumerator OpenMoneyPopup(MoneyPopup popup, Action okAction, Action cancelAction)
	{
		popup.gameObject.SetActive(true);
		yield return null;
		if (SessionUtil.FindPlayer().HasFullMoney(popup.chargeType))
			popup.Hide();
		popup.okAction = okAction;
		popup.cancelAction = cancelAction;
	}

	/// <summary>A popup with the localized message of an error the caller did not handle.</summary>
	public static void ProcessApiError(int code, string message)
	{
		Debug.LogWarning("API error " + code + ": " + message);
		if (Instance == null)
			return;
		Instance.EnableClick(true);
		Instance.LoadingIndicator(false);
		Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.IsNullOrEmpty(message) ? "SERVER_ERROR" : message);
	}

	// ---- clicks and indicators ----

	/// <summary>Lets clicks through or blocks them, after the delay in seconds.</summary>
	public void EnableClick(bool enable, float delay = 0f)
	{
		CancelInvoke("AllowClicks");
		CancelInvoke("BlockClicks");
		if (delay > 0f)
			Invoke(enable ? "AllowClicks" : "BlockClicks", delay);
		else
			ClickBlocker.SetActive(!enable);
	}

	void AllowClicks() { ClickBlocker.SetActive(false); }
	void BlockClicks() { ClickBlocker.SetActive(true); }

	public void LoadingIndicator(bool show)
	{
		if (show)
			Popup("LoadingPopup").Show();
		else
			Popup("LoadingPopup").Hide();
	}

	/// <summary>The phone's own busy indicator.</summary>
	public void OSActivityIndicator(bool show)
	{
		ActivityIndicator.SetActive(show);
	}

	/// <summary>The first screen of a scene has loaded: the loading popup goes and clicks come back.</summary>
	public void LoadComplete()
	{
		LoadingIndicator(false);
		EnableClick(true);
	}

	public void OpenMarketLink()
	{
		Application.OpenURL("market://details?id=" + Zenrilin.Support.Constant.packageName);
	}

	// ---- inventory ----

	public IEnumerator LoadInventory()
	{
		return InventoryData.Load(Popup("LoadingPopup"));
	}

	public void LoadInventoryObject()
	{
		StartCoroutine(LoadInventory());
	}

	// ---- smart advice ----

	public bool SmartAdviceOnEnter()
	{
		return ShowAdvice(a => a.CheckCondition(Application.loadedLevelName, CheckPoint.ENTER));
	}

	public bool SmartAdviceOnLeave(StageStartParam param)
	{
		return ShowAdvice(a => a.CheckCondition(Application.loadedLevelName, CheckPoint.ENTER, null, param));
	}

	public bool SmartAdviceOnCombatResult(CombatResult result)
	{
		return ShowAdvice(a => a.CheckCondition(Application.loadedLevelName, CheckPoint.CLEAR, result));
	}

	public bool SmartAdviceOnAny(CheckPoint checkPoint)
	{
		return ShowAdvice(a => a.CheckCondition(Application.loadedLevelName, checkPoint));
	}

	/// <summary>
	/// Shows the first advice whose conditions hold; closing it calls the close handlers. False
	/// when none holds.
	/// </summary>
	bool ShowAdvice(Predicate<SmartAdvice> holds)
	{
		SmartAdvice advice = smartAdvices.Find(holds);
		if (advice == null)
			return false;
		Action close = () =>
		{
			if (onCloseSmartAdviceGameObject != null)
				onCloseSmartAdviceGameObject(advice);
			if (onCloseSmartAdviceEvent != null)
				onCloseSmartAdviceEvent(advice);
		};
		Popup("SmartAdvicePopup").Show(CommonPopup.ButtonType.OK, advice.descriptionLocalizeKey, close);
		return true;
	}
}
