/// <summary>
/// The inventory a full-inventory popup is about.
/// </summary>
public enum InventoryType
{
	MONSTER,
	GEM,
	MONSTER_GEM
}
