/*
 * Fills the child Text objects named "coins", "extra" and "price" from Game.Offers.GetRandomBundle
 * when enabled. It marks the item as owned and disables the purchase button once "magicOrb" is
 * unlocked. It subscribes to store purchase results and selects the "magicOrb" character when the
 * random bundle's product is bought. Buy goes through m_offerId rather than the random bundle.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

public class UIRandomBundleBuy :  MonoBehaviour
{
    const string COINS_TEXT = "coins";
    const string PRICE_TEXT = "price";
    const string EXTRA_TEXT = "extra";
    /// <summary>
    /// "N0" adds group separators and drops decimals; for example, 12500 becomes "12,500" in an
    /// en-US culture.
    /// </summary>
    const string THOUSANDS_FORMATTING = "N0";
	public GameObject m_itemOwnedImage;
	public UIButton m_purchaseButton;

	[SerializeField]
	[Comment("Should reference a bundle offer in offermanager")]
	string m_offerId = string.Empty;

    public void OnEnable()
    {
        Game.StoreManager.OnProductPurchased += OnProductPurchased;

        var bundle = Game.Offers.GetRandomBundle();

        if(bundle.NotNull())
        {
            Transform coinsChild = gameObject.transform.FindChildRecursive(COINS_TEXT);

            if (coinsChild.NotNull())
            {
                Text coinsText = coinsChild.GetComponent<Text>();

                if (coinsText.NotNull())
                {
                    coinsText.text = bundle.m_coins.ToString(THOUSANDS_FORMATTING);
                }
            }

            Transform extraChild = gameObject.transform.FindChildRecursive(EXTRA_TEXT);

            if (extraChild.NotNull())
            {
                Text extraText = extraChild.GetComponent<Text>();

                // With a positive percentage, the localised string is used as a format; for
                // example, 25 fills its {0}. A percentage of 0 or less clears the text.
                if (extraText.NotNull() && bundle.m_percentExtra > 0)
                {
                    string extraString = StringTable.Localise("GAME/PERCENT_EXTRA");

                    if (extraString.NotNullOrEmpty())
                    {
                        extraText.text = string.Format(extraString, bundle.m_percentExtra);
                    }
                }
                else
                {
                    extraText.text = string.Empty;
                }
            }

            Transform priceChild = gameObject.transform.FindChildRecursive(PRICE_TEXT);
            
            if(priceChild.NotNull())
            {
                Text priceText = priceChild.GetComponent<Text>();

                if(priceText.NotNull())
                {
                    string priceString = Game.StoreManager.GetProductPriceById(bundle.ProductId);

                    // An empty price string falls back to the localised "not connected" text.
                    if(priceString.NotNullOrEmpty())
                    {
                        priceText.text = priceString;
                    }
                    else
                    {
                        priceText.text = StringTable.GetString("GAME/STORE_NOT_CONNECTED");
                    }
                }
            }

			// Ownership is checked by character id rather than by bundle, so the owned state
			// follows whether "magicOrb" is unlocked.
			if (Game.Inventory.IsCharacterUnlocked("magicOrb"))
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
        }
    }
    
    public void Buy()
    {
        //trigger buy
        if (Game.Offers.CoinScreenOfferPurchase(m_offerId) == true)
        {
        }
    }

    void OnProductPurchased(bool result, string productId)
    {
        // The product id is looked up from GetRandomBundle again when the result arrives and
        // compared with the purchased id.
        if (result && productId == Game.Offers.GetRandomBundle().ProductId)
        {
            Game.SwitchPlayerCharacter(Game.Inventory.GetCharacterTemplate("magicOrb"));
            Game.Instance.SetSelectedCharacter("magicOrb");
            Game.UI.Title.SetCharacterName();
        }
    }
}
