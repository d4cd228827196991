/// <summary>
/// A skill's activation kind; skills of the same kind next to each other chain.
/// </summary>
public enum SkillActivateType
{
	NONE
}
