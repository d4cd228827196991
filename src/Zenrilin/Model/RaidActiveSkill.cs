namespace Zenrilin.Model
{
	/// <summary>
	/// 조우의2 액티브 스킬
	/// </summary>
	public class RaidActiveSkill
	{
		/// <summary>
		/// 액티브스킬 번호
		/// </summary>
		public int activeSkillNum;
		
		/// <summary>
		/// 조우의2 진행상황 번호
		/// </summary>
		public int raidStatusNum;
		
		/// <summary>
		/// 스킬 상태(-1 이면 활성화 하지 않음)
		/// </summary>
		public int skillStatus;
		
		/// <summary>
		/// 스킬 번호
		/// </summary>
		public int skillNum;
		
		/// <summary>
		/// 스킬 남은 시간 (밀리세컨드단위의 timestamp 값)
		/// </summary>
		public long leftTime;
		
		/// <summary>
		/// 스킬 남은 시간 (초단위)
		/// </summary>
		public long leftSeconds;
	}
}
