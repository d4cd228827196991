namespace Zenrilin.Model
{
	/// <summary>
	/// The day's login reward state (also named RewardType): the first day of a run, a day
	/// that continues it, a day after a break, or a day already taken.
	/// </summary>
	public enum DailyRewardType
	{
		START,
		CONTINUE_ATTEND,
		ALREADY_TODAY_REWARDED,
		BREAK_CONTINUE_ATTEND
	}
}
