/*
 * Hides the theme-bundle purchase widget once the bundle offer stops being valid. It checks each
 * time the object is enabled and after each successful store purchase.
 */
using UnityEngine;

public class UIThemeBundleBuy : MonoBehaviour 
{
    private void Start()
    {
        Game.StoreManager.OnProductPurchased += OnProductPurchased;
    }

    public void OnEnable()
    {
        if (!Game.Offers.GetThemeBundle().IsOfferValid()) { gameObject.SetActive(false); }
    }

    private void OnProductPurchased(bool result, string productId)
    {
        if (result)
        {
            if (!Game.Offers.GetThemeBundle().IsOfferValid()) { gameObject.SetActive(false); }
        }
    }

    private void Update()
    {

    }
}
