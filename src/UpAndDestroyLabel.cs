/*
 * Floating text label that rises 0.3 units per second for 0.5 seconds, about 0.15 units in all,
 * then destroys itself.
 */
using UnityEngine;

public class UpAndDestroyLabel : MonoBehaviour {

    UILabel label;
    
    float upSpeed = 0.3f;

    float deadTime = 0.5f;
    // Use this for initialization
    void Start()
    {
        label = gameObject.GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update()
    {
        if (deadTime > 0.0f)
        {
            gameObject.transform.Translate(0, Time.deltaTime * upSpeed, 0);

            deadTime -= Time.deltaTime;
        }
        else
            Destroy(gameObject);
    }

    public void SetLabelText(string val)
    {
        // The label is fetched here too because the text may be set before Start has run.
        if (label == null)
            label = gameObject.GetComponent<UILabel>();

        label.text = val.ToString();
    }
}
