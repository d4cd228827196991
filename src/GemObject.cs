using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One gem's icon: its sprite, level and amount; an empty slot shows the slot's kind.
/// </summary>
public class GemObject : MonoBehaviour
{
	public UISprite gemSprite;
	public UILabel levelLabel;
	public UILabel amountLabel;
	public GameObject lockObject;

	public Gem Gem { get; private set; }

	public void SetGem(Gem gem, bool showAmount = true)
	{
		Gem = gem;
		gemSprite.spriteName = SpriteName.GetGemIconSpriteName(gem);
		levelLabel.text = gem.gemLevel.ToString();
		amountLabel.text = gem.DisplayAmount.ToString();
		amountLabel.gameObject.SetActive(showAmount);
		lockObject.SetActive(false);
	}

	/// <summary>An empty slot of that kind; locked when it can't hold a gem.</summary>
	public void SetSlot(GemSlotType slot, bool locked)
	{
		Gem = null;
		gemSprite.spriteName = "gem_slot_" + (int)slot;
		levelLabel.text = string.Empty;
		amountLabel.gameObject.SetActive(false);
		lockObject.SetActive(locked);
	}
}
