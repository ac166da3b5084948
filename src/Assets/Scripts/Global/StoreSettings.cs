using System;
using UnityEngine;

/// <summary>
/// The store's product list: for each platform SKU (SKUDefines) the products on sale, with the title and the price
/// the store lists them at (what the screens show) and whether a product is used up when bought (coin packs) or
/// owned for good (themes, bundles). A settings asset: the host fills it, Game hands it to the StoreManager.
/// </summary>
public class StoreSettings : ScriptableObject
{
    [Serializable]
    public class Product
    {
        public string m_productId;
        public string m_title;
        /// <summary>The price as the store shows it, e.g. "$0.99".</summary>
        public string m_price;
        /// <summary>The same price as a number, e.g. 0.99.</summary>
        public float m_priceValue;
        /// <summary>True for what is used up when bought (coins): it can be bought again and is never restored.</summary>
        public bool m_consumable;
    }

    [Serializable]
    public class SkuProducts
    {
        public string m_sku = SKUDefines.ANDROID_GOOGLE;
        public Product[] m_products = new Product[0];
    }

    [SerializeField]
    private SkuProducts[] m_skus = new SkuProducts[0];

    /// <summary>The products on sale for this SKU (none when the SKU has no list).</summary>
    public Product[] GetProducts(string sku)
    {
        for (int i = 0; i < m_skus.Length; i++)
        {
            if (m_skus[i].m_sku == sku)
            {
                return m_skus[i].m_products;
            }
        }
        return new Product[0];
    }

    public Product GetProduct(string sku, string productId)
    {
        return Array.Find(GetProducts(sku), p => p.m_productId == productId);
    }
}
