/*
 * Hides its own GameObject when TimeOutEffectEnd is called.
 */
using UnityEngine;

public class TimeOutEffect : MonoBehaviour {

    public void TimeOutEffectEnd()
    {
        gameObject.SetActive(false);
    }
}
