/*
 * Base class for screen panels managed by SceneManager. Show and Restore apply this panel's header
 * options to the shared header before activating the panel. Hide deactivates the panel and
 * destroys it if it was created from a bundle template. The back button runs the header's back
 * action only for the BACK and BACK_AND_MENU types, and subclasses override the empty hooks for
 * menu presses and inventory sync.
 */
using Zenrilin.Model;
using UnityEngine;

[AddComponentMenu("Zeus/Common/PanelBase")]
public abstract class PanelBase : MonoBehaviour
{
	// 템플릿(Bundle)에서 가져온 경우에만 true
	[HideInInspector]
	public bool fromBundle = false;

	public CommonHeader.HeaderOptions HeaderOptions;

	/// <summary>
	/// Assigned from outside. Restore and OnBackButtonPressed read it, while Show goes through
	/// SceneManager.Instance instead.
	/// </summary>
	public SceneManager SceneManager { get; set; }

	public virtual void Show(params object[] param)
	{
		if (SceneManager.Instance.HeaderPanel != null)
			SceneManager.Instance.HeaderPanel.Options = this.HeaderOptions;

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// A panel created from a bundle is destroyed here, so it cannot be shown again after hiding.
	/// </summary>
	public virtual void Hide(bool onGoBack)
	{
		this.gameObject.SetActive(false);
		this.DestroyIfFromBundle();
	}

	public virtual void Restore(object param = null)
	{
		if (this.SceneManager.HeaderPanel != null)
			this.SceneManager.HeaderPanel.Options = this.HeaderOptions;

		this.gameObject.SetActive(true);
	}

	public virtual void OnBackButtonPressed()
	{
		var header = this.SceneManager.HeaderPanel;
		if (header != null && header.BackAction != null)
		{
			switch (header.Options.BackButton)
			{
				case CommonHeader.HeaderOptions.BackButtonType.BACK:
				case CommonHeader.HeaderOptions.BackButtonType.BACK_AND_MENU:
					header.BackAction();
					break;
			}
		}
	}

	public virtual void OnMenuButtonPressed()
	{
	}

	public virtual void OnSyncInventoryData(ResultModifyContainer data)
	{
	}


	protected void DestroyIfFromBundle()
	{
		if (fromBundle)
		{
			Debug.LogWarning("GameObject Destroyed From Bundle");
			GameObject.Destroy(gameObject);
		}
	}
}
