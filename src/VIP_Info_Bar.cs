/*
 * Fills one bar of VIP gift info. SetBarInfo shows only the bonus text and hides the
 * remaining-count widgets. SetBarRemainInfo also shows them, picking a localized format from the
 * gift's category and the player's remaining count. SetWidth stretches the background through its
 * x scale and, at widths of 600 or more, moves the labels to fixed x positions.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class VIP_Info_Bar : MonoBehaviour {

    public UILabel bonusLabel;
    public UILabel remainCountLabel;
    public GameObject remainCountBackground;
    public UISprite backgroundSprite;

    public void SetBarInfo(int vipLevel, VipGift gift, VIP_GIFT_TYPE type)
    {
        bonusLabel.text = gift.GetInfoLabel(type);
        if (remainCountLabel)
        {
            remainCountLabel.gameObject.SetActive(false);
        }
        if (remainCountBackground)
        {
            remainCountBackground.SetActive(false);
        }
    }

    public void SetWidth(float width)
    {
        if (backgroundSprite)
        {
            var backgroundPos = backgroundSprite.transform.localScale;
            backgroundPos.x = width;
            backgroundSprite.transform.localScale = backgroundPos;
            // Below 600 only the background scale changes. At 600 or more, for example, the count
            // widgets move to x 215 and the bonus label to x −270.
            if (width >= 600)
            {
                if (remainCountLabel)
                {
                    var remainCountPos = remainCountLabel.transform.localPosition;
                    remainCountPos.x = 215;
                    remainCountLabel.transform.localPosition = remainCountPos;
                }
                if (remainCountBackground)
                {
                    var remainCountPos = remainCountBackground.transform.localPosition;
                    remainCountPos.x = 215;
                    remainCountBackground.transform.localPosition = remainCountPos;
                }
                if (bonusLabel)
                {
                    var bonusLabelPos = bonusLabel.transform.localPosition;
                    bonusLabelPos.x = -270;
                    bonusLabel.transform.localPosition = bonusLabelPos;
                }
            }
        }
    }

    public void SetBarRemainInfo(int vipLevel, VipGift gift, VIP_GIFT_TYPE type)
    {
        bonusLabel.text = gift.GetInfoLabel(type);

        // With no cached VIP info the count is 0, which leads to the completed text below.
        int remainCount = (Constant.clientVIPInformation != null ? Constant.clientVIPInformation.GetRemainCount(type) : 0);

        string format = null;
        VIP_GIFT_CATEGORY category = VipGift.GetGiftCategory(type);
        switch (category)
        {
            case VIP_GIFT_CATEGORY.ONETIME_COUNT:
                format = "VIP_REMAIN_COUNT";
                break;
            // One-time items and passive gifts force the count to 0, so both fall to the gray
            // completed text below; the format chosen for them is not shown.
            case VIP_GIFT_CATEGORY.ONETIME_ITEM:
                format = "VIP_REMAIN_COUNT_COMPLETE";
                remainCount = 0;
                break;
            case VIP_GIFT_CATEGORY.PASSIVE:
                format = "VIP_REMAIN_PASSIVE";
                remainCount = 0;
                break;
            case VIP_GIFT_CATEGORY.PERIOD_DAILY_ITEM:
                format = "VIP_REMAIN_DAYS";
                break;
            case VIP_GIFT_CATEGORY.PERIOD_DAILY_COUNT:
                format = "VIP_REMAIN_COUNT_TODAY";
                break;
        }

        // A category outside the switch leaves format null, which also leads to the completed
        // text.
        if (!string.IsNullOrEmpty(format))
        {
            format = Localization.Localize(format);
        }

        if (remainCountLabel)
        {
            remainCountLabel.gameObject.SetActive(true);
            if (remainCount > 0 && !string.IsNullOrEmpty(format))
            {
                // string.Format fills the localized pattern with the count. For example, 3
                // remaining inserts 3, shown in a warm yellow tint (236, 213, 135).
                remainCountLabel.text = string.Format(format, remainCount);
                remainCountLabel.color = new Color(236 / 255f, 213 / 255f, 135 / 255f, 1f);
            }
            else
            {
                remainCountLabel.text = Localization.Localize("VIP_REMAIN_COUNT_COMPLETE");
                remainCountLabel.color = Color.gray;
            }
        }
        if (remainCountBackground)
        {
            remainCountBackground.SetActive(true);
        }
    }
}
