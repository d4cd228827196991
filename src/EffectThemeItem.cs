using Zenrilin.Model;

/// <summary>
/// One row of a bait's themes and stages: the theme's name and the stages where it works.
/// </summary>
public class EffectThemeItem : ListViewItem<EffectThemeItem>
{
	public UILabel themeLabel;
	public UILabel stagesLabel;

	ThemeStageInfo effectTheme;

	public ThemeStageInfo EffectTheme
	{
		get { return effectTheme; }
		set
		{
			effectTheme = value;
			themeLabel.text = value.themeName;
			stagesLabel.text = value.allStageEffect || value.stageNums == null ? Localization.Localize("ALL_STAGE") : string.Join(", ", value.stageNums);
		}
	}
}
