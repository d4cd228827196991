/*
 * Holds one stage play's identifiers; result starts as three false entries, since new bool arrays
 * default to false.
 */
namespace Zenrilin.Model
{
	public class StageResult
	{
		public bool[] result = new bool[3];
		 public int stageNum;
		 public long stagePlayNum;
		 public int themeNum;
		 public int vip;
		 
		 public StageResult(int themeNum, int stageNum, long stagePlayNum)
		{
			this.themeNum = themeNum;
			this.stageNum = stageNum;
			this.stagePlayNum = stagePlayNum;
		}
		
	}
}
