/*
 * Floats its object up at upSpeed units per second for deadTime seconds, then destroys it.
 * SetLabelText needs a UILabel on the same object.
 */
using UnityEngine;

public class HPToSkillPointEffect : MonoBehaviour {
	public float upSpeed = 0.2f;
	public float deadTime = 1.0f;
	
	// Update is called once per frame
	void Update () {
        if( deadTime > 0.0f )
        {
            gameObject.transform.Translate(0.0f, Time.deltaTime * upSpeed, 0.0f);
            deadTime -= Time.deltaTime;
        }
        else
        {
            Destroy(gameObject);
        }
	}

    public void SetLabelText( string val )
    {
        gameObject.GetComponent<UILabel>().text = val;
    }
}
