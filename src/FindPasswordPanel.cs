/*
 * Sends a password-reset request for the typed email. The button stays disabled while a request is
 * open and is enabled again when the request ends.
 */
using System;

using Zenrilin.Support;

using UnityEngine;

public class FindPasswordPanel : PanelBase {

	public UIInput inputEmail;
	public UIImageButton inputButton;

	private void OnClickOK () {

		var emailStr = inputEmail.text.Trim();
		inputButton.isEnabled = false;
		// An empty or whitespace-only email shows a popup instead of sending a request.
		if ( string.IsNullOrEmpty(emailStr) ) {
			SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "FIND_PASSWORD_1", null, null );
			inputButton.isEnabled = true;
		} else {
			var req = ApiRequestFactory.ResetPassword( emailStr );
			SceneManager.Popup("LoadingPopup").ShowProgress( req, onCompleteReset, onErrorReset );
		}
	}

	void onCompleteReset () {
		SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, "COMPLETE_FIND_PASSWORD", (Action)(() => {
			SceneManager.GoBack(null);
		}), null );
        inputButton.isEnabled = true;
	}

	bool onErrorReset ( int code, string msg )
	{
        inputButton.isEnabled = true;

		// Only code 750 is handled here, by showing the server's message and clearing the field.
		// Returning false leaves other codes unhandled by this panel.
		switch ( code ) {
			case 750:
				SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK, msg, null, null );
				inputEmail.text = string.Empty;

				return true;

		}

		return false;
	}

}
