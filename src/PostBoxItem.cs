/*
 * Shows one mailbox row. Assigning Item sets the type label and background colour from the sender
 * type, keeps only the icon that matches the product type, and shows the remaining time and the
 * name. The take button calls onClickTake, which passes this row to the callback PostBox assigns.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using System.Collections.Generic;
using System;
using Zenrilin.Support;

public class PostBoxItem : MonoBehaviour {
    
	public UILabel typeLabel;
	public UILabel timeLabel;
	public UILabel bodyLabel;

	public UISprite backgroundSprite;
    
    [System.Serializable]
    public class IconObject {
        public string type;
        public GameObject iconObject;
    }
    public IconObject[] iconObjects;
    [HideInInspector]
    public Action<PostBoxItem> onClickItemTakeButton;
    [HideInInspector]
    public bool takeAnimation;
	
	private MailboxItem item;

    private Dictionary<string, Color> bgColors;

    /// <summary>
    /// The colour table is built in the constructor under the keys "admin" and "friend"; channels
    /// are 0–255 values divided by 255f, so 198/255f is about 0.776.
    /// </summary>
    public PostBoxItem() {
        Dictionary<string, Color> dict = new Dictionary<string, Color>();
        dict.Add("admin", new Color(255 / 255f, 198 / 255f, 96 / 255f));
        dict.Add("friend", new Color(65 / 255f, 183 / 255f, 254 / 255f));
        bgColors = dict;
    }

	void onClickTake() {
		if (item != null && onClickItemTakeButton != null) {
            onClickItemTakeButton(this);
        }
	}
	
	public MailboxItem Item {
		get { return item; }
		set {
			item = value;
			if (item != null) {
				// ADMIN and GAME share the admin text and colour; any other shop type leaves the
				// label and colour unchanged.
				switch(item.shopType) {
				case Zenrilin.Model.PostboxType.ADMIN:
				case Zenrilin.Model.PostboxType.GAME:
					typeLabel.text = Localization.Localize("POSTBOX_TYPE_ADMIN");
					backgroundSprite.color = bgColors["admin"];
					break;
				case Zenrilin.Model.PostboxType.FRIEND:
					typeLabel.text = Localization.Localize("POSTBOX_TYPE_FRIEND");
					backgroundSprite.color = bgColors["friend"];
					break;
				}

                // Icons match when the icon's type string equals the product type's name, ignoring
                // case; icons that do not match are destroyed rather than hidden.
                foreach(IconObject icon in iconObjects) {
                    if (icon.type.ToLower() == item.productType.ToString().ToLower()) {
                        icon.iconObject.SetActive(true);
                    }
                    else {
                        Destroy(icon.iconObject);
                    }
                }
				
				// Remaining time is 10 days minus day and hour. With day 3 and hour 5 this leaves
				// 6 days 19 hours, shown as "6<days> 19<hours>"; below one day the days part is
				// empty.
				TimeSpan timeSpan = TimeSpan.FromDays(10);
				timeSpan -= TimeSpan.FromDays(item.day);
				timeSpan -= TimeSpan.FromHours(item.hour);
				timeLabel.text = String.Format("{0} {1}{2}", timeSpan.Days > 0 ? string.Format("{0}{1}", timeSpan.Days, Localization.Localize("POSTBOX_TIME_DAYS")) : string.Empty, timeSpan.Hours, Localization.Localize("POSTBOX_TIME_HOURS"));
				bodyLabel.text = item.name;
			}
		}
	}

	/// <summary>
	/// Waits a single frame; PostBox awaits it before destroying the row.
	/// </summary>
	public IEnumerator TakeComplete(bool animation) {
		yield return null;
	}
}
