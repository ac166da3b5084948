/*
 * Screen offering a custom bundle. Show subscribes to offer completion, selects the custom offer
 * and shows its price, and OnPurchaseBundle accepts it. A successful completion refreshes the
 * customize and character-select UI, then hides the screen. Hide unsubscribes, so the completion
 * handler is live only while the screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomBundle : UIScreen
{
    [SerializeField]
    private Text m_price;

    public override void Show()
    {
        base.Show();
        Game.Offers.OnOfferCompleted += OnOfferComplete;
        Game.Offers.SelectCustomKongOffer();

        if (Game.Offers.GetCurrentOffer().NotNull())
        {
            m_price.text = Game.Offers.GetCurrentOffer().DisplayedPurchaseCost;
        }
        else
        {
            // Shown when selecting the custom offer left no current offer.
            m_price.text = "---";
        }

    }

    public override void Hide()
    {
        base.Hide();
        Game.Offers.OnOfferCompleted -= OnOfferComplete;
    }

    public void OnPurchaseBundle()
    {
        // Accepts only when the current offer is a custom-kongs offer, so a different offer
        // selected elsewhere is not bought from this screen.
        if (Game.Offers.GetCurrentOffer() != null && Game.Offers.GetCurrentOffer() is OfferManager.OfferCustomKongs)
        {
            Game.Offers.AcceptCurrentOffer();
        }
    }

    private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        if (success)
        {
            // Handle the case for an offer buying a character via offer
            GameStateCustomize state = Game.State.CurrentState as GameStateCustomize;

            if(state.NotNull())
            {
                state.RemoveCharacterFromEditing();
            }
            
            Game.UI.Customize.UpdateAccessoryCount();
            Game.UI.CharacterSelect.DoCustomBundleUnlock();
            Game.UI.CharacterSelect.UpdateAccessoryCount();

            // The instant path calls Hide directly, which also unsubscribes this handler.
            Dismiss(true);
        }
    }

    public void Dismiss(bool instantTransition = false)
    {
        if (!instantTransition)
        {
            // A non-instant dismissal goes through the UI screen switch with no target screen.
            Game.UI.SwitchScreen(this, null);
        }
        else
        {
            Hide();
        }
    }
}
