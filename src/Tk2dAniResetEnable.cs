/*
 * Restarts every tk2dSpriteAnimator on this object from frame 0 whenever the object is enabled.
 */
using UnityEngine;

public class Tk2dAniResetEnable : MonoBehaviour {

    void OnEnable()
    {
        foreach (tk2dSpriteAnimator animator in GetComponents<tk2dSpriteAnimator>())
        {
            animator.PlayFromFrame(0);
        }
        
    }
}
