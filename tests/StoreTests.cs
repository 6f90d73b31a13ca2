/*
 * Checks the store in two ways: through the main screen's store components, whose buy calls change
 * balances and the alert, text, blur and scroll state, and through StoreInventory and SoomlaStore
 * called directly. Billing answers unpaid until a test sets BillingAnswersPaid, so each flow is
 * checked first on its failure path and then paid. Subscribed lambdas turn store events into
 * strings, so the tests can compare exact order and amounts.
 */
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;
using Xunit;
using A = AppStoreAssets;

namespace GooseGame.Tests
{
    public class StoreTests : GameTest
    {
        static int Balance(string id) { return StoreInventory.GetItemBalance(id); }

        [Fact]
        public void StoreScreenSellsForCoinsAndSendsMarketItemsToBilling()
        {
            EngineHost.OpenScene("MainScreen");
            EngineHost.Step(0.1f);
            AppStoreEvents store = Find("Store").GetComponent<AppStoreEvents>();
            AppStoreHandler screen = Find("Store").GetComponent<AppStoreHandler>();
            // Both upgrades start at a balance of 1.
            Assert.Equal(1, Balance(A.GOOSE_SHIELD_UPGRADE));
            Assert.Equal(1, Balance(A.GOOSE_RADAR_UPGRADE));

            // Too few coins: nothing changes, the failure shows, and the store scrolls to the coin packs.
            store.BuyShield();
            store.BuyGem();
            Assert.Contains("Insufficient Gold Coins", screen.storeAlertText.text);
            Assert.False(screen.blurStore.activeSelf);
            EngineHost.Step(2.5f);
            // After 2.5 s the scroll bar has moved to 0.5, within three decimal places.
            Assert.Equal(0.5f, screen.storeScrollBar.value, 3);
            Assert.Equal(1, Balance(A.GOOSE_SHIELD_UPGRADE));
            Assert.Equal(0, Balance(A.VIRTUAL_CURRENCY_GEM));

            // Enough coins: one more of each, the price taken.
            StoreInventory.GiveItem(A.VIRTUAL_CURRENCY_COIN, 800);
            store.BuyShield();
            store.BuyRadar();
            store.BuyGem();
            Assert.Equal("Purchased successful. Buy more.", screen.storeText.text);
            Assert.Equal(new[] { 2, 2, 1, 50 }, new[] { Balance(A.GOOSE_SHIELD_UPGRADE), Balance(A.GOOSE_RADAR_UPGRADE),
                Balance(A.VIRTUAL_CURRENCY_GEM), Balance(A.VIRTUAL_CURRENCY_COIN) });

            // Billing answers unpaid: the failure path, nothing given, no scroll.
            EngineHost.Step(2.5f);
            // The scroll bar is reset so that an unwanted scroll would show.
            screen.storeScrollBar.value = 0f;
            store.Buy5KGoldCoin();
            store.BuyRemoveAds();
            EngineHost.Step(2.5f);
            Assert.Equal(0f, screen.storeScrollBar.value);
            Assert.False(screen.blurStore.activeSelf);
            Assert.Equal(50, Balance(A.VIRTUAL_CURRENCY_COIN));
            Assert.Equal(0, PlayerPrefs.GetInt("mommygoose.remove_limit"));
            Assert.True(screen.removeAdsButton.activeSelf);

            // A paid answer: the pack adds its coins and sets the remove-limit flag; remove-ads is owned.
            SoomlaStore.BillingAnswersPaid = true;
            store.Buy5KGoldCoin();
            store.BuyRemoveAds();
            // 50 + 5000 = 5050.
            Assert.Equal(5050, Balance(A.VIRTUAL_CURRENCY_COIN));
            Assert.Equal(1, PlayerPrefs.GetInt("mommygoose.remove_limit"));
            Assert.True(screen.removeAdsSuccess.activeSelf && !screen.removeAdsButton.activeSelf);

            // Back on the main screen: no second bonus, the old screen's handlers do no harm.
            EngineHost.OpenScene("MainScreen");
            EngineHost.Step(0.1f);
            store = Find("Store").GetComponent<AppStoreEvents>();
            store.BuyShield();
            // RemoveGameLimit gives the lifetime good, balance 1, and radar stays at 2.
            store.RemoveGameLimit();
            Assert.Equal(3, Balance(A.GOOSE_SHIELD_UPGRADE));
            Assert.Equal(1, Balance(A.REMOVE_DAILY_LIMIT));
            Assert.Equal(2, Balance(A.GOOSE_RADAR_UPGRADE));
            NoErrors();
        }

        [Fact]
        public void InventoryRulesForFundsPacksAndLifetimeGoods()
        {
            // The store starts without a scene here.
            SoomlaStore.Initialize(new AppStoreAssets());
            List<string> changes = new List<string>();
            // Each entry is written as "id balance added".
            StoreEvents.OnCurrencyBalanceChanged += (c, balance, added) => changes.Add(c.ItemId + " " + balance + " " + added);
            StoreEvents.OnGoodBalanceChanged += (g, balance, added) => changes.Add(g.ItemId + " " + balance + " " + added);
            StoreEvents.OnItemPurchaseStarted += i => changes.Add("started");

            // Insufficient funds: thrown before anything is taken, given or raised.
            StoreInventory.GiveItem(A.VIRTUAL_CURRENCY_COIN, 249);
            changes.Clear();
            // Neither the 250-coin shield nor the gem is affordable with 249 coins, and no event
            // fires.
            Assert.Throws<InsufficientFundsException>(() => StoreInventory.BuyItem(A.GOOSE_SHIELD_UPGRADE));
            Assert.Throws<InsufficientFundsException>(() => StoreInventory.BuyItem(A.IN_APP_BUY_1_GEM));
            Assert.Empty(changes);
            Assert.Equal(249, Balance(A.VIRTUAL_CURRENCY_COIN));

            // A pack adds its amount to its currency and has no balance of its own; taking it takes that amount.
            StoreInventory.GiveItem(A.REWARD_250_GOLD_COINS, 2);
            // Two packs arrive as one change: 249 + 2×250 = 749, added 500.
            Assert.Equal(new[] { "mommygoose.currency.coin 749 500" }, changes);
            Assert.Equal(0, Balance(A.REWARD_250_GOLD_COINS));
            StoreInventory.TakeItem(A.REWARD_200_GOLD_COINS, 1);
            StoreInventory.BuyItem(A.IN_APP_BUY_1_GEM);
            // Taking a 200 pack leaves 549. The gem then costs 250, leaving 299.
            Assert.Equal(299, Balance(A.VIRTUAL_CURRENCY_COIN));
            Assert.Equal(1, Balance(A.VIRTUAL_CURRENCY_GEM));

            // A lifetime good is owned or not, whatever the amount.
            changes.Clear();
            // Giving 3 sets the balance to 1, which is owned.
            StoreInventory.GiveItem(A.REMOVE_DAILY_LIMIT, 3);
            StoreInventory.BuyItem(A.REMOVE_DAILY_LIMIT);
            Assert.Equal(1, Balance(A.REMOVE_DAILY_LIMIT));
            StoreInventory.TakeItem(A.REMOVE_DAILY_LIMIT, 1);
            Assert.Equal(0, Balance(A.REMOVE_DAILY_LIMIT));
            // Buying the owned good raises a coin event with 0 added and a good event with 0
            // added. Taking it reports 0 and -1.
            Assert.Equal(new[] { "remove.daily.limit 1 1", "started", "mommygoose.currency.coin 299 0",
                "remove.daily.limit 1 0", "remove.daily.limit 0 -1" }, changes);
        }

        [Fact]
        public void BillingAnswersUnpaidUnlessATestAnswersPaid()
        {
            SoomlaStore.Initialize(new AppStoreAssets());
            List<string> events = new List<string>();
            StoreEvents.OnMarketPurchaseStarted += i => events.Add("started " + i.ItemId);
            StoreEvents.OnMarketPurchaseCancelled += i => events.Add("cancelled");
            StoreEvents.OnMarketPurchase += (i, payload, extra) => events.Add("paid " + payload);
            StoreEvents.OnCurrencyBalanceChanged += (c, balance, added) => events.Add("coins " + balance);
            StoreEvents.OnItemPurchased += (i, payload) => events.Add("purchased " + i.ItemId + " " + payload);

            // A market-priced item bought through the inventory goes to billing too.
            StoreInventory.BuyItem(A.IN_APP_5K_GOLD_COINS, "p");
            // Unpaid, billing starts and then cancels, and no coins arrive.
            Assert.Equal(new[] { "started " + A.IN_APP_5K_GOLD_COINS, "cancelled" }, events);
            Assert.Equal(0, Balance(A.VIRTUAL_CURRENCY_COIN));

            events.Clear();
            SoomlaStore.BillingAnswersPaid = true;
            SoomlaStore.BuyMarketItem(A.IN_APP_5K_GOLD_COINS, "p");
            // Paid, the events run in order: start, paid with the payload, coins to 5000, then
            // purchased with the same payload.
            Assert.Equal(new[] { "started " + A.IN_APP_5K_GOLD_COINS, "paid p", "coins 5000",
                "purchased " + A.IN_APP_5K_GOLD_COINS + " p" }, events);
        }
    }
}
