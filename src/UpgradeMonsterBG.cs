using UnityEngine;

/// <summary>
/// The upgrade screen's background: normal or premium upgrade.
/// </summary>
public class UpgradeMonsterBG : MonoBehaviour
{
	public enum BgMode { NORMAL, PREMIUM }

	public GameObject normalBg;
	public GameObject premiumBg;

	BgMode mode;

	public BgMode Mode
	{
		get { return mode; }
		set
		{
			mode = value;
			normalBg.SetActive(value == BgMode.NORMAL);
			premiumBg.SetActive(value == BgMode.PREMIUM);
		}
	}
}
