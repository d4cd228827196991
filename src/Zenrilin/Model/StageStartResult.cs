using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Server answer on stage start. stagePlayNum must be sent back when the stage ends.
	/// </summary>
	public class StageStartResult
	{
		public long stagePlayNum;

		public bool showDamageTutorial;

		public short damageTurotialAdviceNum;

		public List<Enemy> enemies;

		public bool[] newFlags;
		
		/// <summary>
		/// 전투 시작시 전투 덱에 들어있는 일일 미션 정보
		/// </summary>
		public List<PlayerDailyMission> combatDailyMissions;
		
		/// <summary>
		/// 아이템(보석)
		/// </summary>
		public Gem gem;
		
	}
}
