using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Under the gacha capsules: the bait of the capsule in the middle.
/// </summary>
public class BottomBaitInfoPanel : MonoBehaviour
{
	public BaitCard baitCard;
	public UILabel nameLabel;
	public UILabel descriptionLabel;

	public void Show(Bait bait)
	{
		gameObject.SetActive(true);
		baitCard.Bait = bait;
		nameLabel.text = bait.baitName;
		descriptionLabel.text = bait.baitDescription;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
