/// <summary>
/// Whether a pad takes a touch now.
/// </summary>
public enum PadStatus
{
	NONE,
	POSSIBLE_TOUCH_DELAY,
	IMPOSSIBLE_TOUCH_DELAY
}
