/*
 * Drives the in-game store screen by listening to the store library's purchase and balance events.
 * It turns them into store text, a blocking blur overlay, scrollbar moves and public events for
 * other scripts. A purchase-start handler records the item being bought, shows the blur and a
 * processing alert. The success, failure and error handlers clear that item and hide the blur, and
 * the balance-changed handlers act only while an item is still recorded. Temporary store messages
 * revert to a default text after a real-time delay, run by a single restartable coroutine. Buying
 * a gold-coin pack writes a preference that Start reads back to lift the play limit.
 */
using UnityEngine;
using System.Collections;
using Soomla;
using Soomla.Store;
using Soomla.Profile;
using UnityEngine.UI;

public class AppStoreHandler : MonoBehaviour {

	private SocialProfileEvents socialProfileHandler;
	/// <summary>
	/// Store event source taken from this same GameObject in Start; InitSoomlaActionHandler
	/// subscribes through it, so it must be present before that call.
	/// </summary>
	private AppStoreEvents appStoreEvents;

	public Scrollbar storeScrollBar;
	public Text storeText;
	public Text storeAlertText;
	public GameObject blurStore;
	public GameObject removeAdsButton, removeAdsSuccess;

	/// <summary>
	/// Kind and outcome of the latest purchase attempt; OnBuyStoreItem resets both to NA, and
	/// showBlurStore reads them to decide whether to scroll to the gold-coin items.
	/// </summary>
	private enum PURCHASE_TYPE { NA = 0, VIRTUAL, MARKET};
	private enum PURCHASE_STATUS { NA = 0, SUCCESS, FAILED };
	private PURCHASE_TYPE storePurchaseType = PURCHASE_TYPE.NA;
	private PURCHASE_STATUS storePurchaseStatus = PURCHASE_STATUS.NA;

	/// <summary>
	/// Id of the purchase in progress, or empty when none; the balance-changed handlers only report
	/// a purchase while it is non-empty.
	/// </summary>
	private string currentPurchaseItem = string.Empty;
	/// <summary>
	/// Text restored after each temporary message; Start and a gold-coin purchase replace it once
	/// the play limit is lifted.
	/// </summary>
	private string storeDefaultText = "Any gold coin purchases will disable credit token limit.";
	/// <summary>
	/// False while a temporary message is showing; turning it back to true also ends a pending
	/// storeWaitForRealSeconds early.
	/// </summary>
	private bool storeMessageIsDefault = true;
	/// <summary>
	/// Handle of the running revert coroutine, kept so that a newer message can stop it and restart
	/// the countdown.
	/// </summary>
	private Coroutine storeMessageTimer;
	private float storeMessageDelay = 2.0f;

	private bool isRemoveAds = false;
	private bool isRemoveLimit = false;
	public delegate void AppStoreEvent(string itemName);
	public event AppStoreEvent OnAppStoreMarketItemPurchaseSuccess;
	public event AppStoreEvent OnAppStoreVirtualItemPurchaseSuccess;

	public delegate void AppInventoryEvent(string itemName);
	public event AppInventoryEvent OnAppStoreCurrencyBalanceChanged;
	public event AppInventoryEvent OnAppStoreGoodBalanceChanged;

	public Text outText;

	void Start () {
		this.socialProfileHandler = this.GetComponent<SocialProfileEvents> ();
		this.appStoreEvents = this.GetComponent<AppStoreEvents> ();
		this.InitSoomlaActionHandler ();

		// GetInt returns 0 for a missing key, so a fresh install starts with the limit in place.
		isRemoveLimit = PlayerPrefs.GetInt ("mommygoose.remove_limit") == 1 ? true : false;
		// Ad removal comes from the inventory balance of the remove-ads item rather than from a
		// preference; any positive balance counts.
		isRemoveAds = StoreInventory.GetItemBalance("mommygoose.remove_ads.inapp") > 0 ? true : false;

		if (isRemoveAds) {
			removeAdsButton.SetActive (false);
			removeAdsSuccess.SetActive (true);
		}

		if (isRemoveLimit) {
			// The chained assignment also replaces storeDefaultText, so every later revert shows
			// the scrolling hint instead of the coin-limit notice.
			this.storeText.text = storeDefaultText = "Pan left or right to scroll items.";
		} else {
			this.storeText.text = storeDefaultText;
		}

		// The flag is written before the items are given, so each install receives at most one
		// shield and one radar, even across later launches.
		if (PlayerPrefs.GetInt ("mommygoose.bonus_powerups_given") != 1) {
			PlayerPrefs.SetInt ("mommygoose.bonus_powerups_given", 1);

			StoreInventory.GiveItem("mommygoose.upgrade.shield", 1);
			StoreInventory.GiveItem("mommygoose.upgrade.radar", 1);
		}

	}

	/// <summary>
	/// Connects this component's handlers to the store events on the sibling component and to the
	/// static profile events; Start calls it once.
	/// </summary>
	private void InitSoomlaActionHandler() {
		// Store
		this.appStoreEvents.OnVirtualItemPurchaseStart += new AppStoreEvents.OnItemPurchaseStart(this.OnVirtualItemPurchaseStart);
		this.appStoreEvents.OnMarketItemPurchaseStart += new AppStoreEvents.OnItemPurchaseStart(this.OnMarketItemPurchaseStart);
		this.appStoreEvents.OnMarketItemPurchaseSuccess += new AppStoreEvents.OnItemPurchaseSuccess(this.OnMarketItemPurchaseSuccess);
		this.appStoreEvents.OnVirtualItemPurchaseSuccess += new AppStoreEvents.OnItemPurchaseSuccess(this.OnVirtualItemPurchaseSuccess);
		this.appStoreEvents.OnMarketItemPurchaseFailed += new AppStoreEvents.OnItemPurchaseFailed(this.OnMarketItemPurchaseFailed);
		this.appStoreEvents.OnVirtualItemPurchaseFailed += new AppStoreEvents.OnItemPurchaseFailed(this.OnVirtualItemPurchaseFailed);
		this.appStoreEvents.OnCurrencyBalanceChanged += new AppStoreEvents.OnBalanceChanged(this.OnCurrencyBalanceChanged);
		this.appStoreEvents.OnGoodBalanceChanged += new AppStoreEvents.OnBalanceChanged(this.OnGoodBalanceChanged);
		this.appStoreEvents.OnStoreUnknownError +=  new AppStoreEvents.OnStoreError(this.OnStoreUnknownError);

		// Profile
		ProfileEvents.OnSocialActionStarted += new System.Action<Provider, SocialActionType, string>(this.onSocialActionStarted);
		ProfileEvents.OnSocialActionFinished += new System.Action<Provider, SocialActionType, string>(this.onSocialActionFinished);
		ProfileEvents.OnSocialActionCancelled += new System.Action<Provider, SocialActionType, string>(this.onSocialActionCancelled);
		ProfileEvents.OnSocialActionFailed += new System.Action<Provider, SocialActionType, string, string>(this.onSocialActionFailed);
	}

	/// <summary>
	/// Writes text to the given Text, or finds one by GameObject name when the reference is null.
	/// The found component goes only into the parameter, so the search repeats on each such call.
	/// </summary>
	private void SetTextValue(Text textView, string name, string text) {
		if (textView == null) {
			textView = GameObject.Find (name).GetComponent<Text> ();
		}
		textView.text = text;
	}

	public IEnumerator gotoStoreItemForRealSeconds(float delay, float scrollTarget) {

		// The step is a fifth of the distance left at the start: going from 0.0 to 0.5 gives 0.1,
		// so the bar arrives after five frames. For a lower target the first comparison fails, and
		// the bar jumps there at once.
		float scrollSegment = ((scrollTarget - this.storeScrollBar.value) / 5.0f);
		// Real time is used so the animation and its timeout still run while Time.timeScale is
		// zero.
		float start = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < start + delay) {

			if (this.storeScrollBar.value + scrollSegment  < scrollTarget) {
				this.storeScrollBar.value += scrollSegment;
			} else {
				this.storeScrollBar.value = scrollTarget;
			}

			yield return null;
		}

		// Sets the exact target once the delay ends, in case the frames ran out before reaching
		// it.
		this.storeScrollBar.value = scrollTarget;
	}

	/// <summary>
	/// Called at every purchase start. It clears the type and status, shows a processing alert and
	/// raises the blur. Callers set the purchase type afterwards, because this resets it to NA.
	/// </summary>
	public void OnBuyStoreItem() {
		this.storePurchaseType = PURCHASE_TYPE.NA;
		this.storePurchaseStatus = PURCHASE_STATUS.NA;
		this.SetStoreAlertMessage ("Processing...wait");
		this.showBlurStore (true);
	}

	public void gotoStoreGoldCoinItems(float delay) {
		this.StartCoroutine (this.gotoStoreItemForRealSeconds(delay, 0.5f));
	}

	public void gotoStoreGemItems(float delay) {
		this.StartCoroutine (this.gotoStoreItemForRealSeconds(delay, 0.33f));
	}

	/// <summary>
	/// Waits until the delay passes or storeMessageIsDefault turns true, then restores the default
	/// text and hides the blur.
	/// </summary>
	public IEnumerator storeWaitForRealSeconds(float delay) {
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + delay && !this.storeMessageIsDefault) {
			yield return null;
		}
		this.SetTextValue (this.storeText, "storeText", this.storeDefaultText);
		this.storeMessageIsDefault = true;
		this.showBlurStore (false);
	}

	/// <summary>
	/// Stopping the earlier timer keeps only one revert pending and gives the newest message its
	/// full delay. If starting fails with MissingReferenceException, the default state is restored
	/// at once.
	/// </summary>
	private void showStoreDefaultMessageAfter(float delay) {
		try {
			if (this.storeMessageTimer != null) {
				this.StopCoroutine (this.storeMessageTimer);
			}
			this.storeMessageTimer = this.StartCoroutine (this.storeWaitForRealSeconds (delay));
		} catch (MissingReferenceException) {
			this.SetTextValue (this.storeText, "storeText", this.storeDefaultText);
			this.storeMessageIsDefault = true;
			this.showBlurStore (false);
		}
	}

	/// <summary>
	/// Hides the blur after a real-time delay; earlier runs are not stopped, so several can
	/// overlap.
	/// </summary>
	public IEnumerator blurStoreWaitForRealSeconds(float delay) {
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + delay) {
			yield return null;
		}
		this.showBlurStore (false);
	}

	private void hideBlurStoreWithDelay(float delay) {
		this.StartCoroutine (this.blurStoreWaitForRealSeconds (delay));
	}

	// SET STORE MESSAGE
	private void SetStoreMessage(string text) {
		// The flag must be cleared before the countdown restarts; otherwise the new coroutine's
		// loop condition fails at once and the message reverts immediately.
		this.storeMessageIsDefault = false;
		this.SetTextValue (this.storeText, "storeText", text);
		this.showStoreDefaultMessageAfter (this.storeMessageDelay);
	}

	// SET STORE ALERT MESSAGE
	private void SetStoreAlertMessage(string text) {
		this.SetTextValue (this.storeAlertText, "storeAlertText", text);
	}

	// SHOW/HIDE BLUR
	private void showBlurStore(bool show) {
		// With no overlay assigned, only the scroll check below runs.
		if (this.blurStore != null) {
			this.blurStore.SetActive (show);
		}

		// Hiding the overlay after a failed virtual purchase scrolls the store to position 0.5
		// over two seconds.
		if (!show && this.storePurchaseType == PURCHASE_TYPE.VIRTUAL && this.storePurchaseStatus == PURCHASE_STATUS.FAILED) {
			this.gotoStoreGoldCoinItems (2.0f);
		}
	}

	//--------------------------------------------------
	// APP STORE EVENTS
	//--------------------------------------------------
	/**
	 * Event Handler that gets fired when a virtual item purchase starts.
	 */
	public void OnVirtualItemPurchaseStart(string itemId) {
		DebugHelpers.Log ("Virtual item purchase started: " + itemId, this.outText);
		this.currentPurchaseItem = itemId;
		this.OnBuyStoreItem ();
		// Set after OnBuyStoreItem, which resets the type to NA.
		this.storePurchaseType = PURCHASE_TYPE.VIRTUAL;
	}

	/**
	 * Event Handler that gets fired when a market item purchase starts.
	 */
	public void OnMarketItemPurchaseStart(string itemId) {
		DebugHelpers.Log ("Market item purchase started: " + itemId, this.outText);
		this.currentPurchaseItem = itemId;
		this.OnBuyStoreItem ();
		this.storePurchaseType = PURCHASE_TYPE.MARKET;
	}

	/**
	 * Event Handler that gets fired when a virtual item is purchased
	 * from within the store.
	 */
	public void OnVirtualItemPurchaseSuccess(string itemId) {
		DebugHelpers.Log ("Virtual item purchase success: " + itemId, this.outText);
		// Any balance-changed callback that arrives after this sees an empty id and skips its
		// success message.
		this.currentPurchaseItem = string.Empty;
		this.showBlurStore (false);
		try {
			// With no subscribers the event is null, so Invoke throws NullReferenceException and
			// the empty catch swallows it.
			this.OnAppStoreVirtualItemPurchaseSuccess.Invoke (itemId);
		} catch (System.NullReferenceException) {
		}
	}

	/**
	 * Event Handler that gets fired when a market item is purchased
	 * from within the store.
	 */
	public void OnMarketItemPurchaseSuccess(string itemId) {
		DebugHelpers.Log ("Market item purchase success: " + itemId, this.outText);
		this.currentPurchaseItem = string.Empty;
		this.showBlurStore (false);

		try {
			// A gold-coin pack stores the limit-removal preference, which Start reads on the next
			// launch; isRemoveLimit itself is not changed here.
			if (itemId == "mommygoose.5k_gold_coins.inapp" ||
				itemId == "mommygoose.15k_gold_coins.inapp" ||
				itemId == "mommygoose.25k_gold_coins.inapp" ||
				itemId == "mommygoose.50k_gold_coins.inapp") {
				if(!this.isRemoveLimit) {
					DebugHelpers.Log ("Removing game limit");
					PlayerPrefs.SetInt ("mommygoose.remove_limit", 1);
				}
			}
			this.OnAppStoreMarketItemPurchaseSuccess.Invoke (itemId);
		} catch (System.NullReferenceException) {
		}
	}

	/**
	 * Event Handler that gets fired when a virtual item purchase fails.
	 */
	public void OnVirtualItemPurchaseFailed(string itemId) {
		DebugHelpers.Log ("Virtual item purchase failed: " + itemId, this.outText);

		// Type and status are set before showBlurStore(false) below, so that call scrolls to the
		// gold coins.
		this.storePurchaseType = PURCHASE_TYPE.VIRTUAL;
		this.storePurchaseStatus = PURCHASE_STATUS.FAILED;
		// Starts the two-second revert of the store text; the alert text is not reverted.
		this.SetStoreMessage ("You don't have enough gold coins. Buy gold coins.");
		this.SetStoreAlertMessage ("Insufficient Gold Coins. \nBuy More!");
		this.currentPurchaseItem = string.Empty;
		this.showBlurStore (false);
	}

	public void OnMarketItemPurchaseFailed(string itemId) {
		DebugHelpers.Log ("Market item purchase failed: " + itemId, this.outText);

		// Market failures only record the outcome and hide the overlay; showBlurStore scrolls only
		// for virtual failures.
		this.storePurchaseType = PURCHASE_TYPE.MARKET;
		this.storePurchaseStatus = PURCHASE_STATUS.FAILED;
		this.currentPurchaseItem = string.Empty;
		this.showBlurStore (false);
	}

	/**
	 * Event Handler that gets fired when a currency balance changes.
	 */
	public void OnCurrencyBalanceChanged(string itemId) {
		DebugHelpers.Log ("Currency balance changed: " + itemId, this.outText);

		try {
			// Same pack check as in OnMarketItemPurchaseSuccess, here applied to the id passed
			// with the balance change.
			if (itemId == "mommygoose.5k_gold_coins.inapp" ||
				itemId == "mommygoose.15k_gold_coins.inapp" ||
				itemId == "mommygoose.25k_gold_coins.inapp" ||
				itemId == "mommygoose.50k_gold_coins.inapp") {
				if(!this.isRemoveLimit) {
					DebugHelpers.Log ("Removing game limit");
					PlayerPrefs.SetInt ("mommygoose.remove_limit", 1);
				}
			}
			// Reports success only while a purchase is in progress, so balance changes from other
			// sources are just logged.
			if(!this.currentPurchaseItem.Equals(string.Empty)){
				this.storePurchaseStatus = PURCHASE_STATUS.SUCCESS;
				this.SetStoreMessage("Purchased successful. Buy more.");
				// A null-conditional call, so this event needs no subscriber.
				this.OnAppStoreCurrencyBalanceChanged?.Invoke (this.currentPurchaseItem);

				// This check uses the recorded purchase id. Buying a pack while the limit is still
				// on therefore also swaps the default text at once.
				if (this.currentPurchaseItem == "mommygoose.5k_gold_coins.inapp" ||
					this.currentPurchaseItem == "mommygoose.15k_gold_coins.inapp" ||
					this.currentPurchaseItem == "mommygoose.25k_gold_coins.inapp" ||
					this.currentPurchaseItem == "mommygoose.50k_gold_coins.inapp") {
					
					if(!this.isRemoveLimit) {
						DebugHelpers.Log ("Removing game limit");
						PlayerPrefs.SetInt ("mommygoose.remove_limit", 1);

						try {
							// If the Text object has been destroyed, MissingReferenceException is
							// swallowed.
							this.storeText.text = storeDefaultText = "Pan left or right to scroll items.";
						}catch (MissingReferenceException) {
						}
					}
				} else if(this.currentPurchaseItem == "mommygoose.remove_ads.inapp") {
					this.removeAdsButton.SetActive(false);
					this.removeAdsSuccess.SetActive(true);
				}

			}
		} catch (System.NullReferenceException) {
		}
	}

	/**
	 * Event Handler that gets fired when a good balance changes.
	 */
	public void OnGoodBalanceChanged(string itemId) {
		DebugHelpers.Log ("Good balance changed: " + itemId, this.outText);

		try {
			// Goods given with no purchase recorded, such as the bonus items in Start, arrive with
			// an empty id and are only logged.
			if(!this.currentPurchaseItem.Equals(string.Empty)){
				this.storePurchaseStatus = PURCHASE_STATUS.SUCCESS;
				this.SetStoreMessage("Purchased successful. Buy more.");
				// With no subscribers this throws after the message is already set; the catch
				// swallows it, and the checks below still run.
				this.OnAppStoreGoodBalanceChanged.Invoke (this.currentPurchaseItem);
			}
		} catch (System.NullReferenceException) {
		}

		// These checks sit outside the try and run even when no purchase is recorded; an empty id
		// matches none of them.
		if (this.currentPurchaseItem == "mommygoose.remove_ads.inapp") {
			this.removeAdsButton.SetActive(false);
			this.removeAdsSuccess.SetActive(true);
		} else if (this.currentPurchaseItem == "remove.daily.limit") {
			// Sets the in-memory flag only; no preference is written here.
			this.isRemoveLimit = true;
		} else if (this.currentPurchaseItem == "mommygoose.remove_ads.inapp") {
			this.removeAdsButton.SetActive(false);
			this.removeAdsSuccess.SetActive(true);
		}
	}

	// ERROR ACTIONS
	/**
	 * Event Handler that gets fired when an unknown store error occurs.
	 */
	public void OnStoreUnknownError(int errorId) {
		// The error id is ignored; the purchase in progress is dropped and the overlay hidden.
		this.currentPurchaseItem = string.Empty;
		this.showBlurStore (false);
	}

	//--------------------------------------------------
	// SOCIAL PROFILE EVENTS
	//--------------------------------------------------
	public void onSocialActionStarted(Provider provider, SocialActionType action, string payload){
		// The profile handlers only log.
		DebugHelpers.Log ("Soomla profile social action started", this.outText);
	}
	public void onSocialActionFinished(Provider provider, SocialActionType action, string payload){
		DebugHelpers.Log ("Soomla profile social action finished", this.outText);
	}
	public void onSocialActionCancelled(Provider provider, SocialActionType action, string payload){
		DebugHelpers.Log ("Soomla profile social action cancelled", this.outText);
	}
	public void onSocialActionFailed(Provider provider, SocialActionType action, string message, string payload){
		DebugHelpers.Log ("Soomla profile social action failed", this.outText);
	}
}
