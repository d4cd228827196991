using System;
using System.Collections;
using UnityEngine;
using Zenrilin.Support;

/// <summary>
/// The popup of the app shell: a localized message with OK (and cancel) buttons, opened by name
/// through SceneManager.Popup. ShowProgress runs a server request while the popup shows its
/// progress, then hides it.
/// </summary>
public class CommonPopup : MonoBehaviour
{
	public enum ButtonType { NONE, OK, OK_CANCEL }

	public UILabel messageLabel;
	public GameObject okButton;
	public UILabel okButtonLabel;
	public GameObject cancelButton;
	public UISlider progressBar;
	public GameObject DimBG;

	public Action okAction;
	public Action cancelAction;

	public ButtonType Buttons { get; private set; }

	public string Message { get { return messageLabel != null ? messageLabel.text : null; } }

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public void Show(Action okAction, Action cancelAction)
	{
		this.okAction = okAction;
		this.cancelAction = cancelAction;
		Show();
	}

	public void Show(ButtonType type, string message, Action okAction = null, Action cancelAction = null, string okText = null)
	{
		Buttons = type;
		if (okButtonLabel != null && okText != null)
			okButtonLabel.text = okText;
		if (messageLabel != null)
			messageLabel.text = Localization.Localize(message);
		if (okButton != null)
			okButton.SetActive(type != ButtonType.NONE);
		if (cancelButton != null)
			cancelButton.SetActive(type == ButtonType.OK_CANCEL);
		Show(okAction, cancelAction);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>Closes the popup at once, dropping its actions.</summary>
	public void ForceHide()
	{
		okAction = cancelAction = null;
		Hide();
	}

	/// <summary>The OK button: closes the popup, then runs the OK action.</summary>
	public void OnClickOk()
	{
		Action action = okAction;
		okAction = cancelAction = null;
		Hide();
		if (action != null)
			action();
	}

	/// <summary>The cancel button: closes the popup, then runs the cancel action.</summary>
	public void OnClickCancel()
	{
		Action action = cancelAction;
		okAction = cancelAction = null;
		Hide();
		if (action != null)
			action();
	}

	/// <summary>
	/// Shows the popup while the request runs, with the request's progress on the bar, and hides it
	/// when the answer has been handled. The request runs on the scene's manager, so hiding the
	/// popup from a callback does not cut it off.
	/// </summary>
	public Coroutine ShowProgress<T>(ApiRequest request, Action<T> okAction, Func<int, string, bool> errorHandler = null)
	{
		return Run(request.Send<T>(okAction, errorHandler, SetProgress));
	}

	public Coroutine ShowProgress(ApiRequest request, Action okAction, Func<int, string, bool> errorHandler = null)
	{
		return Run(request.Send(okAction, errorHandler, SetProgress));
	}

	Coroutine Run(IEnumerator send)
	{
		Show();
		MonoBehaviour runner = SceneManager.Instance != null ? (MonoBehaviour)SceneManager.Instance : this;
		return runner.StartCoroutine(Progress(runner, send));
	}

	void SetProgress(float value)
	{
		if (progressBar != null)
			progressBar.sliderValue = value;
	}

	IEnumerator Progress(MonoBehaviour runner, IEnumerator send)
	{
		SetProgress(0f);
		yield return runner.StartCoroutine(send);
		SetProgress(1f);
		Hide();
	}
}
