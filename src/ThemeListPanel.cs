using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The themes ("theme"): one row a theme of GetThemeList, named "theme" and its number; a tap
/// opens its stage list. Opened for the tower ("tower"), it goes on to the tower of the theme
/// that holds one; opened in the tutorial ("tutorial"), the theme step of the tutorial plays.
/// </summary>
public class ThemeListPanel : PanelBase
{
	public UIGrid grid;
	public GameObject itemPrefab;

	List<Theme> themes;

	public override void Show(params object[] param)
	{
		base.Show(param);
		StartCoroutine(Load(param.Length > 0 && param[0] as string == "tower"));
		// In the tutorial the theme step plays over the list.
		if (param.Length > 0 && param[0] as string == "tutorial")
		{
			GameObject tutorial = NGUITools.AddChild(transform.parent.gameObject, Resources.Load<GameObject>("Tutorial/Tutorial_04_Theme"));
			tutorial.GetComponent<Tutorial>().Play();
		}
	}

	IEnumerator Load(bool tower)
	{
		yield return SceneManager.Popup("LoadingPopup").ShowProgress<List<Theme>>(ApiRequestFactory.GetThemeList(), r => themes = r);
		if (themes == null)
			yield break;

		Theme withTower = themes.Find(t => t.hole != null);
		if (tower && withTower != null)
		{
			SceneManager.GoToScene("loading", withTower.hole);
			yield break;
		}

		foreach (Transform child in grid.transform)
			Destroy(child.gameObject);
		foreach (Theme theme in themes)
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.name = "theme" + theme.themeNum;
			row.SetActive(true);
			row.GetComponentInChildren<UILabel>().text = theme.themeName;
			UIButtonMessage button = row.GetComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnClickTheme";
		}
		grid.Reposition();
	}

	/// <summary>A theme's row.</summary>
	void OnClickTheme(GameObject row)
	{
		Theme theme = themes.Find(t => "theme" + t.themeNum == row.name);
		if (theme != null)
			SceneManager.GoToScene("stage", theme);
	}
}
