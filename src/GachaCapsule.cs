using System.Collections;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One capsule of a gacha's results: it pops into the grid, opens to show what it held (a monster
/// card or a bait), and can then be tapped to see it.
/// </summary>
public class GachaCapsule : MonoBehaviour
{
	public GameObject closedCapsule;
	public MonsterCard monsterCard;
	public BaitCard baitCard;
	public UILabel nameLabel;

	public GatcharResult GatcharResult;
	public int CapsuleCount;
	public int CapsuleNo;
	public bool Opened { get; private set; }

	/// <summary>Scrolls the capsule list so this one is in the middle.</summary>
	public void Center()
	{
		GetComponent<ClickToCenter>().OnClick();
	}

	public IEnumerator Pop()
	{
		closedCapsule.SetActive(true);
		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>Opens: the card of what the capsule held shows.</summary>
	public IEnumerator Unpack()
	{
		closedCapsule.SetActive(false);
		monsterCard.gameObject.SetActive(GatcharResult.IsMonster);
		baitCard.gameObject.SetActive(GatcharResult.IsBait);
		if (GatcharResult.IsMonster)
		{
			monsterCard.Monster = GatcharResult.resultMonster;
			nameLabel.text = GatcharResult.resultMonster.monsterName;
		}
		else if (GatcharResult.IsBait)
		{
			baitCard.Bait = GatcharResult.resultBait;
			nameLabel.text = GatcharResult.resultBait.baitName;
		}
		Opened = true;
		yield return new WaitForSeconds(0.3f);
	}

	/// <summary>The capsule takes taps from now on.</summary>
	public void Enable()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		box.enabled = true;
	}
}
