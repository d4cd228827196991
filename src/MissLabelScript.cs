/*
 * Drifts its object upward at 0.2 units per second for half a second, then hides it and resets the
 * timer so it can be shown again.
 */
using UnityEngine;
public class MissLabelScript : MonoBehaviour
{
  private Vector3 originPos;
  private float liveTime = 0.5f;
  private float speed = 0.2f;
  
  void Start()
  {
    
  }

  void Update()
  {
    if (liveTime > 0)
    {
      gameObject.transform.Translate(0, Time.deltaTime * speed, 0);
      liveTime -= Time.deltaTime;
    }
    else
    {
      liveTime = 0.5f;
      gameObject.SetActive(false);
    }
  }
}
