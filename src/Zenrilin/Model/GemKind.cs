namespace Zenrilin.Model
{
	/// <summary>
	/// The kinds of a skill gem, compared with Gem.gemKind (a number): 9 cuts the cool time and 10
	/// the combo points a skill needs.
	/// </summary>
	public static class GemKind
	{
		public const int GEM_DAMAGE_PERCENT = 7;
		public const int GEM_BUFF_DURATION = 8;
		public const int GEM_COOL_TIME = 9;
		public const int GEM_REQUIRE_COMBO_COUNT = 10;
	}
}
