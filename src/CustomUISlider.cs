/// <summary>
/// The slider of the fight's HP bars.
/// </summary>
public class CustomUISlider : UISlider
{
}
