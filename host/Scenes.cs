using System;
using System.Collections.Generic;
using com.unity3d.player;
using UnityEngine;
using Zenrilin.Support;

namespace Host
{
	/// <summary>
	/// The scene builders: for each Unity scene the code loads, the game's root objects that the
	/// scene held (what the scene's own panels and fields hold comes as blank placeholders). The
	/// host and the tests load scenes through these.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Points the game at the server: the login host the code names (Constant.ApiHost) becomes
		/// the server stand-in's address, and the phone's signed-in account is set.
		/// </summary>
		public static void Setup(string serverHost, string account, string dataDir)
		{
			if (dataDir != null)
				PlayerLoop.dataPath = dataDir;
			Constant.ApiHost = serverHost;
			PhoneActivity.account = account;
			Register();
		}

		public static void Register()
		{
			PlayerLoop.RegisterScene("login", () => Shell());
			PlayerLoop.RegisterScene("main", () => Main(Shell()));
			PlayerLoop.RegisterScene("loading", () => Shell());
		}

		/// <summary>The home screen's panel, with the rows of labels its buttons index.</summary>
		static void Main(GameObject manager)
		{
			MainPanel main = Child<MainPanel>(manager, "UIPanel");
			main.gameObject.SetActive(false);
			main.buttonGroup = new MainPanel.ButtonGroup();
			main.buttonGroup.raid = Child<MainButton>(main.gameObject, "raid");
			main.buttonGroup.raid.titleLabels = Children<UILabel>(main.buttonGroup.raid.gameObject, "title", 4);
			main.monsterDeckInfo = new MainPanel.MonsterDeckInfo();
			main.monsterDeckInfo.monsters = DeckSlots(main.gameObject, "deckSlot", 3).ToArray();
		}

		/// <summary>A deck's card slots, numbered from 1.</summary>
		static List<MonsterItem> DeckSlots(GameObject parent, string name, int count)
		{
			List<MonsterItem> slots = Children<MonsterItem>(parent, name, count);
			for (int i = 0; i < count; i++)
				slots[i].slotNumber = i + 1;
			return slots;
		}

		/// <summary>A blank child of the scene carrying that component.</summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			return PlayerLoop.MakePlaceholder(parent, name).GetComponent<T>();
		}

		static List<T> Children<T>(GameObject parent, string name, int count) where T : Component
		{
			var list = new List<T>();
			for (int i = 0; i < count; i++)
				list.Add(Child<T>(parent, name + i));
			return list;
		}

		/// <summary>What every scene holds: the SceneManager with its InventoryData and LoginManager, and the IAPobject.</summary>
		static GameObject Shell()
		{
			var iap = new GameObject("IAPobject");
			iap.AddComponent<IAPobject>();
			var manager = new GameObject("SceneManager");
			manager.AddComponent<SceneManager>();
			manager.AddComponent<InventoryData>();
			manager.AddComponent<LoginManager>();
			return manager;
		}
	}
}
