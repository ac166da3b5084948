/*
 * Base for a platform in-app store. Subclasses implement loading, buying, restoring and price
 * lookup, while this class allows purchases only in the READY state, tracks whether a purchase is
 * in flight and routes results to the callbacks. A purchase goes from BuyItem to PlatformBuyItem,
 * and the subclass reports the result through ProductBuyComplete, which clears the waiting flag.
 * Only subclasses change m_state; while it stays NONE, each UpdateStore call with network access
 * calls Load again.
 */
using P31RestKit;
using System;
using UnityEngine;

public abstract class StoreManager
{
    protected const string UNKNOWN_PRICE = "---";
    
    public enum StoreState
    {
        NONE,
        LOADING,
        READY,
        NOT_SUPPORTED
    }

    public enum IAPState
    {
        Purchased,
        Failed,
        Deferred,
        Restored,
        Cancelled,
    };

    /// <summary>
    /// These start as empty lambdas so they can be invoked with no subscriber, and Destroy returns
    /// the purchase and load callbacks to that state.
    /// </summary>
    public Action<bool,string> OnProductPurchased = (a, b) => { };
    public Action<string> OnProductRestored = (a) => { };
    public Action<bool> OnStoreLoaded = (a) => { };
    public delegate void ReconcileEvent(string productId);

    public event ReconcileEvent OnReconcileStoreItem;
    protected StoreState m_state;
    protected bool m_waitingForStore;
    protected StoreSettings m_storeSettings;

    public virtual void Destroy()
    {
        this.OnProductPurchased = (a, b) => { };
        this.OnStoreLoaded = (a) => { };
    }

    /// <summary>
    /// Shows the buy-failure message when the store isn't READY, the id is null or empty, or
    /// PlatformBuyItem returns false. Only a successful platform request sets the waiting flag.
    /// </summary>
    public void BuyItem(string productId)
    {
        if (m_state == StoreState.READY)
        {
            if (productId != null && productId != string.Empty && this.PlatformBuyItem(productId))
            {
                m_waitingForStore = true;
            }
            else
            {
                NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
            }
        }
        else
        {
            NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
        }
    }
    
    public abstract bool PlatformBuyItem(string productId);
   
    internal abstract void RestorePurchases();

    public abstract string GetProductPriceById(string productId);

    public abstract float GetProductValueById(string productId);

    public abstract string GetProductTitleById(string product);

    public virtual void Init(StoreSettings products)
    {
        this.m_storeSettings = products;
    }

    public bool IsWaitingForStore
    {
        get { return m_waitingForStore; }
    }

    public virtual void UpdateStore()
    {
        // Loads only from NONE, and only when some network is reachable.
        if (m_state == StoreState.NONE && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Load();
        }
    }

    protected abstract void Load();

    protected void ReconcileStoreItem(string productId)
    { 
        if (OnReconcileStoreItem != null)
        {
            OnReconcileStoreItem(productId);
        }
    }
    public virtual void ConsumeUnconsumedProducts()
    {

    }

    public virtual bool HasUnconsumedProducts()
    {
        return false;
    }

    /// <summary>
    /// Clears m_waitingForStore for every state, including Deferred and Cancelled, which raise no
    /// callback. A failure reports false to OnProductPurchased and shows the failure message only
    /// when offline.
    /// </summary>
    protected virtual void ProductBuyComplete(IAPState state, string productId)
    {
        switch (state)
        {
            case IAPState.Purchased:
            {
                if (OnProductPurchased != null)
                {
                    OnProductPurchased(true, productId);
                }
                break;
            }

            case IAPState.Restored:
            {
                if (OnProductRestored != null)
                {
                    OnProductRestored(productId);
                }
                break;
            }

            case IAPState.Failed:
            {
                if (OnProductPurchased != null)
                {
                    OnProductPurchased(false, productId);
                }
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
                }
                break;
            }

            case IAPState.Deferred:
            case IAPState.Cancelled:
                break;
        }
        m_waitingForStore = false;
    }

    internal bool IsReady()
    {
        return m_state == StoreState.READY;
    }
}
