/*
 * Plain field container for one stage combat's outcome: identifiers, score, clear time, combo,
 * failures and per-kind pad counts, all counts held as int.
 */
namespace Zenrilin.Model
{
	public class CombatCalculateForm
	{
		public int themeNum;
		public int stageNum;
		public long stagePlayNum;
		public int score;
		public double clearTime;
		public int appearPadCount;
		public int successPadCount;
		public int maxCombo;
		public int failCount;
		public int attackPadCount;
		public int defencePadCount;
		public int multiTouchPadCount;
		public int slicePadCount;
		public double averagePadClearTime;
		public string cs;
	}
}
