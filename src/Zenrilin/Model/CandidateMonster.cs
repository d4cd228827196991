namespace Zenrilin.Model
{
	/// <summary>
	/// A monster number paired with whether it is collected.
	/// </summary>
	public class CandidateMonster
	{
		/// <summary>
		/// 몬스터 번호
		/// </summary>
		public int monsterNum {
			get;
			set;
		}
		
		/// <summary>
		/// 몬스터 등록 여부(도감 등록)
		/// </summary>
		public bool collected {
			get;
			set;
		}

		public CandidateMonster()
		{
		}

	}
}
