/*
 * Plays tuneSound at random intervals that lengthen over time, then stops. ModifyDelay raises the
 * shared delay at 4, 10 and 15 seconds and zeroes it at 18, which ends the loop in Start.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_CutScene01 : PanelBase {
    public AudioClip tuneSound;
    private float delay = 0.3f;

    public void CutSceneEnd() {
        Application.LoadLevel("main");
    }

    IEnumerator Start() {
        int times = 15;
        StartCoroutine(ModifyDelay());
        while (delay > 0) {
            int count = Random.Range(1, 4);
            NGUITools.PlaySound(tuneSound);
            // Each wait is random between max(0.1, delay − 0.4) and delay: 0.1–0.3 s at first, and
            // 0.6–1.0 s once delay reaches 1.0.
            yield return new WaitForSeconds(Random.Range(Mathf.Max(0.1f, delay - 0.4f), delay));
        }        
    }

    IEnumerator ModifyDelay() {
        yield return new WaitForSeconds(4);
        delay = 0.7f;
        yield return new WaitForSeconds(6);
        delay = 1.0f;
        yield return new WaitForSeconds(5);
        delay = 1.4f;
        yield return new WaitForSeconds(3);
        delay = 0;
    }
}
