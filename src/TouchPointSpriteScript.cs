using UnityEngine;

/// <summary>
/// A touch marker that hides itself after 0.5 seconds and resets its timer so it can be shown
/// again.
/// </summary>
public class TouchPointSpriteScript : MonoBehaviour {

    private Vector3 originPos;
    private float liveTime = 0.5f;

    private float speed = 0.2f;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (liveTime > 0.0f)
        {
            liveTime -= Time.deltaTime;
        }
        else
        {
            liveTime = 0.5f;
            gameObject.SetActive(false);
        }
    }
}
