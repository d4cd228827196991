/*
 * Flashes a skill button highlight for 0.3 seconds each time it is enabled, fading the sprite out
 * over the last 0.2 seconds and then disabling itself.
 */
using UnityEngine;

public class SkillButtonFadeHighlight : MonoBehaviour {

    public float playTime;
    float PLAY_TIME = 0.3f;
    public tk2dSpriteAnimator Animator;
    public tk2dSprite sprite;
    
    void OnEnable()
    {
        Activate();
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if(playTime < 0.2f)
        {
            // Alpha falls by deltaTime/0.2 each frame, so it reaches zero over 0.2 seconds.
            sprite.color = new Color(1, 1, 1, sprite.color.a - Time.deltaTime / 0.2f);

            if (playTime < 0f)
            {
                gameObject.SetActive(false);
            }
        }
        playTime -= Time.deltaTime;
        
    }

    public void Activate()
    {
        playTime = PLAY_TIME;
        Animator.Play();
        sprite.color = new Color(1, 1, 1, 1);
        
    }
}
