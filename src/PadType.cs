/// <summary>
/// A pad kind; a special pad id from the data is its value (3 the amoeba, 5 the moving pad, 8 an
/// amoeba piece).
/// </summary>
public enum PadType
{
	NORMAL = 0,
	SLICE = 1,
	MULTI_TOUCH = 2,
	AMOEBA_CORE = 3,
	LONG_TOUCH = 4,
	MOVING = 5,
	RANDOM = 6,
	COUNTER_DEFENCE = 7,
	AMOEBA_PIECE = 8
}
