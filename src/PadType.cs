/// <summary>
/// A pad kind; a special pad id from the data is its value.
/// </summary>
public enum PadType
{
	NORMAL = 0,
	SLICE = 1,
	MULTI_TOUCH = 2,
	LONG_TOUCH = 3,
	MOVING = 4,
	RANDOM = 5,
	AMOEBA_CORE = 6,
	AMOEBA_PIECE = 7,
	COUNTER_DEFENCE = 8
}
