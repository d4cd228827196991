using Zenrilin.Model;

/// <summary>
/// A gem's name, level and what it raises.
/// </summary>
public class GemInfoPopup : CommonPopup
{
	public GemObject gem;
	public UILabel nameLabel;
	public UILabel infoLabel;

	public void Show(Gem value)
	{
		gem.SetGem(value, false);
		nameLabel.text = value.gemName;
		infoLabel.text = value._gemInfo == null ? string.Empty : value.gemInfo;
		Show(ButtonType.OK, string.Empty);
	}
}
