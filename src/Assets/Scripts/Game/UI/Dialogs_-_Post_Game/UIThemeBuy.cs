/*
 * Fills a theme-offer purchase panel each time it is enabled, from the offer named by m_offerId.
 * Named child Text objects get the coin reward, any extra percentage and the store price. An owned
 * item shows its owned image and disables the button, and the theme's upsell photo is loaded. A
 * null offer leaves the panel unchanged, and Buy passes the id to the offer manager's purchase
 * call.
 */
using UnityEngine;
using HeavyDutyInspector;

public class UIThemeBuy : MonoBehaviour
{
    private const string COINS_TEXT = "coins";
    private const string PRICE_TEXT = "price";
    private const string EXTRA_TEXT = "extra";
    private const string OWNED_ITEM_IMAGE = "ownedItemImage";

    /// <summary>
    /// Numeric format with group separators and no decimals, so 12500 shows as 12,500 under an
    /// English culture.
    /// </summary>
    private const string THOUSANDS_FORMATTING = "N0";

    private const string DIR_THEMES = "Themes/";
    private const string PHOTO_1_NAME = "upsell";

    [SerializeField]
    private GameObject m_itemOwnedImage;

    [Comment("Should reference a Theme offer in offermanager")]
    [SerializeField] string m_offerId = string.Empty;

    [SerializeField]
    private UIButton m_purchaseButton;

    [SerializeField]
    private UnityEngine.UI.Image m_photoImage1;

    [SerializeField]
    private string m_themeName = string.Empty;

    public  void OnEnable()
    {
        OfferManager.ThemeOffer offer = Game.Offers.GetTheme(m_offerId);

        if (offer.NotNull())
        {
            // Children are searched by name at any depth. A missing child or Text component skips
            // only that field.
            Transform coinTrans = ExtensionsTransform.FindChildRecursive(transform, COINS_TEXT);
            if (coinTrans.NotNull())
            {
                UnityEngine.UI.Text num = coinTrans.GetComponent<UnityEngine.UI.Text>();
                if (num.NotNull())
                {
                    num.text = offer.RewardAmount.ToString(THOUSANDS_FORMATTING);
                }
            }

            Transform extraTrans = ExtensionsTransform.FindChildRecursive(transform, EXTRA_TEXT);
            if (extraTrans.NotNull())
            {
                UnityEngine.UI.Text extra = extraTrans.GetComponent<UnityEngine.UI.Text>();
                // Only a positive percentage is shown and zero clears the text. If the localised
                // template is missing, the text stays as it was.
                if (extra.NotNull() && offer.m_percentExtra > 0)
                {
                    string extraString = StringTable.Localise("GAME/PERCENT_EXTRA");
                    if (extraString.NotNullOrEmpty())
                    {
                        extra.text = string.Format(extraString, offer.m_percentExtra);
                    }
                }
                else if (extra.NotNull())
                {
                    extra.text = string.Empty;
                }
            }

            Transform priceTrans = ExtensionsTransform.FindChildRecursive(transform, PRICE_TEXT);
            if (priceTrans.NotNull())
            {
                UnityEngine.UI.Text price = priceTrans.GetComponent<UnityEngine.UI.Text>();
                if (price.NotNull())
                {
                    string cost = Game.StoreManager.GetProductPriceById(offer.ProductId);

                    // A null or empty price from the store shows the not-connected message
                    // instead.
                    if (cost.NotNullOrEmpty())
                    {
                        price.text = cost;
                    }
                    else
                    {
                        price.text = StringTable.GetString("GAME/STORE_NOT_CONNECTED");
                    }
                }
            }

            // Ownership is looked up by offer id, not theme name. Nothing here restores the button
            // or hides the image when the item is not owned.
            if (Game.Inventory.IsIAPItemOwned(m_offerId))
            {
                if (m_itemOwnedImage.NotNull())
                {
                    m_itemOwnedImage.SetActive(true);
                }

                if (m_purchaseButton.NotNull())
                {
                    m_purchaseButton.interactable = false;
                }
            }

            if (m_photoImage1.NotNull())
            {
                // Loads Themes/<m_themeName>/upsell from Resources. If no sprite is found at that
                // path, the image's sprite becomes null.
                m_photoImage1.sprite = Resources.Load<Sprite>(DIR_THEMES + m_themeName + "/" + PHOTO_1_NAME);
            }
        }
    }

    public void Buy()
    {
        if (Game.Offers.CoinScreenOfferPurchase(m_offerId))
        {
        }
    }
}
