using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>
/// The "gem" screen. INVENTORY lists the player's gems: picked ones are sold or the first picked
/// upgraded with the others, and the gem slots extended. EQUIP shows one monster at a time with its three slots (first, second, skill): a
/// free gem tapped goes into the slot of its kind, a filled slot tapped takes its gem out for the
/// fee of its level. Every change comes back through the inventory sync, which redraws.
/// </summary>
public class GemPanel : PanelBase
{
	public enum GemPanelDisplayMode { INVENTORY, EQUIP }

	public UIGrid gemGrid;
	public GameObject gemPrefab;
	public UILabel slotLabel;
	public UILabel selectedLabel;
	public GameObject inventoryButtons;
	public GameObject equipPanel;
	public MonsterCard monsterCard;
	public GemObject[] monsterSlots;

	GemPanelDisplayMode mode;
	List<Gem> selected = new List<Gem>();
	int monsterIndex;

	public GemPanelDisplayMode Mode { get { return mode; } }

	public override void Show(params object[] param)
	{
		mode = param.Length > 0 && param[0] is GemPanelDisplayMode ? (GemPanelDisplayMode)param[0] : GemPanelDisplayMode.INVENTORY;
		selected.Clear();
		monsterIndex = 0;
		base.Show(param);
		Refresh();
	}

	public override void OnSyncInventoryData(ResultModifyContainer data)
	{
		base.OnSyncInventoryData(data);
		if (gameObject.activeSelf)
			Refresh();
	}

	Monster CurrentMonster
	{
		get
		{
			List<Monster> monsters = InventoryData.Inventory.monsters;
			return monsters == null || monsters.Count == 0 ? null : monsters[monsterIndex % monsters.Count];
		}
	}

	void Refresh()
	{
		Inventory inventory = InventoryData.Inventory;
		Player player = SessionUtil.FindPlayer();
		// The slots used and the gems of each level (Gem.Upgradable) as the gems are now.
		inventory.CalculateGemUsedSlot();
		selected.RemoveAll(g => !inventory.playerGems.Contains(g));

		foreach (Transform child in gemGrid.transform)
			Destroy(child.gameObject);
		foreach (Gem gem in inventory.playerGems)
		{
			// The equip screen offers the free gems only.
			if (mode == GemPanelDisplayMode.EQUIP && gem.IsUsing)
				continue;
			GameObject item = NGUITools.AddChild(gemGrid.gameObject, gemPrefab);
			item.name = "Gem" + gem.playerGemNum;
			item.SetActive(true);
			item.GetComponent<GemObject>().SetGem(gem);
		}
		gemGrid.Reposition();

		slotLabel.text = inventory.gemUsedSlot + "/" + player.gemInventorySlot;
		selectedLabel.text = selected.Count.ToString();
		inventoryButtons.SetActive(mode == GemPanelDisplayMode.INVENTORY);
		equipPanel.SetActive(mode == GemPanelDisplayMode.EQUIP);

		Monster monster = CurrentMonster;
		if (mode == GemPanelDisplayMode.EQUIP && monster != null)
		{
			monsterCard.Monster = monster;
			for (int i = 0; i < monsterSlots.Length; i++)
			{
				object info = monster.GetGemByOrder(i);
				if (info is Gem)
					monsterSlots[i].SetGem((Gem)info, false);
				else
					monsterSlots[i].SetSlot((GemSlotType)info, false);
			}
		}
	}

	/// <summary>A gem of the list, named by its number.</summary>
	void OnClickGem(GameObject item)
	{
		long num = long.Parse(item.name.Substring("Gem".Length));
		Gem gem = InventoryData.Inventory.playerGems.Find(g => g.playerGemNum == num);
		if (gem == null)
			return;

		if (mode == GemPanelDisplayMode.EQUIP)
		{
			Install(gem);
			return;
		}
		// A gem in a monster can't be sold.
		if (gem.IsUsing)
			return;
		if (!selected.Remove(gem))
			selected.Add(gem);
		selectedLabel.text = selected.Count.ToString();
	}

	void OnClickSell()
	{
		if (selected.Count == 0)
		{
			SceneManager.ShowMessage("NO_SELECTED_GEM");
			return;
		}
		long[] nums = selected.ConvertAll(g => g.playerGemNum).ToArray();
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_SELL_GEM", () =>
		{
			SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.SellGem(nums), r =>
			{
				selected.Clear();
				Refresh();
			});
		});
	}

	/// <summary>
	/// The first gem picked goes up a level, fed the others picked (of its level), for the fee of
	/// the level it reaches; it needs enough free gems of its level (Gem.Upgradable).
	/// </summary>
	void OnClickUpgrade()
	{
		if (selected.Count < 2 || !selected[0].Upgradable)
		{
			SceneManager.ShowMessage("NO_SELECTED_GEM");
			return;
		}
		Gem target = selected[0];
		GemFee fee = Gem.gemUpgradeInfo[target.gemLevel + 1];
		Player player = SessionUtil.FindPlayer();
		if (!player.HasMoney(MoneyType.ESSENCE, fee.essence) || !player.HasMoney(MoneyType.NEP, fee.nep))
		{
			SceneManager.PopupChargeMoney(player.HasMoney(MoneyType.ESSENCE, fee.essence) ? MoneyType.NEP : MoneyType.ESSENCE);
			return;
		}
		long[] sources = selected.GetRange(1, selected.Count - 1).ConvertAll(g => g.playerGemNum).ToArray();
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_UPGRADE_GEM", () =>
		{
			SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.UpgradeGem(false, target.playerGemNum, sources), r =>
			{
				selected.Clear();
				Refresh();
			});
		});
	}

	void OnClickExtend()
	{
		SceneManager.InventoryData.ExtendGemInventory(success => Refresh());
	}

	void OnClickPrevMonster()
	{
		int count = InventoryData.Inventory.monsters.Count;
		monsterIndex = count == 0 ? 0 : (monsterIndex + count - 1) % count;
		Refresh();
	}

	void OnClickNextMonster()
	{
		int count = InventoryData.Inventory.monsters.Count;
		monsterIndex = count == 0 ? 0 : (monsterIndex + 1) % count;
		Refresh();
	}

	/// <summary>A skill gem goes in the skill slot, another in the first free of the two others.</summary>
	void Install(Gem gem)
	{
		Monster monster = CurrentMonster;
		if (monster == null)
			return;
		int order = gem.IsSkillGem ? 2 : monster.gemFirst <= 0 ? 0 : 1;
		if (monster.GetGemByOrder(order) is Gem)
		{
			SceneManager.ShowMessage("GEM_SLOT_FULL");
			return;
		}
		SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.GemInstall(order + 1, monster.playerMonsterNum, gem.playerGemNum), r => Refresh());
	}

	/// <summary>A slot of the monster, in the order of monsterSlots.</summary>
	void OnClickSlot(GameObject slot)
	{
		Monster monster = CurrentMonster;
		int order = System.Array.FindIndex(monsterSlots, s => s.gameObject == slot);
		Gem gem = monster == null || order < 0 ? null : monster.GetGemByOrder(order) as Gem;
		if (gem == null)
			return;

		GemFee fee = Gem.gemRemoveInfo[gem.gemLevel];
		MoneyType money = fee.nep > 0 ? MoneyType.NEP : MoneyType.ESSENCE;
		if (!SessionUtil.FindPlayer().HasMoney(money, fee.nep > 0 ? fee.nep : fee.essence))
		{
			SceneManager.PopupChargeMoney(money);
			return;
		}
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_UNINSTALL_GEM", () =>
		{
			SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.GemUninstall(order + 1, monster.playerMonsterNum, gem.playerGemNum), r => Refresh());
		});
	}
}
