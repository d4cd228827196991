using System.Collections.Generic;
using Zenrilin.Model;

/// <summary>
/// Where a monster comes up: each theme and its stages, from the monster book.
/// </summary>
public class MonsterGenPosPopup : CommonPopup
{
	public UILabel nameLabel;
	public UILabel positionsLabel;

	public void Show(MonsterCollectionData monster)
	{
		nameLabel.text = monster.monsterName;
		var lines = new List<string>();
		if (monster.appearThemes != null)
			foreach (ThemeStageInfo theme in monster.appearThemes)
				lines.Add(theme.themeName + " " + (theme.allStageEffect || theme.stageNums == null ? Localization.Localize("ALL_STAGE") : string.Join(", ", theme.stageNums)));
		positionsLabel.text = lines.Count == 0 ? Localization.Localize("NO_GEN_POSITION") : string.Join("\n", lines);
		Show(ButtonType.OK, string.Empty);
	}
}
