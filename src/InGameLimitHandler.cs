/*
 * Tracks the same kind of token limit but with a 7-minute interval, storing the token count and
 * interval start stamp in PlayerPrefs. The stamp, count, countdown and remove-limit flag are
 * static, so the static GetCreditToken and OnWatchVideoReward work without an instance, and every
 * instance shares them. Start seeds the prefs on first run and draws the labels. Update runs about
 * once per real second: it accrues tokens, refreshes the labels and shows the credit button only
 * when no tokens are left. OnStartGame spends a token, listed coin-pack purchases set the
 * remove-limit pref, and currency changes read it again and refresh the coin and gem labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class InGameLimitHandler : MonoBehaviour {

    // Private Variable
    private static InGameLimitHandler instance;
    #region Public objects
    public GameObject[] limitInfoContainer;
    public Text[] limitInfoText;
    public Text[] limitLapsText;
    public Text[] coinLeftText;
    public Text[] gemsLeftText;
    public GameObject creditButton;
    #endregion
    private int coinLeftCount;
    private int gemsLeftCount;

    #region Private objects
    /// <summary>
    /// These statics are shared by every instance and by the static reward and credit methods.
    /// </summary>
    private static int gameLimitTime;
    private static int gameTokenCount;
    private static bool isRemoveLimit;
    private static int limitElapseTime;
    #endregion
    /// <summary>
    /// Real time at which the body of Update last ran; used to run it about once per tickDelay.
    /// </summary>
    private float tickTime;
    private float tickDelay = 1.0f;
    public LevelsScreenUIHandler levelsHandler;

    private const string PREF_TIME_LIMIT 	= "mommygoose.time_limit";
	private const string PREF_TOKEN_COUNT 	= "mommygoose.token_count";
    private static int addLimitDelay = 7 * 60;    // 7 minutes
    private static int bonusCreditToken = 3;

    #region Reward handle
    /// <summary>
    /// Rewards the player after watching a video
    /// </summary>
    public static void OnWatchVideoReward()
    {
        // Accrues time-based tokens first, then adds one, capped: 1 becomes 2, and 3 stays 3.
        gameTokenCount = System.Math.Min(GetCreditToken() + 1, bonusCreditToken);
        PlayerPrefs.SetInt(PREF_TOKEN_COUNT, gameTokenCount);
    }

    #endregion

    // Use this for initialization
    void Start() {
        #region Store event
        StoreEvents.OnItemPurchased += onItemPurchased;
        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        #endregion
        // levelsHandler must be assigned, or Start throws here before any pref is read.
        levelsHandler.OnHideRewardsWindow += HandleOnHideRewardsWindow;

        // GetInt returns 0 for a missing key, so a fresh install reads 0 for both values.
        gameLimitTime = PlayerPrefs.GetInt(PREF_TIME_LIMIT);
        gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);

        if (gameLimitTime == 0 && gameTokenCount == 0)
        {
            // Firt time only
            gameLimitTime = GetTimeStamp();
            gameTokenCount = bonusCreditToken;
            PlayerPrefs.SetInt(PREF_TOKEN_COUNT, gameTokenCount);
            PlayerPrefs.SetInt(PREF_TIME_LIMIT, gameLimitTime);
            DebugHelpers.Log("Init game token to: " + bonusCreditToken);
        }

        limitElapseTime =  addLimitDelay;   // 7 minutes
        tickTime = Time.realtimeSinceStartup;

        isRemoveLimit = PlayerPrefs.GetInt("mommygoose.remove_limit") == 1 ? true : false;
        if (isRemoveLimit)
        {
            HideCreditObjects();
        }

        // For example, a stamp from 300 seconds ago leaves 420 - 300 = 120 on the countdown; if
        // the interval has already passed, the value is clamped to 0.
        int timeLaps = GetTimeStamp() - gameLimitTime;
        limitElapseTime = addLimitDelay - timeLaps;
        if (limitElapseTime < 0)
        {
            limitElapseTime = 0;
        }

        // Cached coin balance, later shown minus the reward amount in UpdateCurrecyInfo.
        coinLeftCount = StoreInventory.GetItemBalance("mommygoose.currency.coin");
		gemsLeftCount = StoreInventory.GetItemBalance("mommygoose.currency.gem");

        isRemoveLimit = PlayerPrefs.GetInt("mommygoose.remove_limit") == 1 ? true : false;
        if (!isRemoveLimit)
        {
            gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);
        }

        if (isRemoveLimit)
        {
            HideCreditObjects();
        }
        ShowStatInfo();
        UpdateCurrecyInfo();
        instance = this;
    }

    void HandleOnHideRewardsWindow ()
    {
        ShowStatInfo();
        UpdateCurrecyInfo();
    }

    void Update()
    {
        // tickTime is set in Start, so the first body runs about one second after Start.
        if (tickTime > 0.0f && (Time.realtimeSinceStartup - tickTime) < tickDelay)
        {
            return;
        }

        tickTime = Time.realtimeSinceStartup;
        if (isRemoveLimit)
        {
            return;
        }

        // Check if wee need to update the credit
        if (gameTokenCount < bonusCreditToken)
        {
            // The return value is not used; the call updates the static count, stamp and
            // countdown.
            GetCreditToken();
        }
        else
        {
            // Reset timer
            limitElapseTime = addLimitDelay;
            gameLimitTime = GetTimeStamp();
        }

        ShowStatInfo();

        ShowCreditToken(gameTokenCount == 0 ? true : false);
    }

    /// <summary>
    /// Reads the count from prefs and adds whole intervals elapsed, capped at bonusCreditToken.
    /// After a credit, the new interval starts at now, so leftover seconds are dropped: 500 seconds
    /// elapsed gives 1 token and discards 80. limitElapseTime can go negative here, and
    /// ShowStatInfo shows that as a blank label.
    /// </summary>
    public static int GetCreditToken()
    {
        int timeLaps = GetTimeStamp() - gameLimitTime;

        limitElapseTime = addLimitDelay - timeLaps;
        gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);

        int creditToken = Mathf.FloorToInt(timeLaps / addLimitDelay);
        if (creditToken > 0)
        {
            int giveToken = gameTokenCount + creditToken;
            if (giveToken >= bonusCreditToken)
            {
                giveToken = bonusCreditToken;
            }
            PlayerPrefs.SetInt(PREF_TOKEN_COUNT, giveToken);
            gameTokenCount = giveToken;
            gameLimitTime = GetTimeStamp();
            PlayerPrefs.SetInt(PREF_TIME_LIMIT, gameLimitTime);
        }
        return gameTokenCount;
    }

    /// <summary>
    /// Updates the info display for the stat.
    /// </summary>
    public void ShowStatInfo()
    {
        // Only active labels change. Unity's bool conversion skips entries that are null or
        // destroyed.
        if (limitInfoText.Length > 0)
        {
            foreach (Text info in limitInfoText)
            {
                if (info && info.gameObject.activeSelf)
                {
                    info.text = gameTokenCount.ToString();
                }
            }
        }

        if (limitLapsText.Length > 0)
        {
            foreach (Text laps in limitLapsText)
            {
                if (laps && laps.gameObject.activeSelf)
                {
                    if (gameTokenCount < bonusCreditToken)
                    {
                        if (limitElapseTime > 0)
                        {
                            laps.text = timeToString(limitElapseTime);
                        }
                        else
                        {
                            laps.text = string.Empty;
                        }
                    }
                    else
                    {
                        laps.text = "(Full)";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Updates the currecy info.
    /// </summary>
    void UpdateCurrecyInfo()
    {
		if (coinLeftText != null && coinLeftText.Length > 0)
		{
			foreach (Text coin in coinLeftText)
			{
				if (coin && coin.gameObject.activeSelf)
				{
					// The label shows the cached coins minus a stored reward amount; for example
					// 500 - 100 shows "400". A missing pref reads as 0.
					int rewardAmount = PlayerPrefs.GetInt("mommygoose.reward_amount");
					coin.text = (coinLeftCount - rewardAmount).ToString();
				}
			}
		}

		if (gemsLeftText != null && gemsLeftText.Length > 0)
		{
			// Gems are read again from the store here, while coins use the value cached earlier.
			gemsLeftCount = StoreInventory.GetItemBalance("mommygoose.currency.gem");
            foreach (Text gem in gemsLeftText)
            {
                if (gem && gem.gameObject.activeSelf)
                {
                    gem.text = gemsLeftCount.ToString();
                }
            }
		}
        
    }

    void ShowCreditToken(bool show)
    {
        if (creditButton)
        {
            creditButton.SetActive(show);
        }
    }

    /// <summary>
    /// Gets the time stamp.
    /// </summary>
    /// <returns>The time stamp.</returns>
    static int GetTimeStamp()
    {
        long time = System.DateTime.UtcNow.Ticks - System.DateTime.Parse("01/01/1970 00:00:00").Ticks;
        time /= System.TimeSpan.TicksPerSecond;
        // We need to back it off to prevent the int overflow
        time -= 1441000000;
        return (int)time;
    }

    /// <summary>
    /// Parse time to string
    /// </summary>
    /// <param name="time">Time.</param>
    string timeToString(int time)
    {
        int mins = Mathf.FloorToInt(time / 60);
        int secs = time - (mins * 60);
        if (mins > 0)
        {
            if (secs > 0)
            {
                return mins + "m " + secs + "s";
            }
            else
            {
                return mins + "m";
            }
        }
        else
        {
            return secs + "s";
        }
    }

    /// <summary>
    /// Deactivates each active limit container and hides the credit button.
    /// </summary>
    void HideCreditObjects()
    {
        if (limitInfoContainer.Length > 0)
        {
            foreach (GameObject info in limitInfoContainer)
            {
                if (info && info.activeSelf)
                {
                    info.SetActive(false);
                }
            }
        }

		ShowCreditToken(false);
    }
    #region EVENT action

    /// <summary>
    /// Uses the in-memory count to decide whether to restamp, then lowers the stored count by one,
    /// never below 0. It then reloads the stamp and count from prefs.
    /// </summary>
    public void OnStartGame()
    {
        if (isRemoveLimit)
        {
            HideCreditObjects();
            return;
        }

        if (gameTokenCount == bonusCreditToken)
        {
            // Full token, so we need to reset clock
            gameLimitTime = GetTimeStamp();
            PlayerPrefs.SetInt(PREF_TIME_LIMIT, gameLimitTime);
        }
        
        gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);
        if (gameTokenCount > 0)
        {
            PlayerPrefs.SetInt(PREF_TOKEN_COUNT, gameTokenCount - 1);
        }
        
        gameLimitTime = PlayerPrefs.GetInt(PREF_TIME_LIMIT);
        gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);
    }
    #endregion

    #region Store event

    /// <summary>
    /// Only the four listed item IDs remove the limit. The static flag is updated only in Start and
    /// onCurrencyBalanceChanged, so Update reads the new state after one of those runs.
    /// </summary>
    public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
    {
        string itemID = pvi.ItemId;

        if (itemID == "mommygoose.5k_gold_coins.inapp" || itemID == "mommygoose.15k_gold_coins.inapp" || itemID == "mommygoose.25k_gold_coins.inapp" || itemID == "mommygoose.50k_gold_coins.inapp")
        {
            DebugHelpers.Log("Removing game limit");
            PlayerPrefs.SetInt("mommygoose.remove_limit", 1);

            HideCreditObjects();
        }
    }

    /// <summary>
    /// Reads the remove-limit pref again on every currency change. When the limit still applies, it
    /// reloads the token count.
    /// </summary>
    public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
        isRemoveLimit = PlayerPrefs.GetInt("mommygoose.remove_limit") == 1 ? true : false;
        if (!isRemoveLimit)
        {
            gameTokenCount = PlayerPrefs.GetInt(PREF_TOKEN_COUNT);
        }

        if (isRemoveLimit)
        {
            HideCreditObjects();
        }

        coinLeftCount = StoreInventory.GetItemBalance("mommygoose.currency.coin");
        gemsLeftCount = StoreInventory.GetItemBalance("mommygoose.currency.gem");
        UpdateCurrecyInfo();
    }
    #endregion
}
