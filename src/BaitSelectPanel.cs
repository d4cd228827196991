/*
 * Shows a stage's bait products in a list and lets the player use a bait they hold or buy one they
 * don't. Show passes the Stage to Init, which hooks the list callbacks, clears the detail area and
 * fills the list. Focusing a card fills in the name, description and first-product price, and
 * picks the Use or Buy panel from the held amount. Buying goes through a confirm popup, then a
 * purchase request behind a loading popup, then a refresh from inventory. Using passes a Bait
 * built from the focused product to SceneManager.GoBack.
 */
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;

[AddComponentMenu("Zeus/Panel/BaitSelectPanel")]
public class BaitSelectPanel : PanelBase
{
    [System.Serializable]
    public class BaitListView : ListView<BaitCard, BaitProduct> {
        protected override void InitItem(BaitCard card, BaitProduct bait)
        {
            card.BaitProduct = bait;
        }
    }

    public BaitListView ListView;     
    public UILabel BaitNameLabel;
    public UILabel BaitDescriptionLabel;
    public GameObject UseButtonPanel;
    public UIImageButton UseButton;
    public GameObject BuyButtonPanel;
    public UILabel BaitPriceLabel;
    public UISprite BaitPriceSprite;
    public UnityEngine.AudioClip buyComplete;

    private Stage stage;
    private BaitCard selected;
    private bool resetScrollPosition;


    void Start()
    {
        // Re-runs Init with the Stage stored by an earlier Show, or with null if none was stored.
        Init(stage);
    }

    void Update()
    {
        if (resetScrollPosition)
        {
            resetScrollPosition = false;
            ListView.ResetPosition();
        }
    }

    private void OnAddListItem(BaitCard card, BaitProduct bait)
    {
        // Focuses an added card only while nothing is selected, so after ClearFocus the first card
        // added becomes the focus.
        if (null == selected)
            OnFocusBaitCard(card);
    }

    private void Init(Stage stage)
    {
        this.stage = stage;
        ListView.OnAddItem = this.OnAddListItem;
        ListView.OnPressItem = this.OnFocusBaitCard;
        // ClearFocus runs before InitList so that selected is null when the add callback fires,
        // letting the first new card take focus.
        ClearFocus();     
        ListView.InitList(stage == null ? null : stage.baitProducts);
    }

    private void ClearFocus()
    {
        selected = null;

        BaitPriceLabel.text = "0";
        BaitNameLabel.text = string.Empty;
        BaitDescriptionLabel.text = string.Empty;
        UseButtonPanel.SetActive(true);
        UseButton.isEnabled = false;
        BuyButtonPanel.SetActive(false);
    }

    private void OnFocusBaitCard(BaitCard card)
    {
        // Pressing the card that already has focus changes nothing; OnPurchaseBait sets selected
        // to null first so the same card is refreshed.
        if (selected != card)
        {                
            if (null != selected) {
                selected.Focused = false;
            }
            
            selected = card;

            if (null != card) { 
                
                BaitProduct bait = card.BaitProduct;
                card.Focused = true;

                BaitNameLabel.text = bait.baitName; 
                BaitDescriptionLabel.text = bait.baitDescription;

                // Only the first product is priced and bought; a price of 1500 shows as 1,500
                // under a comma-grouping culture.
                BaitPriceLabel.text = bait.products[0].price.ToString("N0");
                BaitPriceSprite.spriteName = SpriteName.MoneyTypeIcon(bait.products[0].priceMoneyType);

                // An amount above zero shows an enabled Use button and zero shows Buy instead; a
                // negative amount hides both panels.
                UseButtonPanel.SetActive( bait.amount > 0 );
                UseButton.isEnabled = bait.amount > 0;
                BuyButtonPanel.SetActive(bait.amount == 0);

            }
            else
            {
                ClearFocus();
            }

        }
    }


    private void OnClickUse()
    {
        BaitProduct bait = selected.BaitProduct;

        Zenrilin.Model.Bait b = new Zenrilin.Model.Bait();
        b.baitNum = bait.baitNum;
        b.baitName = bait.baitName;
        b.baitType = bait.BaitType;
        
        SceneManager.GoBack(b);
    }

    /// <summary>
    /// A refused purchase (too little money) opens the money's charge; a bought one shows the
    /// lures held on the stage's product, which the deck screen shares, and can be used at once.
    /// </summary>
    private void OnPurchaseBait(bool result)
    {
        BaitCard card = selected;
        BaitProduct bait = card.BaitProduct;
        if (!result)
        {
            SceneManager.PopupChargeMoney(bait.products[0].priceMoneyType);
            return;
        }
        // The refreshed count is read from the inventory entry with the same baitNum, not worked
        // out locally.
        bait.amount = InventoryData.Inventory.baits.Find(b => b.baitNum == bait.baitNum).amount;
        card.BaitProduct = bait;
        selected = null;
        OnFocusBaitCard(card);
    }
    private void RequestPurchaseBait()
    {
        SceneManager.Popup("LoadingPopup").ShowProgress<bool>(
            ApiRequestFactory.PurchaseBait(selected.BaitProduct.products[0].productNum),
            OnPurchaseBait);
    }

    private void OnClickBuy()
    {
        // RequestPurchaseBait is the callback given to the OK/Cancel confirm popup; no request is
        // sent from here directly.
        SceneManager.Popup("CommonPopup").Show( CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_BUY_BAIT", RequestPurchaseBait);
    }

    public override void Show(params object[] param)
    {
        // An empty param list and a first argument that isn't a Stage both give Init a null stage.
        Init(param.Length < 1 ? null : param[0] as Stage);
        base.Show();
    }
}
