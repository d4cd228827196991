namespace Zenrilin.Model
{
	/// <summary>
	/// The phase in which a skill can be used.
	/// </summary>
	public enum SkillUsablePhase
	{
		NONE
	}
}
