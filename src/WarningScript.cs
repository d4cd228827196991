/*
 * Flashes a warning sprite by animating its alpha in Update while play is set. By default alpha
 * fades from 1 to 0 and stops, or jumps back to 1 when looping. After SetWarnSpriteColor with
 * arguments, it fades in from 0 to 1 instead. The Warning overloads and WarningLoop pick a colour
 * and start playback, and StopWarning lets a loop end after its current fade.
 */
using UnityEngine;

public class WarningScript : MonoBehaviour {

    UISprite warningSprite;

    // Use this for initialization
    void Start()
    {
        warningSprite = gameObject.GetComponent<UISprite>();

        warnOrinColor = warningSprite.color;
    }

    bool play = false;

    float decreaseAlphaSpeed = 5f;

    Color warnOrinColor;

    bool warningColorChange = false;

    bool loop = false;

	// Update is called once per frame
	void Update () {
        if (play)
        {
            if (!warningColorChange)
            {
                // At the default speed of 5, a full fade from 1 takes 0.2 seconds.
                warningSprite.alpha -= Time.deltaTime * decreaseAlphaSpeed;
                if (warningSprite.alpha < 0)
                {
                    if (!loop)
                        play = false;
                    else
                        warningSprite.alpha = 1f;
                }
            }
            else
            {
                warningSprite.alpha += Time.deltaTime * decreaseAlphaSpeed;
                if (warningSprite.alpha >= 1)
                    play = false;
            }
        }
    }

    public void Warning()
    {
        if (!warningColorChange)
        {
            warningSprite.color = warnOrinColor;

            warningSprite.alpha = 1f;
        }
        else
        {
            warningSprite.alpha = 0f;
        }

        play = true;
    }

    /// <summary>
    /// Positive values flash green and zero or negative values flash red; alpha is not reset here.
    /// </summary>
    public void Warning(int val)
    {
        if (val > 0)
        {
            warningSprite.color = new Color(0, 1, 0, 1f);
        }
        else
        {
            warningSprite.color = new Color(1, 0, 0, 1f);
        }

        play = true;
    }

    public void WarningInvincibility()
    {
        warningSprite.color = new Color(1, 1, 1, 1f);

        play = true;
    }

    public void WarningPoison()
    {
        warningSprite.color = new Color(0, 1, 0, 1f);

        play = true;
    }

    public void SetWarnSpriteColor(float r, float g, float b, float a)
    {
        warningSprite.color = new Color(r, g, b, a);
        warningColorChange = true;
    }

    public void SetWarnSpriteColor()
    {
        warningSprite.color = warnOrinColor;
        warningColorChange = false;
    }

    /// <summary>
    /// Ignored while already playing. The new speed stays in effect for later warnings because
    /// nothing restores it.
    /// </summary>
    public void WarningLoop(float speed)
    {
        if (!play)
        {
            warningSprite.color = new Color(1, 0, 0, 1f);

            decreaseAlphaSpeed = speed;

            play = true;

            loop = true;
        }
    }

    public void StopWarning()
    {
        loop = false;
    }
}
