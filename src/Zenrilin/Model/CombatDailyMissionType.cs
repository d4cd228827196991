namespace Zenrilin.Model
{
	/// <summary>
	/// What a combat daily mission counts.
	/// </summary>
	public enum CombatDailyMissionType
	{
		ATTACK_PAD,
		DEFENCE_PAD,
		SLICE_PAD,
		MULTI_TOUCH_PAD,
		MAX_COMBO_COUNT
	}
}
