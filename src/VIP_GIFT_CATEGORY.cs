/// <summary>
/// How a VIP gift is given: once, daily, or always.
/// </summary>
public enum VIP_GIFT_CATEGORY
{
	NONE,
	ONETIME_ITEM,
	ONETIME_COUNT,
	PERIOD_DAILY_ITEM,
	PERIOD_DAILY_COUNT,
	PASSIVE
}
