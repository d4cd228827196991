using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial shown over a screen: its dialogs are played line by line, each line waiting for a
/// tap (pressed, which the tutorial's own buttons also set). The header's back button is hidden
/// while it plays unless resetHeader is cleared first. OnFinishTutorial is told when it goes.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public event EventHandler OnFinishTutorial;

	protected bool pressed;
	protected bool resetHeader = true;

	public virtual void Play()
	{
		pressed = false;
		if (resetHeader && SceneManager.Instance != null && SceneManager.Instance.HeaderPanel != null)
			SceneManager.Instance.HeaderPanel.Options = new CommonHeader.HeaderOptions { BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE };
	}

	/// <summary>
	/// Shows the lines one after the other on the label, each until a tap; the layer is closed at
	/// the end unless hide is false (a button of the tutorial is waited for under it).
	/// </summary>
	protected IEnumerator PlayDialog(GameObject layer, UILabel label, string[] lines, bool hide = true)
	{
		layer.SetActive(true);
		foreach (string line in lines)
		{
			label.text = Localization.Localize(line);
			pressed = false;
			while (!pressed)
				yield return null;
		}
		pressed = false;
		if (hide)
			layer.SetActive(false);
	}

	/// <summary>A tap anywhere on the tutorial.</summary>
	void OnClick()
	{
		pressed = true;
	}

	void OnDestroy()
	{
		if (OnFinishTutorial != null)
			OnFinishTutorial(this, EventArgs.Empty);
	}
}
