using System;

/// <summary>
/// The inventory (monsters, gems or both) is full: how full, and OK to go and make room.
/// </summary>
public class FullInventoryPopup : CommonPopup
{
	public UILabel gemCountLabel;
	public UILabel monsterCountLabel;

	public InventoryType Type { get; private set; }

	public void Show(InventoryType type, ButtonType buttons, string message, int used, int slots, Action okAction)
	{
		Type = type;
		UILabel label = type == InventoryType.GEM ? gemCountLabel : monsterCountLabel;
		label.text = used + "/" + slots;
		Show(buttons, message, okAction);
	}

	public void Show(InventoryType type, ButtonType buttons, string message, int usedGems, int gemSlots, int monsters, int monsterSlots, Action okAction)
	{
		Type = type;
		gemCountLabel.text = usedGems + "/" + gemSlots;
		monsterCountLabel.text = monsters + "/" + monsterSlots;
		Show(buttons, message, okAction);
	}
}
