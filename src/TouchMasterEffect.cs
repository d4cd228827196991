using UnityEngine;

public class TouchMasterEffect :  MonoBehaviour
{
    public tk2dSpriteAnimator animator;

    // Use this for initialization
    void Start ()
    {
        // Play is called every frame. When the clip completes, the object is hidden rather than
        // destroyed.
        animator.AnimationCompleted = AnimationEnd;
    }

    // Update is called once per frame
    void Update ()
    {
        animator.Play( );
    }

    public void AnimationEnd (tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
    {
        animator.gameObject.SetActive(false);
    }
}
