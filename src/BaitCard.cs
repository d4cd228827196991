/*
 * List item that shows one bait from any of five model types. Each typed setter stores its source
 * and wraps it in a BaitCommon, whose private setter redraws the card: amount, sale price, sprite,
 * name and a shop price. Setting it also clears focus, selection and center text. When framed is
 * false, the amount panel, price panel and name are hidden. Setting one typed property does not
 * clear the others, so an earlier baitProduct still affects the shop-price branch.
 */
using UnityEngine;
using Zenrilin.Model;

[AddComponentMenu("Zeus/Common/Bait Card")]
public class BaitCard : ListViewItem<BaitCard>
{
    public GameObject AmountPanel;
    public UILabel Amount;
    public GameObject New;
    public GameObject Focus;
    public GameObject PricePanel;
    public UILabel Price;
    public UISprite PriceType;
	public UISprite spriteBait;

    public GameObject PriceObject;

    public GameObject NepObject;
    public GameObject TuneObject;
    public UILabel priceLabel;

    private BaitCommon baitCommon;
    private Bait bait;
    private YardBait yardBait;
    private BaitProduct baitProduct;
    private BaitFieldProduct baitFieldProduct;
    private BaitCollectionData baitCollectionData;

    public GameObject selectedBorder;
    public UILabel baitName;
    public GameObject baitNameSprite;

    public bool framed = true;

    public BaitCommon BaitCommon
    {
        get
        {
            return baitCommon;
        }

        private set
        {
            // Every read of value is guarded by notNull. With null, the panels hide but the label
            // texts and the sprite keep their previous contents.
            bool notNull = value != null;
            baitCommon = value;

            // UI更新
            // なしかtrue
            if (notNull)
            {
                Amount.text = value.amount.ToString();
                Price.text = value.price.ToString().Replace(",", string.Empty);
            }
            // The amount panel shows only when some are owned.
            AmountPanel.SetActive(notNull && framed && (value.amount > 0));

            // なしかtrueでcountが0かつpriceが1以上ならtrue
            bool priceRequired = notNull && framed && value.amount == 0 && value.price > 0;
            PricePanel.SetActive(priceRequired);

            // ベイトショップの場合
            if (notNull && value.amount == 0 && baitProduct != null && baitProduct.products.Count == 1 && PriceObject != null && baitProduct.shopBait == false)
            {
                PriceObject.SetActive(true);
                switch (baitProduct.products[0].priceMoneyType)
                {
                case MoneyType.NEP:
                    NepObject.SetActive(true);
                    TuneObject.SetActive(false);
                    break;
                case MoneyType.TUNE:
                    NepObject.SetActive(false);
                    TuneObject.SetActive(true);
                    break;
                default:
                    break;
                }
                // N0 groups thousands and the Replace drops the commas: 12345 becomes "12,345" and
                // then "12345" in a comma-grouping culture.
                priceLabel.text = string.Format("{0:N0}", baitProduct.products[0].price).Replace(",", string.Empty);
            }
            else if (PriceObject != null)
            {
                PriceObject.SetActive(false);
            }

            // ①priceRequiredがtrue、②PriceTypeがnullでない
            if (priceRequired && this.PriceType != null)
            {
                PriceType.spriteName = SpriteName.MoneyTypeIcon(value.moneyType);

            }

            if (this.baitCommon != null)
            {
                this.spriteBait.spriteName = SpriteName.SmallBaitCard(this.baitCommon);
            }

            if (baitName != null)
            {
                baitName.text = notNull ? baitCommon.baitName : null;
                //ベイト名表示
                baitName.gameObject.SetActive(framed);
                if (baitNameSprite != null)
                {
                    baitNameSprite.SetActive(framed);
                }
            }

            // Goes through the property setters so the border, focus overlay and center label
            // update too.
            Focused = false;
            Selected = false;
            Text = null;
        }
    }

    /// <summary>
    /// Rewrites only the amount label, reading the amount copied into the stored BaitCommon;
    /// BaitCommon must already be set.
    /// </summary>
    public void Refresh()
    {
        Amount.text = this.baitCommon.amount.ToString();
    }

    public Bait Bait
    {
        get
        {
            return this.bait;
        }
        set
        {
            bait = value;
            this.BaitCommon = value == null ? null : new BaitCommon(value);
        }
    }

    public BaitProduct BaitProduct
    {
        get
        {
            return this.baitProduct;
        }
        set
        {
            baitProduct = value;
            this.BaitCommon = value == null ? null : new BaitCommon(value);
        }
    }

    public YardBait YardBait
    {
        get
        {
            return this.yardBait;
        }
        set
        {
            yardBait = value;
            this.BaitCommon = value == null ? null : new BaitCommon(value);
        }
    }

    public BaitFieldProduct BaitFieldProduct
    {
        get
        {
            return this.baitFieldProduct;
        }
        set
        {
            baitFieldProduct = value;
            this.BaitCommon = value == null ? null : new BaitCommon(value);
        }
    }

    public BaitCollectionData BaitCollectionData
    {
        get
        {
            return this.baitCollectionData;
        }
        set
        {
            baitCollectionData = value;
            this.BaitCommon = value == null ? null : new BaitCommon(value);
        }
    }

    private bool selected;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            if (selectedBorder != null)
            {
                selectedBorder.SetActive(selected);
            }
        }
    }

    public string Text
    {
        get
        {
            // Null when no centerText is assigned. The setter hides the label for null or empty
            // text.
            return centerText != null ? centerText.text : null;
        }
        set
        {
            if (this.centerText != null)
            {
                centerText.text = value;
                centerText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }
    }

    public UILabel centerText;

    private bool focused;

    public bool Focused
    {
        get
        {
            return focused;
        }
        set
        {
            focused = value;
            if (Focus != null)
            {
                Focus.SetActive(focused);
            }
        }
    }
}
