/*
 * Each time the object is enabled, waits the set delay and then plays the clip once at the set
 * volume, skipping playback when no clip is assigned.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Zeus/UI/CutSceneSoundEffect")]
public class CutSceneSoundEffect : MonoBehaviour {

    public AudioClip audioClip;
    public float delay;
    public float volume = 1f;

	void OnEnable () {
        StartCoroutine(PlaySound());
	}
    
    IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(delay);
        if(audioClip != null)
        {
            NGUITools.PlaySound(audioClip, volume);
        }
    }

}
