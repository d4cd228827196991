namespace Zenrilin.Model
{
	/// <summary>
	/// Rarity, rising with the value: the max level is value x 10 + 10. Zero is unset; UNKNOWN is a rarity the data lacks. B, the first valuable rarity, is R3.
	/// </summary>
	public enum MonsterRarity
	{
		Zero = 0,
		R1 = 1,
		R2 = 2,
		R3 = 3,
		R4 = 4,
		R5 = 5,
		UNKNOWN = 99,
		B = R3
	}
}
