/*
 * Grows the animator's scale by 0.3 per second for playTime seconds. It then plays BloodBombBreak
 * on the damage-effect animator of the object tagged monster and destroys itself.
 */
using UnityEngine;

public class BloodBombEffect : MonoBehaviour
{
    public GameObject animator;
    public float playTime = 2.0f;

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        if (playTime > 0.0f)
        {
            animator.transform.localScale += Vector3.one * Time.deltaTime * 0.3f;
            playTime -= Time.deltaTime;
        }
        else
        {
            GameObject.FindWithTag("monster").GetComponent<MonsterMoveManager>().damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("BloodBombBreak");
            Destroy(this.gameObject);
        }
    }
}
