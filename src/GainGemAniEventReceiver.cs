using UnityEngine;

/// <summary>
/// The gem won in a fight, shown on the result; its animation's events come here.
/// </summary>
public class GainGemAniEventReceiver : MonoBehaviour
{
	public GemObject gem;
}
