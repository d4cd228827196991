using System.Collections;
using UnityEngine;

/// <summary>
/// The eggs of a gacha draw dropping out of the machine, one for each result.
/// </summary>
public class EggDrop : MonoBehaviour
{
	public GameObject eggPrefab;
	public int DroppedCount { get; private set; }

	public IEnumerator Show(int count)
	{
		gameObject.SetActive(true);
		for (DroppedCount = 0; DroppedCount < count; DroppedCount++)
		{
			NGUITools.AddChild(gameObject, eggPrefab).SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Reset()
	{
		foreach (Transform egg in transform)
			Destroy(egg.gameObject);
		DroppedCount = 0;
		gameObject.SetActive(false);
	}
}
