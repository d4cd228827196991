namespace Zenrilin.Model
{
	/// <summary>
	/// The theme and stage the player has reached, as the last home screen said (Home sets them).
	/// </summary>
	public static class StageProgress
	{
		public static Theme theme;
		public static int themeNum;
		public static short stageNum;
	}
}
