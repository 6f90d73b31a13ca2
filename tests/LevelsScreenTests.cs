/*
 * Drives the levels screen through its token limit by reopening the scene, letting the engine
 * tick, and reading the stored token count and clock from PlayerPrefs alongside the on-screen
 * labels. Open reloads the scene each time, so the labels it leaves show what PlayerPrefs holds at
 * that moment. MoveClockBack stands in for waiting by lowering the stored clock value. Choose
 * selects a level and steps briefly, so the test can check which scene loaded.
 */
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GooseGame.Tests
{
    public class LevelsScreenTests : GameTest
    {
        /// <summary>
        /// PlayerPrefs keys that these tests read, overwrite or rewind directly, beside the
        /// screen's own use of them.
        /// </summary>
        const string Tokens = "mommygoose.token_count", Clock = "mommygoose.time_limit";

        /// <summary>The levels screen, by default after its first once-a-second tick; first: with the levels downloaded.</summary>
        static LevelsScreenUIHandler Open(bool first = false, float seconds = 1.1f)
        {
            if (first) Downloaded("forest");
            EngineHost.OpenScene("LevelScreen");
            // 1.1 s clears the first one-second tick with some margin; passing 0 reads the screen
            // before any tick has run.
            EngineHost.Step(seconds);
            return Find("LevelsScreen").GetComponent<LevelsScreenUIHandler>();
        }

        static string Label(string name) { return Find(name).GetComponent<Text>().text; }

        /// <summary>
        /// Subtracts from the stored value. For example, a stored 10000 becomes 9570 after
        /// MoveClockBack(430).
        /// </summary>
        static void MoveClockBack(int seconds) { PlayerPrefs.SetInt(Clock, PlayerPrefs.GetInt(Clock) - seconds); }

        static void Choose(LevelsScreenUIHandler screen, int level)
        {
            screen.SelectLevel(level);
            // The short step lets the selection act before the test reads
            // Application.loadedLevelName.
            EngineHost.Step(0.1f);
        }

        [Fact]
        public void ChoosingALevelSpendsATokenThatComesBackAfterSevenMinutes()
        {
            LevelsScreenUIHandler screen = Open(true);
            Assert.Equal("3", Label("TokenCount"));
            Assert.Equal("(Full)", Label("TokenTime"));

            // Level 2 is refused here: the scene stays LevelScreen and the full count of 3 is
            // untouched.
            Choose(screen, 2);
            Assert.Equal("LevelScreen", Application.loadedLevelName);
            Assert.Equal(3, PlayerPrefs.GetInt(Tokens));

            // Time spent with all tokens does not count toward the next one: the spend restarts the clock.
            MoveClockBack(3000);
            // Level 1 loads and spends one token, so 3 becomes 2.
            Choose(screen, 1);
            Assert.Equal("Level01", Application.loadedLevelName);
            Assert.Equal(2, PlayerPrefs.GetInt(Tokens));

            Open();
            Assert.Equal("2", Label("TokenCount"));
            // Either form is accepted because a tick may already have passed. The 3000 s rewind
            // before the spend did not shorten the seven-minute wait.
            Assert.Matches(@"^(7m|6m 5\ds)$", Label("TokenTime"));

            // 430 s exceeds the 420 s interval, so the count refills to 3 on the next open.
            MoveClockBack(430);
            PlayerPrefs.SetInt("mommygoose.reward_amount", 200);
            screen = Open();
            Assert.Equal("3", Label("TokenCount"));
            Assert.Equal("200", Label("RewardAmount"));
            StoreInventory.GiveItem("mommygoose.currency.coin", 500);
            // While the rewards window is up, the label shows 300, which is the 500 given less the
            // 200 reward. Hiding the window shows the full 500.
            Assert.Equal("300", Label("CoinBalance"));

            screen.HideRewardsWindow();
            Assert.False(screen.rewardsWindow.activeSelf);
            Assert.Equal("500", Label("CoinBalance"));
            NoErrors();
        }

        [Fact]
        public void AtZeroTheChoiceIsRefusedUntilATokenOrACoinPackRemovesTheLimit()
        {
            Open(true);
            PlayerPrefs.SetInt(Tokens, 0);
            LevelsScreenUIHandler screen = Open();
            Assert.True(Find("CreditButton").activeSelf);
            // With zero tokens, level 1 is refused and the scene does not change.
            Choose(screen, 1);
            Assert.Equal("LevelScreen", Application.loadedLevelName);

            // A video reward gives a token, on top of the whole intervals elapsed, at most three tokens.
            InGameLimitHandler.OnWatchVideoReward();
            // From 0, one reward gives 1.
            Assert.Equal(1, PlayerPrefs.GetInt(Tokens));
            EngineHost.Step(1.1f);
            Assert.Equal("1", Label("TokenCount"));
            MoveClockBack(430);
            Open(false, 0f);
            InGameLimitHandler.OnWatchVideoReward();
            // One elapsed 430 s interval plus the reward takes the count from 1 to 3.
            Assert.Equal(3, PlayerPrefs.GetInt(Tokens));
            MoveClockBack(5000);
            Open(false, 0f);
            InGameLimitHandler.OnWatchVideoReward();
            // 5000 s covers many intervals, yet the count stays capped at 3.
            Assert.Equal(3, PlayerPrefs.GetInt(Tokens));

            // Unpaid, the pack changes nothing; paid, the token objects go and levels open for free.
            PlayerPrefs.SetInt(Tokens, 0);
            screen = Open();
            StoreInventory.BuyItem("mommygoose.5k_gold_coins.inapp");
            Assert.True(Find("TokenInfo").activeSelf);
            SoomlaStore.BillingAnswersPaid = true;
            StoreInventory.BuyItem("mommygoose.5k_gold_coins.inapp");
            // Transform.Find reaches inactive children, which GameObject.Find skips, so the object
            // can be checked as present but inactive.
            Assert.False(screen.transform.Find("TokenInfo").gameObject.activeSelf);
            Assert.Null(GameObject.Find("CreditButton"));

            // Level 2 is still refused without level 1 completed. Level 1 loads with the count
            // left at 0.
            Choose(screen, 2);
            Assert.Equal("LevelScreen", Application.loadedLevelName);
            Choose(screen, 1);
            Assert.Equal("Level01", Application.loadedLevelName);
            Assert.Equal(0, PlayerPrefs.GetInt(Tokens));
            Open();
            Assert.Null(GameObject.Find("TokenInfo"));
            NoErrors();
        }
    }
}
