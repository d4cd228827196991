using UnityEngine;

/// <summary>
/// The essence won flying into the dungeon's bowl; it goes when it has arrived.
/// </summary>
public class ED_GainEssenceEffect : MonoBehaviour
{
	public float flightTime = 1f;

	/// <summary>Flies to the bowl (or away from it).</summary>
	public void SetTarget(bool toBowl)
	{
		GameObject bowl = GameObject.FindWithTag("EssenceBowl");
		if (toBowl && bowl != null)
			TweenPosition.Begin(gameObject, flightTime, bowl.transform.localPosition);
		Destroy(gameObject, flightTime);
	}
}
