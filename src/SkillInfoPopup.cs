/*
 * Fills one skill popup from either a combat skill or a worker skill, then opens it with only an
 * OK button.
 */
using Zenrilin.Model;

/// <summary>
/// A skill's name, description, combo points and cool time.
/// </summary>
public class SkillInfoPopup : CommonPopup
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel pointLabel;
	public UILabel coolTimeLabel;
	public UISprite icon;

	public void Show(CombatSkill skill)
	{
		icon.spriteName = SpriteName.CombatSkillIcon(skill);
		nameLabel.text = skill.skillName;
		descriptionLabel.text = skill.skillCommonDescription;
		pointLabel.text = skill.requireComboCount.ToString();
		// N1 gives one decimal, so 2.25 shows as 2.3 or 2.2 depending on rounding.
		coolTimeLabel.text = skill.coolTime.ToString("N1");
		Show(ButtonType.OK, string.Empty);
	}

	public void Show(WorkerSkill skill)
	{
		icon.spriteName = SpriteName.WorkerSkillIcon(skill);
		nameLabel.text = skill.skillName;
		descriptionLabel.text = skill.skillDescription;
		// Worker skills have no points or cool time, so these labels are blanked. Otherwise text
		// from an earlier combat skill would stay on screen.
		pointLabel.text = string.Empty;
		coolTimeLabel.text = string.Empty;
		Show(ButtonType.OK, string.Empty);
	}
}
