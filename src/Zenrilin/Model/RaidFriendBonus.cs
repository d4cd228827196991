namespace Zenrilin.Model
{
	/// <summary>
	/// 라이드 서포터 보상 보정치
	/// </summary>
	public class RaidFriendBonus
	{
		/// <summary>
		/// 데미지 보정 배율
		/// </summary>
		public double addAttackPower;

		/// <summary>
		/// HP 보정 배율
		/// </summary>
		public double addHp;
	}
}
