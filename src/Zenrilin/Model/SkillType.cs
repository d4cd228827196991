namespace Zenrilin.Model
{
	/// <summary>
	/// A skill kind.
	/// </summary>
	public enum SkillType
	{
		ACTIVE,
		PASSIVE
	}
}
