/*
 * Fills a coin-pack purchase button each time it is enabled, using the coin screen offer named by
 * m_offerId, and passes purchase clicks to the offer manager. Labels are found by child name
 * anywhere under this transform. Each label is optional: a missing child or Text component leaves
 * that label untouched. If no offer matches the id, nothing is updated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinBuy : MonoBehaviour
{
    const string COINS_TEXT = "coins";
    const string PRICE_TEXT = "price";
    const string EXTRA_TEXT = "extra";
    /// <summary>
    /// Standard numeric format with group separators and no decimals, so 12500 shows as "12,500" in
    /// an English culture.
    /// </summary>
    const string THOUSANDS_FORMATTING = "N0";

    [SerializeField]
    [HeavyDutyInspector.Comment("Should reference an coin screen offer in offermanager")]
    private string m_offerId = string.Empty;

    public void OnEnable()
    {
        OfferManager.CoinScreenOffer offer = Game.Offers.GetCoinScreenOffer(m_offerId);

        if (offer.NotNull())
        {
            // Set Coin amount
            Transform coinTextTr = transform.FindChildRecursive(COINS_TEXT);
            if (coinTextTr.NotNull())
            {
                Text text = coinTextTr.GetComponent<Text>();

                if (text.NotNull())
                {
                    text.text = offer.RewardAmount.ToString(THOUSANDS_FORMATTING);
                }
            }

            // Set % extra
            Transform extraTextTr = transform.FindChildRecursive(EXTRA_TEXT);
            if (extraTextTr.NotNull())
            {
                Text text = extraTextTr.GetComponent<Text>();

                // An extra percentage of zero or less clears the label. A positive percentage with
                // an empty localised format string leaves the label's old text.
                if (text.NotNull() && offer.m_percentExtra > 0)
                {
                    string formatString = StringTable.Localise("GAME/PERCENT_EXTRA");

                    if (formatString.NotNullOrEmpty())
                    {
                        text.text = string.Format(formatString, offer.m_percentExtra);
                    }
                }
                else if (text.NotNull())
                {
                    text.text = string.Empty;
                }
            }

            // Set price
            Transform priceTextTr = transform.FindChildRecursive(PRICE_TEXT);
            if (priceTextTr.NotNull())
            {
                Text text = priceTextTr.GetComponent<Text>();

                if (text.NotNull())
                {
                    // A null or empty price falls back to the localised store-not-connected
                    // message, so the label is never left blank.
                    string productPrice = Game.StoreManager.GetProductPriceById(offer.ProductId);

                    if (productPrice.NotNullOrEmpty())
                    {
                        text.text = productPrice;
                    }
                    else
                    {
                        text.text = StringTable.GetString("GAME/STORE_NOT_CONNECTED");
                    }
                }
            }
        }
    }

    public void Buy()
    {
        // Only the success result is checked, and the labels are not refreshed after a purchase.
        if (Game.Offers.CoinScreenOfferPurchase(m_offerId))
        {
            // Success
        }
    }
}
