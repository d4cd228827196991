using UnityEngine;

/// <summary>
/// The gem won in a fight, shown on the result; its animation's events come here: when it has
/// played (aniTime), the fight goes on to the captured cards (GemAniPassed).
/// </summary>
public class GainGemAniEventReceiver : MonoBehaviour
{
	public GemObject gem;
	public IngameManager ingameManager;
	public float aniTime = 1f;

	void OnEnable()
	{
		Invoke("AniEnd", aniTime);
	}

	void AniEnd()
	{
		if (ingameManager != null)
			ingameManager.GemAniPassed();
	}
}
