using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The amoeba mark on a pad: how many touches it still takes, in the colour of the phase.
/// </summary>
public class AmoebaIcon : MonoBehaviour
{
	public UISprite icon;
	public UILabel countLabel;

	public void SetIcon(int count, Phase phase)
	{
		gameObject.SetActive(true);
		icon.spriteName = (phase == Phase.OFFENCE ? "amoeba_red_" : "amoeba_blue_") + count;
		countLabel.text = count.ToString();
	}

	public void ResetIcon()
	{
		countLabel.text = string.Empty;
		gameObject.SetActive(false);
	}
}
