/*
 * Bridges the Soomla store and the game. Start subscribes handlers to StoreEvents. The handlers
 * log to outText and re-raise a smaller set of this component's own events, each keyed by item id.
 * The Buy methods raise a start event and then ask SoomlaStore or StoreInventory to buy. Results
 * arrive later through onItemPurchased or onMarketPurchaseCancelled, which split market items from
 * virtual items by membership in AppStoreAssets.MarketItems. FixedUpdate waits until SoomlaStore
 * reports it is initialized and then starts the billing service in the background once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Soomla.Store;

public class AppStoreEvents : MonoBehaviour {

	/// <summary>
	/// Text that DebugHelpers.Log receives with most messages; the IAB service start and stop
	/// callbacks log without it.
	/// </summary>
	public Text outText;

	/// <summary>
	/// All three purchase delegates share the signature (string itemId); the events below split
	/// each stage into a virtual-item and a market-item variant.
	/// </summary>
	public delegate void OnItemPurchaseStart(string itemId);
	public delegate void OnItemPurchaseSuccess(string itemId);
	public delegate void OnItemPurchaseFailed(string itemId);
	public event OnItemPurchaseStart OnVirtualItemPurchaseStart;
	public event OnItemPurchaseStart OnMarketItemPurchaseStart;
	public event OnItemPurchaseSuccess OnVirtualItemPurchaseSuccess;
	public event OnItemPurchaseSuccess OnMarketItemPurchaseSuccess;
	public event OnItemPurchaseFailed OnVirtualItemPurchaseFailed;
	public event OnItemPurchaseFailed OnMarketItemPurchaseFailed;

	public delegate void OnBalanceChanged(string itemId);
	public event OnBalanceChanged OnCurrencyBalanceChanged;
    public event OnBalanceChanged OnGoodBalanceChanged;

    public delegate void OnStoreError(int errorId);
    public event OnStoreError OnStoreUnknownError;

    /// <summary>
    /// Set once FixedUpdate has requested the background IAB service, so the request is not
    /// repeated on later physics steps.
    /// </summary>
    private bool storeIABInitialized;

    // Use this for initialization
    void Start () {
        
        // Each subscription routes a Soomla callback to the matching lower-case handler below,
        // whose parameters must match that StoreEvents signature.
        StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnMarketRefund += onMarketRefund;
		StoreEvents.OnItemPurchased += onItemPurchased;
        StoreEvents.OnGoodEquipped += onGoodEquipped;
        StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
        StoreEvents.OnGoodUpgrade += onGoodUpgrade;
        StoreEvents.OnBillingSupported += onBillingSupported;
        StoreEvents.OnBillingNotSupported += onBillingNotSupported;
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
		StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
		StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
		StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;
		DebugHelpers.Log ("My Device Id: " + DebugHelpers.GetAndroidAdMobID ());

        StoreEvents.OnIabServiceStarted += onIabServiceStarted;
        StoreEvents.OnIabServiceStopped += onIabServiceStopped;
    }
    
    void FixedUpdate()
    {
        // Checks on every physics step until SoomlaStore.Initialized is true; setting the flag at
        // that point keeps StartIabServiceInBg to a single call.
        if ((!storeIABInitialized) && (SoomlaStore.Initialized))
        {
            DebugHelpers.Log("In-App purchased IabService started", outText);
            storeIABInitialized = true;
            SoomlaStore.StartIabServiceInBg ();
        }
    }

	public void BuyRemoveAds(){
        // The start event is raised before the buy call, and success or cancellation arrives later
        // through onItemPurchased or onMarketPurchaseCancelled. The event is invoked directly, so
        // a subscriber must be attached or the call throws.
        OnMarketItemPurchaseStart("mommygoose.remove_ads.inapp");
        SoomlaStore.BuyMarketItem("mommygoose.remove_ads.inapp", "Remove Ads & Daily Limit");

    }

    public void Buy5KGoldCoin()
    {
        OnMarketItemPurchaseStart("mommygoose.5k_gold_coins.inapp");
        SoomlaStore.BuyMarketItem("mommygoose.5k_gold_coins.inapp", "Buy 5K Gold Coin");
    }

    public void Buy15KGoldCoin()
    {
        OnMarketItemPurchaseStart("mommygoose.15k_gold_coins.inapp");
        SoomlaStore.BuyMarketItem("mommygoose.15k_gold_coins.inapp", "Buy 15K Gold Coin");
    }

    public void Buy25KGoldCoin()
    {
        OnMarketItemPurchaseStart("mommygoose.25k_gold_coins.inapp");
        SoomlaStore.BuyMarketItem("mommygoose.25k_gold_coins.inapp", "Buy 25K Gold Coin");
    }

    public void Buy50KGoldCoin()
    {
        OnMarketItemPurchaseStart("mommygoose.50k_gold_coins.inapp");
        SoomlaStore.BuyMarketItem("mommygoose.50k_gold_coins.inapp", "Buy 50K Gold Coin");
    }

    public void BuyGem(){
        // Only InsufficientFundsException becomes OnVirtualItemPurchaseFailed; any other exception
        // from BuyItem propagates to the caller. A successful purchase is reported by
        // onItemPurchased, not here.
        try {
			OnVirtualItemPurchaseStart ("mommygoose.buy_1_gem");
			StoreInventory.BuyItem ("mommygoose.buy_1_gem", "Buy 1 gem");
		} 
		catch (InsufficientFundsException) {
			OnVirtualItemPurchaseFailed ("mommygoose.buy_1_gem");
		}
	}

	public void BuyShield(){
		try {
			OnVirtualItemPurchaseStart ("mommygoose.upgrade.shield");
			StoreInventory.BuyItem ("mommygoose.upgrade.shield", "Buy 1 shield");
		}
		catch (InsufficientFundsException) {
			OnVirtualItemPurchaseFailed ("mommygoose.upgrade.shield");
		}
	}

	public void BuyRadar(){
		try {
			OnVirtualItemPurchaseStart ("mommygoose.upgrade.radar");
			StoreInventory.BuyItem ("mommygoose.upgrade.radar", "Buy 1 egg radar");
		}
		catch (InsufficientFundsException) {
			OnVirtualItemPurchaseFailed ("mommygoose.upgrade.radar");
		}
	}

	public void RemoveGameLimit(){
        try {
			OnVirtualItemPurchaseStart ("remove.daily.limit");
			StoreInventory.BuyItem ("remove.daily.limit", "Remove daily limit");
		}
		catch (InsufficientFundsException) {
			OnVirtualItemPurchaseFailed ("remove.daily.limit");
		}
	}


    public void onSoomlaStoreInitialized() {
		DebugHelpers.Log ("In-App purchased Soomla initialized", outText);
    }

	public void onItemPurchaseStarted(PurchasableVirtualItem pvi) {
		DebugHelpers.Log ("In-App purchased started: " + pvi.ItemId, outText);
	}

	public void onMarketPurchase(PurchasableVirtualItem pvi, String payload, Dictionary<string, string> extra) {
	}

	public void onMarketRefund(PurchasableVirtualItem pvi) {
	}

	public void onItemPurchased(PurchasableVirtualItem pvi, string payload) {
		DebugHelpers.Log("In-App purchased successful: " + pvi.ItemId + ", payload: " + payload, outText);
		// Array.IndexOf returns -1 when the id is absent. An id listed in
		// AppStoreAssets.MarketItems raises the market success event, and every other id raises
		// the virtual one.
		if (Array.IndexOf (AppStoreAssets.MarketItems, pvi.ItemId) > -1) {
			OnMarketItemPurchaseSuccess (pvi.ItemId);
		} else {
			OnVirtualItemPurchaseSuccess (pvi.ItemId);
		}
	}

	public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
		DebugHelpers.Log("In-App purchased cancelled: " + pvi.ItemId, outText);
		// Uses the same market-or-virtual split as onItemPurchased, so listeners receive a
		// cancellation as a failure event.
		if (Array.IndexOf (AppStoreAssets.MarketItems, pvi.ItemId) > -1) {
			OnMarketItemPurchaseFailed (pvi.ItemId);
		} else {
			OnVirtualItemPurchaseFailed (pvi.ItemId);
		}
	}

	public void onGoodEquipped(EquippableVG good) {
	}

	public void onGoodUnequipped(EquippableVG good) {
	}

    public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade) {
    }

    public void onBillingSupported() {
    }

    public void onBillingNotSupported() {
    }

    public void onMarketPurchaseStarted(PurchasableVirtualItem pvi) {
    }

    /// <summary>
    /// Forwards only the currency id and drops balance and amountAdded, so listeners must look up
    /// the new balance themselves.
    /// </summary>
    public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded) {
        OnCurrencyBalanceChanged (virtualCurrency.ItemId);
	}

	public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded) {
        OnGoodBalanceChanged (good.ItemId);
	}

	public void onRestoreTransactionsStarted() {
	}

	public void onRestoreTransactionsFinished(bool success) {
	}

	/// <summary>
	/// Passes Soomla's error code through unchanged to OnStoreUnknownError.
	/// </summary>
	public void onUnexpectedStoreError(int errorCode) {
		OnStoreUnknownError (errorCode);
	}

	public void onIabServiceStarted() {
		DebugHelpers.Log ("In-App purchased IabService started");
	}

	public void onIabServiceStopped() {
		DebugHelpers.Log ("In-App purchased IabService stopped");
	}
}
