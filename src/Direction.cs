/// <summary>
/// A swipe direction.
/// </summary>
public enum Direction
{
	NONE,
	UP,
	DOWN,
	LEFT,
	RIGHT
}
