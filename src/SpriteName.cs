/*
 * Builds UI sprite names from game data by joining a fixed prefix with a number or a lowercased
 * enum name. Numbers are zero-padded to two digits, and a missing theme or skill falls back to a
 * default name.
 */
using Zenrilin.Model;

/// <summary>
/// The sprite names of the UI atlases, by what they show.
/// </summary>
public static class SpriteName
{
	public static string MoneyTypeIcon(MoneyType type)
	{
		// The enum value's name is lowercased, so a value named Gold would give icon_gold.
		return "icon_" + type.ToString().ToLower();
	}

	public static string Theme(Theme theme)
	{
		// A null theme maps to number 0 and gives theme_00. The 00 format pads 7 to theme_07 but
		// leaves 123 as theme_123.
		return string.Format("theme_{0:00}", theme == null ? 0 : theme.themeNum);
	}

	public static string AchievementSpriteName(int num)
	{
		return string.Format("achievement_icon_{0:00}", num);
	}

	public static string CombatSkillIcon(CombatSkill skill)
	{
		// Null gives the same noneSkill sprite here and in WorkerSkillIcon.
		return skill == null ? "noneSkill" : string.Format("skill_icon_{0:00}", skill.skillNum);
	}

	public static string WorkerSkillIcon(WorkerSkill skill)
	{
		return skill == null ? "noneSkill" : string.Format("worker_skill_icon_{0:00}", skill.skillNum);
	}

	public static string GetGemIconSpriteName(Gem gem)
	{
		return GetGemIconSpriteName(gem.gemNum);
	}

	public static string GetGemIconSpriteName(int gemNum)
	{
		return string.Format("gem_icon_{0:00}", gemNum);
	}

	public static string SmallBaitCard(BaitCommon bait)
	{
		return string.Format("bait_icon_{0:00}", bait.baitNum);
	}

	/// <summary>
	/// The small and large card names share the Rarity and Grade helpers and differ only in the s
	/// or l part of the prefix.
	/// </summary>
	public static string SmallMonsterCardFrame(SimpleMonster monster) { return "card_s_frame_" + Rarity(monster); }
	public static string SmallMonsterCardGrade(SimpleMonster monster) { return "icon_card_s_grade_" + Grade(monster); }
	public static string SmallMonsterCardRarity(SimpleMonster monster) { return "icon_card_s_rarity_" + Rarity(monster); }
	public static string LargeMonsterCardFrame(SimpleMonster monster) { return "card_l_frame_" + Rarity(monster); }
	public static string LargeMonsterCardGrade(SimpleMonster monster) { return "icon_card_l_grade_" + Grade(monster); }
	public static string LargeMonsterCardRarity(SimpleMonster monster) { return "icon_card_l_rarity_" + Rarity(monster); }

	static string Rarity(SimpleMonster monster) { return monster.rarity.ToString().ToLower(); }
	static string Grade(SimpleMonster monster) { return monster.monsterGrade.ToString().ToLower(); }
}
