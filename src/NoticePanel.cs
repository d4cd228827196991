using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The notices ("NoticePanel" with the home answer's notices, "notice" from the home's menu):
/// given a list it shows those, else it asks NoticeList. Each notice is a row named by its number
/// (notice3); OnClickNotice shows one's title and content, and OnClickLink opens its link as its
/// URL type says (a web page, or a screen of the game). Closing (OnClickClose, or the header's
/// back) goes back to the home screen.
/// </summary>
public class NoticePanel : PanelBase
{
	public UIGrid grid;
	public GameObject rowPrefab;
	public UILabel countLabel;
	public UILabel titleLabel;
	public UILabel contentLabel;
	public GameObject linkButton;

	List<Notice> notices = new List<Notice>();
	Notice shown;

	public override void Show(params object[] param)
	{
		base.Show(param);
		List<Notice> given = param.Length > 0 ? param[0] as List<Notice> : null;
		if (given != null)
			SetNotices(given, given.Count);
		else
			SceneManager.Popup("LoadingPopup").ShowProgress<NoticeResult>(ApiRequestFactory.NoticeList(), r => SetNotices(r.notices, r.totalNoticeCount));
	}

	void SetNotices(List<Notice> list, int total)
	{
		notices = list ?? new List<Notice>();
		countLabel.text = total.ToString();
		foreach (Transform child in grid.transform)
			Destroy(child.gameObject);
		foreach (Notice notice in notices)
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, rowPrefab);
			row.name = "notice" + notice.num;
			row.SetActive(true);
			row.GetComponentInChildren<UILabel>().text = notice.title;
		}
		grid.Reposition();
		if (notices.Count > 0)
			OnClickNotice(notices[0].num);
	}

	void OnClickNotice(int num)
	{
		shown = notices.Find(n => n.num == num);
		if (shown == null)
			return;
		titleLabel.text = shown.title;
		contentLabel.text = shown.content;
		linkButton.SetActive(!string.IsNullOrEmpty(shown.url));
	}

	void OnClickLink()
	{
		if (shown == null || string.IsNullOrEmpty(shown.url))
			return;
		NoticeUrlType? type = shown.urlType;
		if (type == NoticeUrlType.SCENE)
			SceneManager.GoToScene(shown.url);
		else
			Application.OpenURL(shown.url);
	}

	void OnClickClose()
	{
		SceneManager.GoBack();
	}
}
