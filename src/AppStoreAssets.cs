/*
 * Defines the store catalogue that the Soomla store library reads through IStoreAssets: two
 * virtual currencies, a set of currency packs and a set of virtual goods. Each item is built once
 * as a static field and keyed by a string id. Coin packs come in two kinds. Thirteen reward packs
 * are priced at zero coins, so they add coins at no cost, and four packs are bought through the
 * platform market. Goods and the gem pack are priced in coins, except the remove-ads item, which
 * is a market purchase. The getter methods return these same static objects in fixed arrays, and a
 * single category groups the shield and radar goods.
 */
using System.Collections.Generic;
using Soomla;
using Soomla.Store;


/// <summary>
/// Static field initializers run in textual order, so the two currency fields must stay above every
/// pack and good that reads COIN_CURRENCY.ID or GEM_CURRENCY.ID. Moving one of those items above
/// the currencies would dereference a null field while the type initializes.
/// </summary>
public class AppStoreAssets : IStoreAssets {
	
	/// <summary>
	/// Currency ids. Each pack and price reaches a currency through the ID of the currency objects
	/// built from these strings, so changing one here changes what every pack credits or charges.
	/// </summary>
	public const string VIRTUAL_CURRENCY_COIN = "mommygoose.currency.coin";
	public const string VIRTUAL_CURRENCY_GEM = "mommygoose.currency.gem";
	
	/// <summary>
	/// Ids of the items sold through the platform market. Each PurchaseWithMarket entry below
	/// reuses its string both as the item id and as the market product id.
	/// </summary>
	public const string IN_APP_REMOVE_ADS = "mommygoose.remove_ads.inapp";
	public const string IN_APP_5K_GOLD_COINS = "mommygoose.5k_gold_coins.inapp";
	public const string IN_APP_15K_GOLD_COINS = "mommygoose.15k_gold_coins.inapp";
	public const string IN_APP_25K_GOLD_COINS = "mommygoose.25k_gold_coins.inapp";
	public const string IN_APP_50K_GOLD_COINS = "mommygoose.50k_gold_coins.inapp";	
	/// <summary>
	/// Id of the one-gem pack. Unlike the ids above, it is priced in coins rather than through the
	/// market, and it appears in VirtualItems rather than in MarketItems.
	/// </summary>
	public const string IN_APP_BUY_1_GEM = "mommygoose.buy_1_gem";
	
	/// <summary>
	/// These are static rather than const, so they can be reassigned at runtime. The clock and
	/// token goods still read them only once, when the type initializes.
	/// </summary>
	public static string GOOSE_GAME_CLOCK = "mommygoose.timer.keeper";
	public static string GOOSE_GAME_TOKEN = "mommygoose.game.token";
	
	/// <summary>
	/// Ids of the two upgrades. Each is priced at 250 coins below, and together they are the whole
	/// of GENERAL_CATEGORY.
	/// </summary>
	public const string GOOSE_SHIELD_UPGRADE = "mommygoose.upgrade.shield";
	public const string GOOSE_RADAR_UPGRADE = "mommygoose.upgrade.radar";
	
	/// <summary>
	/// Id of a lifetime good priced at zero coins. Unlike every other id here, it has no prefix.
	/// </summary>
	public const string REMOVE_DAILY_LIMIT = "remove.daily.limit";
	
	/// <summary>
	/// Ids of the reward packs. The number in each name matches the coins its pack grants, in steps
	/// of 50 up to 600 and then steps of 100 up to 1000.
	/// </summary>
	public const string REWARD_200_GOLD_COINS = "goosereward.200_gold_coins";
	public const string REWARD_250_GOLD_COINS = "goosereward.250_gold_coins";
	public const string REWARD_300_GOLD_COINS = "goosereward.300_gold_coins";
	public const string REWARD_350_GOLD_COINS = "goosereward.350_gold_coins";
	public const string REWARD_400_GOLD_COINS = "goosereward.400_gold_coins";
	public const string REWARD_450_GOLD_COINS = "goosereward.450_gold_coins";
	public const string REWARD_500_GOLD_COINS = "goosereward.500_gold_coins";
	public const string REWARD_550_GOLD_COINS = "goosereward.550_gold_coins";
	public const string REWARD_600_GOLD_COINS = "goosereward.600_gold_coins";
	public const string REWARD_700_GOLD_COINS = "goosereward.700_gold_coins";
	public const string REWARD_800_GOLD_COINS = "goosereward.800_gold_coins";
	public const string REWARD_900_GOLD_COINS = "goosereward.900_gold_coins";
	public const string REWARD_1000_GOLD_COINS = "goosereward.1000_gold_coins";
	
	
	
	/// <summary>
	/// The coin currency that every coin price and coin pack below refers to by its ID.
	/// </summary>
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency
		(
			"Gold Coin",		// name
			"Use to buy power ups, items & life",		// description
			AppStoreAssets.VIRTUAL_CURRENCY_COIN				// id
		);
	
	/// <summary>
	/// Among the packs shown, only the one-gem pack credits this currency.
	/// </summary>
	public static VirtualCurrency GEM_CURRENCY = new VirtualCurrency
		(
			"Gems",						// name
			"Use to buy additional life",	// description
			AppStoreAssets.VIRTUAL_CURRENCY_GEM					// id
		);
	
	
	//	Virtual currency packs.
	public static VirtualCurrencyPack BUY_1_GEM_SUVG = new VirtualCurrencyPack (
			"1 Gem",							// name
			"Reward 1 gem.",					// description
			AppStoreAssets.IN_APP_BUY_1_GEM,						// id
			1,		        					// number 
			GEM_CURRENCY.ID,					// associate to currency
			new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 250) 			//	price in gold coins
		);
	
	/// <summary>
	/// Reward packs grant their number of coins at a price of zero coins, so buying this one
	/// credits 200 coins and deducts nothing. The twelve packs that follow repeat this pattern,
	/// changing only the amount and the id.
	/// </summary>
	public static VirtualCurrencyPack REWARD_200_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"200 Gold Coins",					// name
		"Reward 200 gold coins.",					// description
		AppStoreAssets.REWARD_200_GOLD_COINS,						// id
		200,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_250_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"250 Gold Coins",					// name
		"Reward 250 gold coins.",					// description
		AppStoreAssets.REWARD_250_GOLD_COINS,						// id
		250,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_300_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"300 Gold Coins",					// name
		"Reward 300 gold coins.",					// description
		AppStoreAssets.REWARD_300_GOLD_COINS,						// id
		300,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);

	public static VirtualCurrencyPack REWARD_350_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"350 Gold Coins",					// name
		"Reward 350 gold coins.",					// description
		AppStoreAssets.REWARD_350_GOLD_COINS,						// id
		350,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_400_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"400 Gold Coins",					// name
		"Reward 400 gold coins.",					// description
		AppStoreAssets.REWARD_400_GOLD_COINS,						// id
		400,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);

	public static VirtualCurrencyPack REWARD_450_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"450 Gold Coins",					// name
		"Reward 450 gold coins.",					// description
		AppStoreAssets.REWARD_450_GOLD_COINS,						// id
		450,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_500_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"500 Gold Coins",					// name
		"Reward 500 gold coins.",					// description
		AppStoreAssets.REWARD_500_GOLD_COINS,						// id
		500,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_550_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"550 Gold Coins",					// name
		"Reward 550 gold coins.",					// description
		AppStoreAssets.REWARD_550_GOLD_COINS,						// id
		550,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_600_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"600 Gold Coins",					// name
		"Reward 600 gold coins.",					// description
		AppStoreAssets.REWARD_600_GOLD_COINS,						// id
		600,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	/// <summary>
	/// From here the reward step grows from 50 to 100 coins per pack.
	/// </summary>
	public static VirtualCurrencyPack REWARD_700_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"700 Gold Coins",					// name
		"Reward 700 gold coins.",					// description
		AppStoreAssets.REWARD_700_GOLD_COINS,						// id
		700,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_800_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"800 Gold Coins",					// name
		"Reward 800 gold coins.",					// description
		AppStoreAssets.REWARD_800_GOLD_COINS,						// id
		800,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_900_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"900 Gold Coins",					// name
		"Reward 900 gold coins.",					// description
		AppStoreAssets.REWARD_900_GOLD_COINS,						// id
		900,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	public static VirtualCurrencyPack REWARD_1000_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"1000 Gold Coins",					// name
		"Reward 1000 gold coins.",					// description
		AppStoreAssets.REWARD_1000_GOLD_COINS,						// id
		1000,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0) 			
	);
	
	/// <summary>
	/// Market packs are priced in the store's money, so the coin rate improves with size. This pack
	/// gives about 5,051 coins per unit at 0.99, while the 50,000-coin pack gives about 12,531 per
	/// unit at 3.99. A 5,000-coin pack buys 20 shields or 20 gems at 250 coins each.
	/// </summary>
	public static VirtualCurrencyPack IN_APP_5K_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"5,000 Gold Coins",					// name
		"Buy 5,000 gold coins.",					// description
		AppStoreAssets.IN_APP_5K_GOLD_COINS,						// id
		5000,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithMarket(AppStoreAssets.IN_APP_5K_GOLD_COINS, 0.99)							// market item
	);
	
	public static VirtualCurrencyPack IN_APP_15K_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"15,000 Gold Coins",					// name
		"Buy 15,000 gold coins.",					// description
		AppStoreAssets.IN_APP_15K_GOLD_COINS,						// id
		15000,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithMarket(AppStoreAssets.IN_APP_15K_GOLD_COINS, 1.99)							// market item
	);
	
	public static VirtualCurrencyPack IN_APP_25K_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"25,000 Gold Coins",					// name
		"Buy 25,000 gold coins.",					// description
		AppStoreAssets.IN_APP_25K_GOLD_COINS,						// id
		25000,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithMarket(AppStoreAssets.IN_APP_25K_GOLD_COINS, 2.99)							// market item
	);
	
	public static VirtualCurrencyPack IN_APP_50K_GOLD_COINS_SUVG = new VirtualCurrencyPack (
		"50,000 Gold Coins",					// name
		"Buy 50,000 gold coins.",					// description
		AppStoreAssets.IN_APP_50K_GOLD_COINS,						// id
		50000,		        					// number 
		COIN_CURRENCY.ID,					// associate to currency
		new PurchaseWithMarket(AppStoreAssets.IN_APP_50K_GOLD_COINS, 3.99)							// market item
	);
	
	/// <summary>
	/// A single-use good, charged 250 coins for each unit bought.
	/// </summary>
	public static VirtualGood GOOSE_SHIELD_UPGRADE_VG = new SingleUseVG(
			"Shield",                       // name
			"15 seconds sheilds protection",// description
			AppStoreAssets.GOOSE_SHIELD_UPGRADE,     // id
			new PurchaseWithVirtualItem    // purchase type
			(COIN_CURRENCY.ID, 250) // currency and amount required				
		);
	
	public static VirtualGood GOOSE_RADAR_UPGRADE_VG = new SingleUseVG(
			"Egg Radar",                      // name
			"Goose guide for directions to egg",// description
			AppStoreAssets.GOOSE_RADAR_UPGRADE,     // id
			new PurchaseWithVirtualItem    // purchase type
			(COIN_CURRENCY.ID, 250) // currency and amount required		
		);
	
	/// <summary>
	/// A lifetime good priced at zero coins, so owning it never costs the player any coins.
	/// </summary>
	public static VirtualGood REMOVE_DAILY_LIMIT_LTVG = new LifetimeVG(
			"Remove daily limit",                      // name
			"Remove daily limit",// description
			AppStoreAssets.REMOVE_DAILY_LIMIT,     // id
			new PurchaseWithVirtualItem    // purchase type
			(COIN_CURRENCY.ID, 0) // currency and amount required		
		);
	
	//	the market item for Mommy's Goose game:
	public static VirtualGood IN_APP_REMOVE_ADS_LTVG = new LifetimeVG(
			"Remove Ads",                      // name
			"Remove ads",// description
			AppStoreAssets.IN_APP_REMOVE_ADS,     // id
			new PurchaseWithMarket
				(AppStoreAssets.IN_APP_REMOVE_ADS, 5.99)
		);
	
	/// <summary>
	/// The clock and token are single-use goods priced at zero coins, and neither belongs to the
	/// category below.
	/// </summary>
	public static VirtualGood GOOSE_GAME_CLOCK_VG = new SingleUseVG(
			"Virtual clock",	// item name
			"Virtual clock", // description
			AppStoreAssets.GOOSE_GAME_CLOCK, // item id
			new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0)
		);
	
	public static VirtualGood GOOSE_GAME_TOKEN_VG = new SingleUseVG(
			"Virtual token",	// item name
			"Virtual token", // description
			AppStoreAssets.GOOSE_GAME_TOKEN, // item id
			new PurchaseWithVirtualItem(COIN_CURRENCY.ID, 0)
		);
	
	
	
	/// <summary>
	/// The only category. It holds just the shield and radar ids, so the other goods stay outside
	/// any category.
	/// </summary>
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory
	(
		"General", new List<string>(new string[]{		
			AppStoreAssets.GOOSE_SHIELD_UPGRADE,
			AppStoreAssets.GOOSE_RADAR_UPGRADE})
	);
	
	/// <summary>
	/// Holds four ids that are priced through PurchaseWithVirtualItem. The clock, token and
	/// reward-pack ids are priced the same way but are not included.
	/// </summary>
	public static string[] VirtualItems = {
		AppStoreAssets.GOOSE_SHIELD_UPGRADE,
		AppStoreAssets.GOOSE_RADAR_UPGRADE,
		AppStoreAssets.REMOVE_DAILY_LIMIT,
		IN_APP_BUY_1_GEM,
	};
	
	/// <summary>
	/// Holds exactly the five ids whose items are priced through PurchaseWithMarket.
	/// </summary>
	public static string[] MarketItems = {
		AppStoreAssets.IN_APP_REMOVE_ADS,
		AppStoreAssets.IN_APP_5K_GOLD_COINS,
		AppStoreAssets.IN_APP_15K_GOLD_COINS,
		AppStoreAssets.IN_APP_25K_GOLD_COINS,
		AppStoreAssets.IN_APP_50K_GOLD_COINS		
	};
	
	//	the inheritant interface:
	
	public int GetVersion()
	{
		// The catalogue version reported to the store through IStoreAssets.
		return 2;
	}
	
	/// <summary>
	/// Returns both currencies in a new array on each call, wrapping the same static objects.
	/// </summary>
	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[]{            
            COIN_CURRENCY,
			GEM_CURRENCY
		};
	}
	
	/// <summary>
	/// Returns all six goods in a new array on each call, including the zero-cost and market-priced
	/// ones.
	/// </summary>
	public VirtualGood[] GetGoods()
	{	
		return new VirtualGood[] {            
			REMOVE_DAILY_LIMIT_LTVG,
			GOOSE_SHIELD_UPGRADE_VG,
			GOOSE_RADAR_UPGRADE_VG,
			IN_APP_REMOVE_ADS_LTVG,
			GOOSE_GAME_CLOCK_VG,
			GOOSE_GAME_TOKEN_VG
		};
	}
	
	/// <summary>
	/// Builds the pack list in a fixed order: the thirteen reward packs by ascending amount, then
	/// the gem pack, then the four market packs by ascending size. A new pack field is not returned
	/// unless it is also added here.
	/// </summary>
	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		var virtualCurrencyPacks = new List<VirtualCurrencyPack>();
		
		virtualCurrencyPacks.Add(REWARD_200_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_250_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_300_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_350_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_400_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_450_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_500_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_550_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_600_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_700_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_800_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_900_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(REWARD_1000_GOLD_COINS_SUVG);
		
		virtualCurrencyPacks.Add(BUY_1_GEM_SUVG);
		
		virtualCurrencyPacks.Add(IN_APP_5K_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(IN_APP_15K_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(IN_APP_25K_GOLD_COINS_SUVG);
		virtualCurrencyPacks.Add(IN_APP_50K_GOLD_COINS_SUVG);
		
		return virtualCurrencyPacks.ToArray();
	}
	
	public VirtualCategory[] GetCategories()
	{
		// Wraps the single category in a new array.
		return new VirtualCategory[]{GENERAL_CATEGORY};
	}
}
