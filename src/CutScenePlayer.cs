using System.Collections;
using UnityEngine;

/// <summary>
/// The gacha's cut scene: Play runs it for its length (the screen skipping it goes on without
/// waiting), and Done ends it.
/// </summary>
public class CutScenePlayer : MonoBehaviour
{
	public Animation cutScene;
	public float length = 3f;

	bool done;

	public IEnumerator Play()
	{
		done = false;
		gameObject.SetActive(true);
		cutScene.Play();
		float until = Time.time + length;
		while (!done && Time.time < until)
			yield return null;
	}

	public void Done()
	{
		done = true;
		cutScene.Stop();
	}

	public void Reset()
	{
		done = false;
		cutScene.Stop();
		gameObject.SetActive(false);
	}
}
