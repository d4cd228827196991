/*
 * Animates a finger hint that shows either a swipe in one direction or, with no direction, a tap.
 * Play stops and resets the three tweens and starts the fade on each call. It then runs either the
 * scale tween or a position tween with fixed endpoints before showing the object, and TweenEnd
 * hides it again.
 */
using UnityEngine;
using Zenrilin.Model;

public class AutoCombatFinger : MonoBehaviour {

    public TweenScale tweenScale;
    public TweenPosition tweenPos;
    public TweenAlpha tweenAlpha;

    public void Play(Direction? dir) {
        // Disabling all three first stops any animation still running from an earlier call before
        // their values are changed.
        tweenPos.enabled = false;
        tweenScale.enabled = false;
        tweenAlpha.enabled = false;

        // Default start is y = -50, the height the LEFT and RIGHT sweeps also use; null and NONE
        // keep it because they only scale.
        tweenPos.from = new Vector3(0, -50f, 0);
        tweenPos.Reset();
        tweenScale.Reset();

        tweenAlpha.Reset();
        tweenAlpha.Play(true);

        if (dir == null)
        {
            tweenScale.Play(true);
        }
        else
        {
            // UP and DOWN travel along x = 0 between y -100 and 0; LEFT and RIGHT cross at y -50
            // from x 50 to -50, or back.
            switch (dir.Value)
            {
                case Direction.UP:
                    tweenPos.from = new Vector3(0f, -100f, 0);
                    tweenPos.to = new Vector3(0f, 0, 0);
                    tweenPos.Play(true);
                    break;
                case Direction.DOWN:
                    tweenPos.from = new Vector3(0f, 0, 0);
                    tweenPos.to = new Vector3(0f, -100f, 0);
                    tweenPos.Play(true);
                    break;
                case Direction.LEFT:
                    tweenPos.from = new Vector3(50f, -50f, 0);
                    tweenPos.to = new Vector3(-50f, -50f, 0);
                    tweenPos.Play(true);
                    break;
                case Direction.RIGHT:
                    tweenPos.from = new Vector3(-50f, -50f, 0);
                    tweenPos.to = new Vector3(50f, -50f, 0);
                    tweenPos.Play(true);
                    break;
                case Direction.NONE:
                    tweenScale.Play(true);
                    break;
                // Any other value returns before the object is activated, although the fade tween
                // has already been started.
                default:
                    return;
            }
        }

        gameObject.SetActive(true);
    }

    private void TweenEnd() {
        gameObject.SetActive(false);
    }
}
