namespace Zenrilin.Model
{
	/// <summary>
	/// A monster grade, rising with the value; NONE when unset.
	/// </summary>
	public enum MonsterGrade
	{
		NONE,
		D,
		B,
		A,
		S,
		HERO
	}
}
