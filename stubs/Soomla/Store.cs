// Stand-in written for this project: a small replacement for the Soomla store library (catalogue,
// inventory balances, purchases, store events). It is not the Soomla library itself. Balances are
// kept in memory only, and the billing service is a plain stand-in that answers "not paid".

using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>
    /// The game's catalogue, handed to SoomlaStore.Initialize.
    /// </summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    // ---------------------------------------------------------------- items

    public abstract class VirtualItem : SoomlaEntity
    {
        protected VirtualItem(string name, string description, string itemId)
            : base(itemId, name, description)
        {
        }

        public string ItemId
        {
            get { return ID; }
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType { get; private set; }

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    /// <summary>
    /// Gives CurrencyAmount of its currency each time it is given. Has no balance of its own.
    /// </summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount { get; private set; }
        public string CurrencyItemId { get; private set; }

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
            string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>
    /// A counted good: its balance is how many the player has.
    /// </summary>
    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>
    /// An owned good: its balance is 1 when owned, 0 when not.
    /// </summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class EquippableVG : LifetimeVG
    {
        public EquippableVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class UpgradeVG : LifetimeVG
    {
        public UpgradeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
        public string Name { get; private set; }
        public List<string> GoodItemIds { get; private set; }

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds ?? new List<string>();
        }
    }

    // ---------------------------------------------------------------- prices

    public abstract class PurchaseType
    {
    }

    /// <summary>
    /// Price paid with Amount of another item (a currency here).
    /// </summary>
    public class PurchaseWithVirtualItem : PurchaseType
    {
        public string TargetItemId { get; private set; }
        public int Amount { get; private set; }

        public PurchaseWithVirtualItem(string targetItemId, int amount)
        {
            TargetItemId = targetItemId;
            Amount = amount;
        }
    }

    /// <summary>
    /// Price paid with real money through the app store's billing.
    /// </summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public string ProductId { get; private set; }
        public double Price { get; private set; }

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    // ---------------------------------------------------------------- exceptions

    public class InsufficientFundsException : Exception
    {
        public string ItemId { get; private set; }

        public InsufficientFundsException(string itemId)
            : base("Not enough funds to buy item: " + itemId)
        {
            ItemId = itemId;
        }
    }

    public class VirtualItemNotFoundException : Exception
    {
        public string ItemId { get; private set; }

        public VirtualItemNotFoundException(string itemId)
            : base("No virtual item in the store catalogue with id: " + itemId)
        {
            ItemId = itemId;
        }
    }

    // ---------------------------------------------------------------- store

    public static class SoomlaStore
    {
        // Catalogue, registered by Initialize. Balances are kept in StoreInventory.
        private static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
        private static readonly Dictionary<string, PurchasableVirtualItem> marketItems = new Dictionary<string, PurchasableVirtualItem>();
        private static readonly List<VirtualCategory> categories = new List<VirtualCategory>();

        /// <summary>
        /// Test-only switch: when true, the billing stand-in answers market purchases as paid.
        /// Nothing in the game sets it; it stays false (unpaid) unless a test sets it.
        /// </summary>
        internal static bool BillingAnswersPaid;

        public static bool Initialized { get; private set; }

        public static void Initialize(IStoreAssets storeAssets)
        {
            if (storeAssets == null)
            {
                throw new ArgumentNullException(nameof(storeAssets));
            }

            // The catalogue is registered again; balances are kept.
            items.Clear();
            marketItems.Clear();
            categories.Clear();
            foreach (VirtualCurrency currency in storeAssets.GetCurrencies() ?? new VirtualCurrency[0])
            {
                Register(currency);
            }
            foreach (VirtualGood good in storeAssets.GetGoods() ?? new VirtualGood[0])
            {
                Register(good);
            }
            foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0])
            {
                Register(pack);
            }
            categories.AddRange(storeAssets.GetCategories() ?? new VirtualCategory[0]);

            Initialized = true;
            StoreEvents.RaiseSoomlaStoreInitialized();
        }

        public static void StartIabServiceInBg()
        {
            StoreEvents.RaiseIabServiceStarted();
        }

        /// <summary>
        /// Buys a market item through the billing stand-in. Unpaid (the default): started, then
        /// cancelled, nothing given. Paid (test switch only): started, market purchase, the item is
        /// given, then item purchased.
        /// </summary>
        public static void BuyMarketItem(string productId, string payload)
        {
            PurchasableVirtualItem item;
            if (productId == null || !marketItems.TryGetValue(productId, out item))
            {
                throw new VirtualItemNotFoundException(productId);
            }

            StoreEvents.RaiseMarketPurchaseStarted(item);
            if (!BillingAnswersPaid)
            {
                StoreEvents.RaiseMarketPurchaseCancelled(item);
                return;
            }

            StoreEvents.RaiseMarketPurchase(item, payload, new Dictionary<string, string>());
            StoreInventory.GiveItem(item.ItemId, 1);
            StoreEvents.RaiseItemPurchased(item, payload);
        }

        internal static VirtualItem GetItem(string itemId)
        {
            VirtualItem item;
            if (itemId == null || !items.TryGetValue(itemId, out item))
            {
                throw new VirtualItemNotFoundException(itemId);
            }
            return item;
        }

        private static void Register(VirtualItem item)
        {
            if (item == null)
            {
                return;
            }
            items[item.ItemId] = item;
            PurchasableVirtualItem purchasable = item as PurchasableVirtualItem;
            PurchaseWithMarket market = purchasable == null ? null : purchasable.PurchaseType as PurchaseWithMarket;
            if (market != null)
            {
                marketItems[market.ProductId] = purchasable;
            }
        }

        internal static void Clear()
        {
            items.Clear();
            marketItems.Clear();
            categories.Clear();
            Initialized = false;
            BillingAnswersPaid = false;
            StoreInventory.ClearBalances();
            StoreEvents.ClearSubscribers();
        }
    }

    // ---------------------------------------------------------------- inventory

    public static class StoreInventory
    {
        // Balance per item id, in memory. Kept across a second SoomlaStore.Initialize.
        private static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        /// <summary>
        /// Currencies and single-use goods: the count. Lifetime goods: 1 owned, 0 not. Packs: 0.
        /// </summary>
        public static int GetItemBalance(string itemId)
        {
            VirtualItem item = SoomlaStore.GetItem(itemId);
            if (item is VirtualCurrencyPack)
            {
                return 0;
            }
            int balance;
            balances.TryGetValue(item.ItemId, out balance);
            return balance;
        }

        public static void GiveItem(string itemId, int amount)
        {
            ChangeBalance(SoomlaStore.GetItem(itemId), amount);
        }

        public static void TakeItem(string itemId, int amount)
        {
            ChangeBalance(SoomlaStore.GetItem(itemId), -(long)amount);
        }

        public static void BuyItem(string itemId)
        {
            BuyItem(itemId, "");
        }

        /// <summary>
        /// Priced in a virtual item: throws InsufficientFundsException (nothing changed) when the
        /// balance is short; otherwise takes the price and gives the item. Priced in the market:
        /// goes to billing, like SoomlaStore.BuyMarketItem.
        /// </summary>
        public static void BuyItem(string itemId, string payload)
        {
            PurchasableVirtualItem item = SoomlaStore.GetItem(itemId) as PurchasableVirtualItem;
            if (item == null)
            {
                // A currency has no price, so it cannot be bought.
                throw new VirtualItemNotFoundException(itemId);
            }

            PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
            if (market != null)
            {
                SoomlaStore.BuyMarketItem(market.ProductId, payload);
                return;
            }

            PurchaseWithVirtualItem price = item.PurchaseType as PurchaseWithVirtualItem;
            if (price != null && GetItemBalance(price.TargetItemId) < price.Amount)
            {
                throw new InsufficientFundsException(itemId);
            }

            StoreEvents.RaiseItemPurchaseStarted(item);
            if (price != null)
            {
                TakeItem(price.TargetItemId, price.Amount);
            }
            GiveItem(item.ItemId, 1);
            StoreEvents.RaiseItemPurchased(item, payload);
        }

        private static void ChangeBalance(VirtualItem item, long change)
        {
            VirtualCurrencyPack pack = item as VirtualCurrencyPack;
            if (pack != null)
            {
                ChangeBalance(SoomlaStore.GetItem(pack.CurrencyItemId), pack.CurrencyAmount * change);
                return;
            }

            int oldBalance;
            balances.TryGetValue(item.ItemId, out oldBalance);
            int newBalance;
            if (item is LifetimeVG)
            {
                newBalance = change > 0 ? 1 : (change < 0 ? 0 : oldBalance);
            }
            else
            {
                // Counts never go below 0 nor past int.MaxValue.
                newBalance = (int)Math.Clamp(oldBalance + change, 0L, int.MaxValue);
            }
            balances[item.ItemId] = newBalance;

            int amountAdded = newBalance - oldBalance;
            VirtualCurrency currency = item as VirtualCurrency;
            if (currency != null)
            {
                StoreEvents.RaiseCurrencyBalanceChanged(currency, newBalance, amountAdded);
            }
            VirtualGood good = item as VirtualGood;
            if (good != null)
            {
                StoreEvents.RaiseGoodBalanceChanged(good, newBalance, amountAdded);
            }
        }

        internal static void ClearBalances()
        {
            balances.Clear();
        }
    }

    // ---------------------------------------------------------------- events

    public static class StoreEvents
    {
        // Some events are never raised by this stand-in (refunds, equipping, restore, errors...);
        // they only exist so the game's handlers can subscribe.
#pragma warning disable CS0067, CS0414
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketRefund;
        public static event Action<PurchasableVirtualItem, string> OnItemPurchased;
        public static event Action<EquippableVG> OnGoodEquipped;
        public static event Action<EquippableVG> OnGoodUnEquipped;
        public static event Action<VirtualGood, UpgradeVG> OnGoodUpgrade;
        public static event Action OnBillingSupported;
        public static event Action OnBillingNotSupported;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem> OnItemPurchaseStarted;
        public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
        public static event Action<VirtualGood, int, int> OnGoodBalanceChanged;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action OnRestoreTransactionsStarted;
        public static event Action<bool> OnRestoreTransactionsFinished;
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<int> OnUnexpectedStoreError;
        public static event Action OnIabServiceStarted;
        public static event Action OnIabServiceStopped;
#pragma warning restore CS0067, CS0414

        internal static void RaiseMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            OnMarketPurchase?.Invoke(item, payload, extra);
        }

        internal static void RaiseItemPurchased(PurchasableVirtualItem item, string payload)
        {
            OnItemPurchased?.Invoke(item, payload);
        }

        internal static void RaiseMarketPurchaseStarted(PurchasableVirtualItem item)
        {
            OnMarketPurchaseStarted?.Invoke(item);
        }

        internal static void RaiseItemPurchaseStarted(PurchasableVirtualItem item)
        {
            OnItemPurchaseStarted?.Invoke(item);
        }

        internal static void RaiseCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
        {
            OnCurrencyBalanceChanged?.Invoke(currency, balance, amountAdded);
        }

        internal static void RaiseGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
        {
            OnGoodBalanceChanged?.Invoke(good, balance, amountAdded);
        }

        internal static void RaiseMarketPurchaseCancelled(PurchasableVirtualItem item)
        {
            OnMarketPurchaseCancelled?.Invoke(item);
        }

        internal static void RaiseSoomlaStoreInitialized()
        {
            OnSoomlaStoreInitialized?.Invoke();
        }

        internal static void RaiseIabServiceStarted()
        {
            OnIabServiceStarted?.Invoke();
        }

        internal static void ClearSubscribers()
        {
            OnMarketPurchase = null;
            OnMarketRefund = null;
            OnItemPurchased = null;
            OnGoodEquipped = null;
            OnGoodUnEquipped = null;
            OnGoodUpgrade = null;
            OnBillingSupported = null;
            OnBillingNotSupported = null;
            OnMarketPurchaseStarted = null;
            OnItemPurchaseStarted = null;
            OnCurrencyBalanceChanged = null;
            OnGoodBalanceChanged = null;
            OnMarketPurchaseCancelled = null;
            OnRestoreTransactionsStarted = null;
            OnRestoreTransactionsFinished = null;
            OnSoomlaStoreInitialized = null;
            OnUnexpectedStoreError = null;
            OnIabServiceStarted = null;
            OnIabServiceStopped = null;
        }
    }
}
