using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// One monster's details (through its MonsterItem). For the player's own monsters the buttons
/// lock, unlock and sell it. Shown with Options from a screen that took its own history entry
/// out (PopupMode, parameter naming that screen): closing puts the screen back, goes back to it
/// with "fromMonsterInfoPanel", and then runs CloseAction.
/// </summary>
public class MonsterInfoPanel : PanelBase
{
	public class Options
	{
		public bool PopupMode;
		public string parameter;
		public Action CloseAction;
	}

	public MonsterItem MonsterItem;
	public GameObject ButtonPanel;
	public GameObject LockButton;
	public UICheckbox LockCheckBox;
	public UIImageButton SellButton;
	public UITable table;

	Monster monster;
	Options options = new Options();

	public Monster Monster
	{
		get { return monster; }
		set
		{
			monster = value;
			MonsterItem.Monster = value;
		}
	}

	public override void Show(params object[] param)
	{
		Monster = param.Length > 0 ? param[0] as Monster : null;
		options = param.Length > 1 && param[1] is Options ? (Options)param[1] : new Options();

		bool own = monster != null && InventoryData.Inventory != null
			&& InventoryData.Inventory.monsters.Exists(m => m.playerMonsterNum == monster.playerMonsterNum);
		ButtonPanel.SetActive(own);
		LockButton.SetActive(own);
		LockCheckBox.isChecked = own && monster.lockSell == 1;
		SellButton.gameObject.SetActive(own);
		table.gameObject.SetActive(true);
		base.Show(param);
	}

	void OnClickLock()
	{
		long[] monsterNums = { monster.playerMonsterNum };
		bool locking = monster.lockSell == 0;
		StartCoroutine((locking ? ApiRequestFactory.CardLock(monsterNums) : ApiRequestFactory.CardUnlock(monsterNums)).Send<object>(null));
		monster.lockSell = locking ? 1 : 0;
		LockCheckBox.isChecked = locking;
	}

	void OnClickSell()
	{
		if (monster.lockSell == 1)
		{
			SceneManager.ShowMessage("LOCKED_MONSTER");
			return;
		}
		SceneManager.InventoryData.SellMonster(monster, r => Close());
	}

	void OnClickClose()
	{
		Close();
	}

	public override void OnBackButtonPressed()
	{
		Close();
	}

	void Close()
	{
		Action closeAction = options.CloseAction;
		if (options.PopupMode && !string.IsNullOrEmpty(options.parameter))
		{
			SceneManager.RemoveHistory();
			SceneManager.InsertHistory(options.parameter);
		}
		SceneManager.GoBack(options.parameter != null ? "fromMonsterInfoPanel" : null);
		if (closeAction != null)
			closeAction();
	}
}
