using Zenrilin.Model;

/// <summary>
/// A monster's large card, from the monster book; awakened or not.
/// </summary>
public class MonsterCardPopup : CommonPopup
{
	public MonsterCard card;

	public void Show(MonsterCollectionData monster, bool awaken)
	{
		card.SimpleMonster = monster.ToSimpleMonster(awaken);
		Show(ButtonType.OK, string.Empty);
	}
}
