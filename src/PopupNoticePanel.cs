using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The hand-off after signing in ("Panel9_PopupNotice"): the image notices of the day are shown
/// one after the other, each until it is closed, and then LoginManager.LoadInventory loads the
/// inventory and goes on to the home screen (or the tutorial).
/// </summary>
public class PopupNoticePanel : PanelBase
{
	public UITexture noticeImage;

	List<ImagePopupNotice> notices;
	ImagePopupNotice current;
	bool closed;

	public override void Show(params object[] param)
	{
		base.Show(param);
		StartCoroutine(ShowNotices());
	}

	IEnumerator ShowNotices()
	{
		yield return StartCoroutine(ApiRequestFactory.GetImagePopupNotice().Send<List<ImagePopupNotice>>(r => notices = r, (code, msg) => true));

		if (notices != null)
		{
			foreach (ImagePopupNotice notice in notices)
			{
				byte[] image = null;
				yield return StartCoroutine(ApiRequestFactory.GetBannerImage(notice.imgUrl).GetBinary(r => image = r));
				if (image == null)
					continue;
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(image);
				noticeImage.mainTexture = texture;
				current = notice;
				noticeImage.gameObject.SetActive(true);
				closed = false;
				while (!closed)
					yield return null;
			}
		}
		noticeImage.gameObject.SetActive(false);

		yield return StartCoroutine(SceneManager.LoginManager.LoadInventory());
	}

	/// <summary>The notice's link, when it has one, opens in the browser.</summary>
	void OnClickNotice()
	{
		if (current != null && !string.IsNullOrEmpty(current.linkUrl))
			Application.OpenURL(current.linkUrl);
	}

	void OnClickClose()
	{
		closed = true;
	}
}
