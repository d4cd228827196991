/*
 * Fills two linked dropdowns, one for the theme and one for that theme's stages. Parallel number
 * lists map each entry back to its theme or stage number. Choosing a theme rebuilds the stage
 * list. OK reads both selections by index and passes a display name and the two numbers to the
 * caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// Picks a theme and one of its stages as a filter; OK hands the filter's name, theme and stage
/// to the caller. Theme 0 (offered when includeAll is set) and stage 0 mean every one.
/// </summary>
public class StageSelectPopup : CommonPopup
{
	public UIPopupList themeSelect;
	public UIPopupList stageSelect;

	List<Theme> themes;
	/// <summary>
	/// Index i holds the number for themeSelect.items[i]; with includeAll, index 0 holds 0.
	/// </summary>
	List<short> themeNums = new List<short>();
	/// <summary>
	/// Kept parallel to stageSelect.items; index 0 is always 0, meaning every stage.
	/// </summary>
	List<short> stageNums = new List<short>();
	Action<string, short, short> onSelect;

	public static string GetFilterName(List<Theme> themes, int themeNum, int stageNum)
	{
		// A number not in the list, such as 0, or a null list gives the all-themes name.
		Theme theme = themes == null ? null : themes.Find(t => t.themeNum == themeNum);
		if (theme == null)
			return Localization.Localize("ALL_THEME");
		if (stageNum == 0)
			return theme.themeName + " " + Localization.Localize("ALL_STAGE");
		return theme.themeName + " " + stageNum;
	}

	public void Show(List<Theme> themes, Action<string, short, short> onSelect)
	{
		Show(themes, onSelect, false);
	}

	/// <summary>Loads the theme list first.</summary>
	public void Show(Action<string, short, short> onSelect, bool includeAll)
	{
		Show();
		StartCoroutine(ApiRequestFactory.GetThemeList().Send<List<Theme>>(l => Show(l, onSelect, includeAll)));
	}

	void Show(List<Theme> themes, Action<string, short, short> onSelect, bool includeAll)
	{
		this.themes = themes;
		this.onSelect = onSelect;
		themeNums.Clear();
		themeSelect.items.Clear();
		if (includeAll)
		{
			themeNums.Add(0);
			themeSelect.items.Add(GetFilterName(themes, 0, 0));
		}
		if (themes != null)
		{
			foreach (Theme theme in themes)
			{
				themeNums.Add((short)theme.themeNum);
				themeSelect.items.Add(theme.themeName);
			}
		}
		themeSelect.onSelectionChange = OnSelectTheme;
		// With no themes the selection is empty, so SelectedTheme gets index -1 and only the
		// every-stage entry is listed.
		themeSelect.selection = themeSelect.items.Count > 0 ? themeSelect.items[0] : "";
		OnSelectTheme(themeSelect.selection);
		Show(OnSelectOk, null);
	}

	/// <summary>The stages of the chosen theme, after "every stage".</summary>
	void OnSelectTheme(string item)
	{
		stageNums.Clear();
		stageSelect.items.Clear();
		stageNums.Add(0);
		stageSelect.items.Add(Localization.Localize("ALL_STAGE"));
		Theme theme = SelectedTheme();
		if (theme != null && theme.stageInfos != null)
		{
			foreach (StageEnableInfo stage in theme.stageInfos)
			{
				stageNums.Add(stage.stageNum);
				stageSelect.items.Add(stage.stageNum.ToString());
			}
		}
		// Each theme change resets the stage choice to every stage.
		stageSelect.selection = stageSelect.items[0];
	}

	Theme SelectedTheme()
	{
		int index = themeSelect.items.IndexOf(themeSelect.selection);
		// Index -1 or the 0 entry means no single theme, so no stages are listed.
		if (index < 0 || themeNums[index] == 0 || themes == null)
			return null;
		return themes.Find(t => t.themeNum == themeNums[index]);
	}

	void OnSelectOk()
	{
		int themeIndex = themeSelect.items.IndexOf(themeSelect.selection);
		int stageIndex = stageSelect.items.IndexOf(stageSelect.selection);
		short themeNum = themeIndex < 0 ? (short)0 : themeNums[themeIndex];
		// Theme 0 forces stage 0. For example, picking theme 3 and stage "2" calls onSelect with
		// the theme's name plus " 2", then 3 and 2.
		short stageNum = stageIndex < 0 || themeNum == 0 ? (short)0 : stageNums[stageIndex];
		if (onSelect != null)
			onSelect(GetFilterName(themes, themeNum, stageNum), themeNum, stageNum);
	}
}
