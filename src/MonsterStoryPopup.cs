using Zenrilin.Model;

/// <summary>
/// A monster's story, from the monster book.
/// </summary>
public class MonsterStoryPopup : CommonPopup
{
	public UILabel nameLabel;
	public UILabel storyLabel;

	public void Show(MonsterCollectionData monster)
	{
		nameLabel.text = monster.monsterName;
		storyLabel.text = monster.monsterStory;
		Show(ButtonType.OK, string.Empty);
	}
}
