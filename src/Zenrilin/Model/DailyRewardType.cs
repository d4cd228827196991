namespace Zenrilin.Model
{
	/// <summary>
	/// The day's login reward state (also named RewardType).
	/// </summary>
	public enum DailyRewardType
	{
		START,
		ALREADY_TODAY_REWARDED,
		BREAK_CONTINUE_ATTEND
	}
}
