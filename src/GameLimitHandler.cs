/*
 * Keeps a play-token allowance of up to bonusCreditToken tokens, earning one per addLimitDelay
 * seconds. The token count and the clock (the start stamp of the current refill interval) are
 * stored as store item balances, so they persist between runs. Start reads both, seeds them on
 * first run or restamps the clock when tokens are full, then starts a one-second coroutine that
 * restarts itself, refills tokens and updates the countdown text. InGameUIHandler events spend a
 * token, recompute credit or switch the limit off. Because the clock is a balance, the code sets
 * it by giving or taking the difference from the current value.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Soomla.Store;

public class GameLimitHandler : MonoBehaviour
{
    /// <summary>
    /// Seconds needed to earn one token: 10 * 60 = 600.
    /// </summary>
    int addLimitDelay = 10 * 60;    // 10 minutes
    /// <summary>
    /// Token cap, and also the number of tokens granted on first run.
    /// </summary>
    int bonusCreditToken = 3;
    // Public UI variable
    public GameObject gameLimitGroup;
    public Text gameLimitText;
    public Text gameTokenTime;
    public Text gameCoinBalance;
    public Text gameGemBalance;
    // Private variable
    private InGameUIHandler gameUIHandler;
    /// <summary>
    /// Start stamp of the current refill interval, in GetTimeStamp units; meant to match the
    /// GOOSE_GAME_CLOCK balance.
    /// </summary>
    private int gameLimitTime;
    private int gameTokenCount;
    private bool isRemoveLimit;
    /// <summary>
    /// Seconds shown in the countdown label.
    /// </summary>
    private int limitElapseTime;

    // Use this for initialization
    void Start()
    {
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;

        // If the same GameObject has no InGameUIHandler, no UI events are wired up; only the
        // coroutine and store events update state.
        gameUIHandler = GetComponent<InGameUIHandler>();
        if (gameUIHandler != null)
        {
            gameUIHandler.OnStartGame += OnStartGame;
            gameUIHandler.OnInventoryUpdate += OnInventoryUpdate;
            gameUIHandler.OnRemoveLimit += OnRemoveLimit;
        }

        // With first set to true, gameTokenCount is not read from the store yet, so the label
        // shows the field's current value, 0, until a later refresh.
        UpdateLevelScreenStats(true);
        isRemoveLimit = StoreInventory.GetItemBalance("remove.daily.limit") > 0 ? true : false;

        if (isRemoveLimit)
        {
            DebugHelpers.Log("Daily Limit removed");

            if (gameLimitGroup != null)
            {
                gameLimitGroup.SetActive(false);
            }

            // Don't need to do any calculation since limit has been removed
            return;
        }

        // A stored balance of zero for both items means nothing has been saved yet.
        gameLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
        gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);

        if (gameLimitTime == 0 && gameTokenCount == 0)
        {
            // Firt time only
            gameLimitTime = GetTimeStamp();
            gameTokenCount = bonusCreditToken;
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_TOKEN, gameTokenCount);
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
            DebugHelpers.Log("Init game token to: " + bonusCreditToken);
        }
        else if (gameTokenCount == bonusCreditToken)
        {
            // Not the first time, has a full credit
            gameLimitTime = GetTimeStamp();
            // Taking the whole balance brings the clock to zero, so the next GiveItem sets it to
            // exactly the new stamp.
            StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_CLOCK, StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK));
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
            DebugHelpers.Log("Token credit full");
        }
        else if (gameLimitTime == 0)
        {
            // Second time running 
            gameLimitTime = GetTimeStamp();
            // The clock balance is zero here, so giving the stamp sets it directly.
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
        }

        // One call is enough, because each pass of the coroutine schedules the next one.
        StartLimitTimer();
        limitElapseTime = addLimitDelay;

        DebugHelpers.Log("Timestamp: " + GetTimeStamp().ToString());
    }

    /// <summary>
    /// Whole seconds since 1970-01-01 UTC minus a fixed offset; the code only uses differences
    /// between two stamps.
    /// </summary>
    int GetTimeStamp()
    {
        long time = System.DateTime.UtcNow.Ticks - System.DateTime.Parse("01/01/1970 00:00:00").Ticks;
        time /= System.TimeSpan.TicksPerSecond;
        // We need to back it off to prevent the int overflow
        time -= 1441000000;
        return (int)time;
    }

    #region Game Info UI

    /// <summary>
    /// Ignores which good changed and reads the balances again. At or above the cap it shows
    /// "(Full)"; below the cap the coroutine sets the countdown text.
    /// </summary>
    public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
    {
        UpdateLevelScreenStats(false);

        if (isRemoveLimit)
        {
            return;
        }

        gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
        gameLimitText.text = gameTokenCount.ToString();
        if (gameTokenCount >= bonusCreditToken)
        {
            gameTokenTime.gameObject.SetActive(true);
            gameTokenTime.text = "(Full)";
        }
    }

    /// <summary>
    /// Integer division splits minutes from seconds: 125 gives "2m 5s", 120 gives "2m", 45 gives
    /// "45s".
    /// </summary>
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
    /// Reloads gameLimitTime from the clock balance as a side effect, and returns 1 whether or not
    /// a token has accrued.
    /// </summary>
    public int getLimitElapseTime()
    {
        int currentTimeStamp = GetTimeStamp();
        gameLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
        float timeLaps = currentTimeStamp - gameLimitTime;
        int creditToken = Mathf.FloorToInt(timeLaps / addLimitDelay);

        if (creditToken > 0)
        {
            return 1;
        }
        return 1;
    }

    /// <summary>
    /// Waits one second of real time, which ignores Time.timeScale, then refills tokens or shows
    /// full, and then starts itself again.
    /// </summary>
    public IEnumerator limitWaitForRealSeconds()
    {
        float delay = 1;

        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + delay)
        {
            yield return null;
        }
        if (gameTokenCount < bonusCreditToken)
        {
            if (gameLimitTime == 0)
            {
                gameLimitTime = GetTimeStamp();
            }

            int timeLaps = GetTimeStamp() - gameLimitTime;

            // The countdown is the interval minus the elapsed time; for example 600 - 130 = 470
            // shows "7m 50s".
            limitElapseTime = addLimitDelay - timeLaps;
            // Counts whole intervals passed; for example a timeLaps of 1330 gives 2.
            int creditToken = Mathf.FloorToInt(timeLaps / addLimitDelay);
            if (creditToken > 0)
            {
                // Seconds already spent in the current interval: 1330 - 2 * 600 = 130.
                limitElapseTime = timeLaps - (creditToken * addLimitDelay);
                // When the leftover is exactly 0 this branch is skipped, limitElapseTime stays 0,
                // and the block below grants a single token instead.
                if (limitElapseTime > 0)
                {
                    // Clamps the grant to the cap; with 2 tokens and 2 earned, only 1 is given.
                    if (gameTokenCount + creditToken > bonusCreditToken)
                    {
                        creditToken = bonusCreditToken - gameTokenCount;
                    }

                    StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_TOKEN, creditToken);
                    gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
                    gameLimitText.text = gameTokenCount.ToString();

                    int lastLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
                    // Moves the interval start back by the leftover seconds so the partial
                    // interval is kept, then shifts the stored clock by the difference.
                    gameLimitTime = GetTimeStamp() - limitElapseTime;
                    StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime - lastLimitTime);
                    // The leftover seconds are elapsed ones; the countdown shows those left.
                    limitElapseTime = addLimitDelay - limitElapseTime;
                }
            }

            // Exactly zero seconds left: grant one token and start a new interval from now.
            if (limitElapseTime == 0)
            {
                limitElapseTime = addLimitDelay;

                StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_TOKEN, 1);
                gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
                gameLimitText.text = gameTokenCount.ToString();

                gameLimitTime = GetTimeStamp();

                int lastLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
                StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime - lastLimitTime);
            }

            if (gameTokenTime != null)
            {
                gameTokenTime.text = timeToString(limitElapseTime);
            }
        }
        else
        {
            // At the cap, the in-memory start is restamped on every tick; the stored clock is
            // reset in OnStartGame when a token is spent.
            if (gameTokenTime != null)
            {
                gameTokenTime.text = "(Full)";
            }

            limitElapseTime = addLimitDelay;

            gameLimitTime = GetTimeStamp();
        }

        StartCoroutine(limitWaitForRealSeconds());
    }

    public void StartLimitTimer()
    {
        StartCoroutine(limitWaitForRealSeconds());
    }

    /// <summary>
    /// Reads the remove-limit item again and hides the group if it is owned, but unlike Start it
    /// does not return early: the currency labels still update. When first is true, the token
    /// balance is not read.
    /// </summary>
    public void UpdateLevelScreenStats(bool first)
    {
        int coinBalance = 0;
        int gemBalance = 0;

        isRemoveLimit = StoreInventory.GetItemBalance("remove.daily.limit") > 0 ? true : false;
        if (isRemoveLimit)
        {
            DebugHelpers.Log("Daily Limit removed");

            if (gameLimitGroup != null)
            {
                gameLimitGroup.SetActive(false);
            }
        }

        if (!first)
        {
            gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
        }

        if (gameLimitText != null)
        {
            gameLimitText.text = gameTokenCount.ToString();
        }
        if (gameCoinBalance != null)
        {
            // A balance is only read when its label exists.
            coinBalance = StoreInventory.GetItemBalance("mommygoose.currency.coin");
            gameCoinBalance.text = coinBalance.ToString() ;
        }
        if (gameGemBalance != null)
        {
            gemBalance = StoreInventory.GetItemBalance("mommygoose.currency.gem");
            gameGemBalance.text = gemBalance.ToString();
        }
        DebugHelpers.Log("On Game Limit Update currency");
    }

    /// <summary>
    /// Performs the same accrual as the coroutine, but takes the leftover with %. Example: clock
    /// 1000, now 2330, timeLaps 1330 gives 2 tokens and a remainder of 130.
    /// </summary>
    public void UpdateCreditToken()
    {
        gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
        if (gameTokenCount < bonusCreditToken)
        {
            int currentTime = GetTimeStamp();
            gameLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
            // A zero clock is replaced by now, so timeLaps is 0 and no credit is given.
            if (gameLimitTime == 0)
            {
                gameLimitTime = GetTimeStamp();
            }
            float timeLaps = currentTime - gameLimitTime;
            int creditToken = Mathf.FloorToInt(timeLaps / addLimitDelay);
            int remainingTime = (int)(timeLaps % addLimitDelay);
            if (creditToken > 0)
            {
                // This is the amount to give, not the new stamp: 2330 - 130 - 1000 = 1200 moves
                // the clock balance from 1000 to 2200, which is now minus the remainder.
                gameLimitTime = GetTimeStamp() - remainingTime - gameLimitTime;
                StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
                gameLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);

                if (gameTokenCount + creditToken > bonusCreditToken)
                {
                    creditToken = bonusCreditToken - gameTokenCount;
                }

                StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_TOKEN, creditToken);
                gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
            }
        }

        gameLimitText.text = gameTokenCount.ToString();
    }
    #endregion

    #region Event action
    /// <summary>
    /// Spends one token from the store balance and refreshes the label.
    /// </summary>
    private void OnStartGame()
    {
        DebugHelpers.Log("On start game");
        StopCoroutine(limitWaitForRealSeconds());

        if (isRemoveLimit)
        {
            return;
        }

        // Spending from a full count starts refill timing at this moment.
        if (gameTokenCount == bonusCreditToken)
        {
            // Full token, so we need to reset clock
            gameLimitTime = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_CLOCK);
            StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
            gameLimitTime = GetTimeStamp();
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_GAME_CLOCK, gameLimitTime);
        }

        // This runs whether or not the token balance is above zero.
        StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_TOKEN, 1);
        gameTokenCount = StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_GAME_TOKEN);
        gameLimitText.text = gameTokenCount.ToString();
    }

    /// <summary>
    /// Refreshes the balances first, since that call also updates isRemoveLimit, which decides
    /// whether credit is recomputed.
    /// </summary>
    private void OnInventoryUpdate()
    {
        UpdateLevelScreenStats(false);
        if (isRemoveLimit)
        {
            return;
        }
        UpdateCreditToken();
    }

    /// <summary>
    /// Only the in-memory flag and the group visibility change here; nothing is written to the
    /// store.
    /// </summary>
    private void OnRemoveLimit()
    {
        isRemoveLimit = true;
        if (gameLimitGroup != null)
        {
            gameLimitGroup.SetActive(false);
        }
    }
    #endregion
}
