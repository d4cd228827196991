using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The eggs of a gacha draw dropping out of the machine, one for each result.
/// </summary>
public class EggDrop : MonoBehaviour
{
	public GameObject eggPrefab;
	public int DroppedCount { get; private set; }

	readonly List<GameObject> eggs = new List<GameObject>();

	public IEnumerator Show(int count)
	{
		gameObject.SetActive(true);
		for (DroppedCount = 0; DroppedCount < count; DroppedCount++)
		{
			GameObject egg = NGUITools.AddChild(gameObject, eggPrefab);
			egg.SetActive(true);
			eggs.Add(egg);
			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Reset()
	{
		eggs.ForEach(Destroy);
		eggs.Clear();
		DroppedCount = 0;
		gameObject.SetActive(false);
	}
}
