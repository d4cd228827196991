namespace Zenrilin.Model
{
	/// <summary>
	/// The raid boss HP band shown in the lobby, in the order of the reward table's columns
	/// (RaidRewardPanel): OVER killed, HALF at most half left, ON above half; DEFAULT none of them.
	/// </summary>
	public enum RaidVerticalIndex
	{
		OVER,
		HALF,
		ON,
		DEFAULT
	}
}
