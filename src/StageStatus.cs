/// <summary>
/// The step a fight is at; CombatPlayManager.Update runs the step of the current status.
/// </summary>
public enum StageStatus
{
	NONE,
	LOADING,
	INIT_STAGE,
	THROW_BAIT,
	INIT_ENEMY,
	PHASE,
	PHASE_END_WAIT,
	PHASE_CHANGE,
	SHOW_SKILL_EFFECT,
	DEFEAT_MONSTER,
	NEXT_ENEMY,
	NEXT_ENEMY_WAIT,
	FINISH,
	FAIL,
	FAIL_WAIT,
	RETRY_WAIT,
	PAUSE,
	RESUME_WAIT_COUNTDOWN,
	TUTORIAL
}
