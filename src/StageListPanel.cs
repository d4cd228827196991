using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The stages of a theme ("stage"): one StageListItem row a stage of GetStageList. A tap on an
/// open stage goes to the deck screen to play it; a locked one stays. Back from a fight, the list
/// is loaded anew and a stage the fight opened plays its UnLock.
/// </summary>
public class StageListPanel : PanelBase
{
	public UIGrid grid;
	public GameObject itemPrefab;
	public UILabel themeName;

	Theme theme;
	readonly List<StageListItem> items = new List<StageListItem>();

	public override void Show(params object[] param)
	{
		base.Show(param);
		if (param.Length > 0 && param[0] is Theme)
			theme = (Theme)param[0];
		StartCoroutine(Load());
	}

	public override void Restore(object param)
	{
		base.Restore(param);
		StartCoroutine(Load());
	}

	IEnumerator Load()
	{
		var wasLocked = new HashSet<int>();
		foreach (StageListItem item in items)
			if (!item.Stage.completePrecedeStage)
				wasLocked.Add(item.Stage.stageNum);

		StageListContainer container = null;
		yield return SceneManager.Popup("LoadingPopup").ShowProgress<StageListContainer>(ApiRequestFactory.GetStageList(theme.themeNum), r => container = r);
		if (container == null)
			yield break;

		themeName.text = theme.themeName;
		foreach (StageListItem item in items)
			Destroy(item.gameObject);
		items.Clear();
		foreach (Stage stage in container.stages)
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.name = "stage" + stage.stageNum;
			row.SetActive(true);
			StageListItem item = row.GetComponent<StageListItem>();
			item.ClickAction = OnClickStage;
			bool opened = stage.completePrecedeStage && wasLocked.Contains(stage.stageNum);
			stage.completePrecedeStage &= !opened;
			item.Stage = stage;
			item.Init();
			if (opened)
				StartCoroutine(item.UnLock());
			items.Add(item);
		}
		grid.Reposition();
	}

	void OnClickStage(StageListItem item)
	{
		if (item.Stage.completePrecedeStage)
			SceneManager.GoToScene("CombatDeckSelectPanel", new StageStartParam { stage = item.Stage });
	}
}
