using UnityEngine;

/// <summary>
/// Plays a skill's effect clip on its sprite animator, and removes the effect when it ends.
/// </summary>
public class SkillAnimator : MonoBehaviour
{
	public tk2dSpriteAnimator animator;

	public void PlayAnimationClip(string clipName)
	{
		animator.AnimationCompleted = (a, c) => Destroy(gameObject);
		animator.Play(clipName);
	}
}
