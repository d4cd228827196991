using UnityEngine;
using Zenrilin.Support;

/// <summary>
/// The password change ("ChangePasswordPanel"), opened from the settings: the current password
/// and the new one; OK sends them and shows the answer's message, and a refusal shows the
/// server's.
/// </summary>
public class ChangePasswordPanel : PanelBase
{
	public UIInput passwordInput;
	public UIInput newPasswordInput;

	public override void Show(params object[] param)
	{
		base.Show(param);
		passwordInput.text = string.Empty;
		newPasswordInput.text = string.Empty;
	}

	void OnClickOK()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<string>(ApiRequestFactory.ChangePassword(passwordInput.text, newPasswordInput.text), message =>
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message, () => SceneManager.GoBack(), null);
		});
	}
}
