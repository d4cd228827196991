/*
 * Holds a stage's identifiers, score, checkSum and a per-turn array of boolean results.
 */
namespace Zenrilin.Model
{
	public class StageEndParameter
	{
		public short themeNum;
		public short stageNum;
		public long stagePlayNum;
		public bool[] turnResults;
		public string checkSum;
		public int score;
		
		public StageEndParameter()
		{
		}
	}
}
