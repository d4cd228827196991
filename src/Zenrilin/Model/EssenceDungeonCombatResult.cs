namespace Zenrilin.Model
{
	/// <summary>
	/// This is the result of an essence dungeon run. playNum ties it to the matching
	/// EssenceDungeonStartResult.
	/// </summary>
	public class EssenceDungeonCombatResult
	{
		public long playNum;
		public short level;
		public int score;
		/// <summary>
		/// cs travels with the result.
		/// </summary>
		public string cs;
		
		/// <summary>
		/// 클리어 시간(초)
		/// </summary>
		public double playTime;
		
		/// <summary>
		/// 출현 패드 수
		/// </summary>
		public int appearPadCount;
		
		/// <summary>
		/// 클리어한 패드 수
		/// </summary>
		public int successPadCount;
		
		/// <summary>
		/// 최대 콤보 수
		/// </summary>
		public int maxCombo;
		
		/// <summary>
		/// 미션실패한 횟수
		/// </summary>
		public int failCount;
		
		/// <summary>
		/// 공격 패드 누적 치료 수
		/// </summary>
		public int attackPadCount;
		
		/// <summary>
		/// 방어 패드 누적 치료 수
		/// </summary>
		public int defencePadCount;
		
		/// <summary>
		/// 동시 조작 패드 누적 발동 수
		/// </summary>
		public int multiTouchPadCount;
		
		/// <summary>
		/// 절단 패드 누적 발동 수
		/// </summary>
		public int slicePadCount;
		
		/// <summary>
		/// 패드별 평균 공략 시간(초)
		/// </summary>
		public double averagePadClearTime;
	}
}
