namespace Zenrilin.Model
{
	/// <summary>
	/// A skill grade.
	/// </summary>
	public enum SkillGrade
	{
		B,
		A,
		S
	}
}
