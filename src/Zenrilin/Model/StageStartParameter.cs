/*
 * Holds theme, stage, bait and deck numbers, hard mode, four boost flags, autoCombat, the previous
 * play number and vip.
 */
namespace Zenrilin.Model
{
	public class StageStartParameter
	{
		public  short themeNum;
		public short stageNum;
		public short baitNum;
		public short combatDeckNum;
		public bool hard;
		public bool power;
		public bool hp;
		public bool shield;
		public bool time;
		public int autoCombat;
		public long prevStagePlayNum;
		public int vip;
		
		public StageStartParameter()
		{
		}
	}
}
