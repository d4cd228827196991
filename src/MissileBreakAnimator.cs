/*
 * Plays the EssenceMissileBreak sprite clip from frame 0 on its own object and turns the object
 * toward the object tagged 3DCamera every frame. When the clip completes, the handler detaches
 * itself and hides the object. Pause and Resume forward to the same tk2d animator.
 */
using UnityEngine;


public class MissileBreakAnimator : MonoBehaviour
{
  public MissileBreakAnimator()
  {
  }

  void Update()
  {
    gameObject.transform.LookAt(GameObject.FindWithTag("3DCamera").transform.position);
  }

  public void Play()
  {
    gameObject.SetActive(true);
    gameObject.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("EssenceMissileBreak", 0);

    if (gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != this.AnimationEnd)
    {
      gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AnimationEnd;
    }
  }

  public void AnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
  {
    // The callback is removed before hiding, so the next Play attaches it again.
    gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
    gameObject.SetActive(false);
  }
  public void Pause()
  {
    gameObject.GetComponent<tk2dSpriteAnimator>().Pause();
  }

  public void Resume()
  {
    gameObject.GetComponent<tk2dSpriteAnimator>().Resume();
  }
}
