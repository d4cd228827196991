namespace Zenrilin.Model
{
	/// <summary>
	/// 플레이어 전투 기록
	/// </summary>
	public class PlayerCombatRecord
	{
		/// <summary>
		/// 스테이지 번호
		/// </summary>
		public short stageNum;
		
		/// <summary>
		/// 플레이어 번호
		/// </summary>
		public int playerNum;
		
		/// <summary>
		/// 점수
		/// </summary>
		public int score;
	}
}
