namespace Zenrilin.Model
{
	/// <summary>
	/// A skill of a worker (lure) monster.
	/// </summary>
	public class WorkerSkill
	{
		public int skillNum;
		public string skillName;
		public string skillDescription;
		public bool ignoreGrade;				// shown without the grade it needs
	}
}
