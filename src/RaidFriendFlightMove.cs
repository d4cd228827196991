/*
 * Drives a friend's flight and fall: the fall tweens sit disabled until FlightTweenEnd starts
 * them, and FlightFallDownEnd hides the object and rewinds everything.
 */
using UnityEngine;

public class RaidFriendFlightMove : MonoBehaviour
{
    public UILabel nameLabel;

    public TweenPosition fallPosTween;
    public TweenScale fallScaleTween;
    public TweenRotation fallRotationTween;

    public ParticleSystem particle;

    /// <summary>
    /// Rewinding and disabling here means each enable begins with the fall not yet playing.
    /// </summary>
    void OnEnable()
    {
        fallPosTween.Reset();
        fallPosTween.enabled = false;
        fallScaleTween.Reset();
        fallScaleTween.enabled = false;
        fallRotationTween.Reset();
        fallRotationTween.enabled = false;
    }

    public void SetName(int lv, string name)
    {
        // Level 12 and name x give Lv12 [x].
        nameLabel.text = "Lv"+lv+" ["+name + "]";
    }

    void FlightTweenEnd()
    {
        fallPosTween.enabled = true;
        fallScaleTween.enabled = true;
        fallRotationTween.enabled = true;
        particle.Stop();
    }

    void FlightFallDownEnd()
    {
        gameObject.SetActive(false);
        fallPosTween.Reset();
        fallScaleTween.Reset();
        fallRotationTween.Reset();
        // Puts the tweened objects back at the world origin and unit scale so the next flight
        // starts from the same place.
        fallPosTween.gameObject.transform.position = new Vector3(0, 0, 0);
        fallScaleTween.gameObject.transform.localScale = new Vector3(1, 1, 1);
        particle.Play();
    }
}
