/// <summary>
/// The loading popup: shown while a request runs (ShowProgress) or while a screen loads.
/// </summary>
public class LoadingPopup : CommonPopup
{
}
