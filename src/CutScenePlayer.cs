using System.Collections;
using UnityEngine;

/// <summary>
/// The gacha's cut scene: it plays until Done is called (the draw's answer is in, or it was
/// skipped), then ends.
/// </summary>
public class CutScenePlayer : MonoBehaviour
{
	public Animation cutScene;
	public float minimumTime = 1f;

	bool done;

	public IEnumerator Play()
	{
		done = false;
		gameObject.SetActive(true);
		cutScene.Play();
		float until = Time.time + minimumTime;
		while (!done || Time.time < until)
			yield return null;
	}

	public void Done()
	{
		done = true;
	}

	public void Reset()
	{
		done = false;
		cutScene.Stop();
		gameObject.SetActive(false);
	}
}
