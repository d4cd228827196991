using UnityEngine;

/// <summary>
/// A one-shot effect that destroys its own object when its animation finishes.
/// </summary>
public class BuffIconEffectAnimator : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<tk2dSpriteAnimator>().Play();
        gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AnimationEnd;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        Destroy(transform.gameObject);
    }
}
