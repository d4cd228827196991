using UnityEngine;

/// <summary>
/// The end of an essence dungeon run: the level reached; OK leaves the dungeon.
/// </summary>
public class ED_ResultPanel : MonoBehaviour
{
	public CombatPlayManager gameManager;
	public UILabel levelLabel;

	public int Level { get; private set; }

	public void ShowResult(int playLevel)
	{
		Level = playLevel + 1;
		levelLabel.text = Level.ToString();
	}

	void OnClickOk()
	{
		gameManager.PauseExit();
	}
}
