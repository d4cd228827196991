/*
 * Plays a skill clip on the monster, or as a growing effect in place for raid combat. Update does
 * nothing until PlayAnimationClip is called. On the monster, the object follows the monster-tagged
 * object and replays the clip every frame, and it stays until destroyed from outside, for example
 * through DestroyAnimator. For a RaidCombatManager, the layer becomes 0 and the animator grows 0.3
 * per second for 1.5 s before the object is destroyed.
 */
using UnityEngine;

public class ExhaustEffect : MonoBehaviour
{
    public GameObject padSkillAnimator;
    private string playClipName;
    private bool isInit = false;
    private bool isMonsterTarget = true;
    private float playTime = 1.5f;
    private float scaleTime;
    private float startTime;
    private float speed = 1f;

    private void Update()
    {    
        if (isInit == true )
        {
            if (isMonsterTarget == true)
            {
                // Lerp clamps at full size (0.15, z 0.08) once (Time.time - startTime) * speed
                // reaches 1, which is after 1 s at speed 1; scaling stops after 2 s.
                if (scaleTime < 2f)
                {
                    gameObject.transform.localScale = Vector3.Lerp(new Vector3(0.01f, 0.01f, 0.01f), new Vector3(0.15f, 0.15f, 0.08f), (Time.time - startTime) * speed);
                    scaleTime += Time.deltaTime;
                }

                transform.position = GameObject.FindGameObjectWithTag("monster").transform.position + new Vector3(0, 0, 0.03f);
                padSkillAnimator.GetComponent<tk2dSpriteAnimator>().Play(playClipName);
            }
            else
            {
                if (playTime > 0.0f)
                {
                    padSkillAnimator.transform.localScale += Vector3.one * Time.deltaTime * 0.3f;
                    playTime -= Time.deltaTime;
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    public void PlayAnimationClip(string clipname, CombatPlayManager gameManager)
    {
        playClipName = clipname;
        startTime = Time.time;
        isInit = true;

        if (gameManager is RaidCombatManager)
        {
            isMonsterTarget = false;
            gameObject.layer = 0;
        }
    }

    public void DestroyAnimator()
    {
        Destroy(transform.gameObject);
    }
}
