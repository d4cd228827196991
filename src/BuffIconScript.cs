/*
 * Pops a buff icon when its effect fires. IconEffect spawns the BuffIconAnimator prefab at the
 * icon, enlarges the sprite to 85, and starts a 0.2-second shrink that Update runs.
 */
using UnityEngine;

public class BuffIconScript : MonoBehaviour {

    public int callSlotNum = 0;

    Color originIconColor;

    Vector3 originIconScale;

    float colorReverseTime = 0;

    bool colorReverse = false;
	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        if (colorReverse)
        {
            if (colorReverseTime < 0.2f)
            {
                // The lerp factor is colorReverseTime itself, running from 0 to 0.2 toward the
                // scale IconEffect saved. After that, the scale is set to 70 by 70.
                gameObject.GetComponent<UISprite>().gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale, originIconScale, colorReverseTime / 1f);
                colorReverseTime += Time.deltaTime;
            }
            else
            {
                gameObject.GetComponent<UISprite>().transform.localScale = new Vector3(70f, 70f, 1);
                colorReverseTime = 0f;
                colorReverse = false;
            }
        }
    }

    public void IconEffect()
    {
        GameObject effect = (GameObject)Instantiate(Resources.Load("Ingame/Prefab/BuffIconAnimator"));
        effect.transform.position = transform.position;
        effect.transform.Translate(0, 0, -0.01f);
        
        originIconScale = gameObject.transform.localScale;
        gameObject.GetComponent<UISprite>().transform.localScale = new Vector3(85f, 85f, 1f);
        colorReverse = true;
    }

    
}
