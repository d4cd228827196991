/*
 * Carries the same combat outcome fields as CombatCalculateForm, but theme, stage and every pad
 * count are narrowed to short; RaidCombatResult embeds it.
 */
namespace Zenrilin.Model
{
	public class CombatResultForApi
	{
		public short themeNum;
		public short stageNum;
		public long stagePlayNum;
		public int score;
		public double clearTime;
		public short appearPadCount;
		public short successPadCount;
		public short maxCombo;
		public short failCount;
		public short attackPadCount;
		public short defencePadCount;
		public short multiTouchPadCount;
		public short slicePadCount;
		public double averagePadClearTime;
		public string cs;
	}
}
