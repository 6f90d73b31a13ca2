/*
 * Tests that play a level as a player would, by calling InGameUIHandler's button methods and by
 * sending the goose simulated collisions and triggers, then checking the HUD texts, menus,
 * physics, store balances and the level-up state. Open loads a scene and lets it run for a moment.
 * Bind then fetches the handler, the goose and its Rigidbody again. Any scene load, including a
 * retry, must be followed by Bind, because the three fields still point into the old scene until
 * then. Fly is the common start for a running game, and the other helpers wrap contacts, readouts
 * and a flap measurement.
 */
using System;
using System.Linq;
using GooseGame.Example;
using Soomla.Levelup;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GooseGame.Tests
{
    /// <summary>
    /// A level with GameScreen loaded beside it, played as the screen's buttons (InGameUIHandler's
    /// methods) and the goose's contacts (Rock, Coin, Gem, Egg, FinishLine) would play it.
    /// </summary>
    public class LevelPlayTests : GameTest
    {
        /// <summary>
        /// Set only by Bind. After a scene change they hold objects from the previous scene until
        /// Bind runs again.
        /// </summary>
        InGameUIHandler ui;
        GameObject goose;
        Rigidbody body;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. The two names
        /// match the worlds these tests play: forest holds Level01 to Level07, and winter holds
        /// Level13.
        /// </summary>
        public LevelPlayTests() { Downloaded("forest", "winter"); }

        void Open(string level)
        {
            EngineHost.OpenScene(level);
            // Lets the new scene run its start-up before Bind looks its objects up by name.
            EngineHost.Step(0.2f);
            Bind();
        }

        void Bind()
        {
            ui = Find("InGameUIHandler").GetComponent<InGameUIHandler>();
            goose = Find("Goose");
            body = goose.GetComponent<Rigidbody>();
        }

        void Fly(string level)
        {
            // Starting the game spends a token and closes the start menu. The tap then releases
            // the goose, and the 0.5 s step puts it in the air before a test begins.
            Open(level);
            ui.StartGame();
            ui.TapToPlay();
            EngineHost.Step(0.5f);
        }

        /// <summary>
        /// Reads the label as displayed, so assertions compare strings such as "2" or "1 / 1"
        /// rather than numbers.
        /// </summary>
        static string Shown(string name) { return Find(name).GetComponent<Text>().text; }
        static int Held(string itemId) { return StoreInventory.GetItemBalance(itemId); }
        /// <summary>
        /// Index 0 is Level01, as the tests that finish Level01 and then check Forest(0) show.
        /// </summary>
        static Level Forest(int index) { return (Level)SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).GetInnerWorldAt(index); }
        /// <summary>
        /// GameObject.Find returns only active objects, so this is false both for hidden and for
        /// destroyed objects.
        /// </summary>
        static bool Active(string name) { return GameObject.Find(name) != null; }
        /// <summary>
        /// Counts the star objects left active on the completed menu, from 0 to the number of stars
        /// in levelStars.
        /// </summary>
        int Stars() { return ui.levelStars.Count(star => star.activeSelf); }

        void Hit(string obstacle)
        {
            // Enter, then one frame, then Exit makes a single short contact. Holding the contact
            // instead is done by sending Enter alone.
            EngineHost.Collide(goose, Find(obstacle), "Enter", goose.transform.position);
            EngineHost.Frame();
            EngineHost.Collide(goose, Find(obstacle), "Exit", goose.transform.position);
        }

        void Pick(string item)
        {
            // Only Enter is sent, which is enough for a pickup that reacts on entry.
            EngineHost.Trigger(goose, Find(item), "Enter");
            EngineHost.Frame();
        }

        /// <summary>Vertical speed gained over three frames from a press held for one.</summary>
        float Rise(Action press, Action release = null)
        {
            // The result is the change from this starting speed. For example, going from -2 to 4
            // returns 6, which the tests read as a flap (above 3), while a negative result means
            // the goose kept falling.
            float before = body.velocity.y;
            press();
            EngineHost.Frame();
            if (release != null) release();
            // The remaining time after the press frame, roughly the other frames of the three
            // being measured.
            EngineHost.Step(0.035f);
            return body.velocity.y - before;
        }

        [Fact]
        public void LevelPlaysFromStartMenuToTheThirdLifeLostThenRetries()
        {
            // Starts from the level list so that the selection path, not Open, loads Level01
            // (asserted after the retry).
            EngineHost.OpenScene("LevelScreen");
            EngineHost.Frame();
            Find("LevelsScreen").GetComponent<LevelsScreenUIHandler>().SelectLevel(1);
            EngineHost.Step(0.2f);
            Bind();
            Assert.True(ui.startLevelMenu.IsOpen);
            ui.TapToPlay();                       // no flight before the start
            EngineHost.Frame();
            Assert.True(body.isKinematic);

            ui.StartGame();
            Assert.False(ui.startLevelMenu.IsOpen);
            // One of the three tokens has been spent by StartGame.
            Assert.Equal("2", Shown("GameTokens"));
            ui.TapToPlay();
            Assert.False(body.isKinematic);
            Assert.True(Active("LevelScenes"));
            Assert.Equal(Level.LevelState.Running, Forest(0).State);
            Assert.True(Rise(() => Input.PressKey(KeyCode.Space)) > 3f);

            // Lives go from 3 to 2. Each later hit is timed against the 2 s grace that starts
            // after a loss.
            Hit("Rock1");
            Assert.Equal("2", Shown("LifeText"));
            EngineHost.Step(1f);
            Hit("Rock2");                         // within 2 s of the last loss: free
            Assert.Equal("2", Shown("LifeText"));
            // 1.2 s after the previous step makes 2.2 s since the last loss, so this hit counts.
            EngineHost.Step(1.2f);
            Hit("Rock3");
            Assert.Equal("1", Shown("LifeText"));
            Assert.False(ui.levelRetryMenu.IsOpen);
            // Just past the 2 s grace again, so the third loss takes the last life and opens the
            // retry menu.
            EngineHost.Step(2.1f);
            Hit("Rock1");
            Assert.Equal("0", Shown("LifeText"));
            Assert.True(ui.levelRetryMenu.IsOpen);
            Assert.True(Rise(() => Input.PressKey(KeyCode.Space)) < 0f);   // game over: no more flaps

            // Retry reloads the level, so the goose and body must be rebound before they are
            // checked.
            ui.RetryGame();
            EngineHost.Step(0.3f);
            Bind();
            Assert.Equal("Level01", Application.loadedLevelName);
            Assert.True(ui.startLevelMenu.IsOpen);
            Assert.Equal("3", Shown("LifeText"));
            NoErrors();
        }

        [Fact]
        public void GooseFlapsByMouseAndLeftTouchDashesOnShiftOrHeldLeftTouchBrakesOnControlOrRightTouch()
        {
            Fly("Level01");
            int finger = 0;
            // Three flap inputs: the mouse button, a mouse-down on the goose itself, and a quick
            // touch on the left half of the screen.
            Assert.True(Rise(Input.PressMouse) > 3f);
            Assert.True(Rise(() => EngineHost.MouseDown(goose)) > 3f);
            Assert.True(Rise(() => finger = Input.TouchDown(new Vector2(100f, 360f)), () => Input.TouchUp(finger)) > 3f);
            // 2.5 s without input, long enough to be falling fast.
            EngineHost.Step(2.5f);
            Assert.True(body.velocity.y < -5f);   // falling between flaps

            finger = Input.TouchDown(new Vector2(100f, 360f));
            EngineHost.Step(1f);                  // held on the left: dashes level, without falling
            Assert.InRange(body.velocity.y, -3f, 3f);
            Input.TouchUp(finger);
            EngineHost.Step(1f);

            // Shift gives the same level dash as the held left-side touch.
            Input.PressKey(KeyCode.LeftShift);
            EngineHost.Step(1f);
            Assert.InRange(body.velocity.y, -3f, 3f);
            Input.ReleaseKey(KeyCode.LeftShift);

            // The two brakes are tried in turn: the Control key, then a touch on the right side (x
            // 1200 against 100 for the left).
            foreach (Action brake in new Action[] { () => Input.PressKey(KeyCode.LeftControl), () => finger = Input.TouchDown(new Vector2(1200f, 360f)) })
            {
                // One second of flight first, so the goose has horizontal speed to compare
                // against.
                EngineHost.Step(1f);
                float speed = body.velocity.x;
                brake();
                EngineHost.Step(0.5f);
                Assert.True(body.velocity.x < speed / 2f, body.velocity.x + " not below half of " + speed);
                Assert.True(goose.GetComponent<Animator>().GetBool("break"));
                // Both releases run in each pass, so neither brake input carries into the next
                // pass or the end of the test.
                Input.ReleaseKey(KeyCode.LeftControl);
                Input.TouchUp(finger);
            }
            NoErrors();
        }

        [Fact]
        public void CaptureHoldsTheGooseAtTheNetAndShowsTheRetryMenuAfterOneSecond()
        {
            Fly("Level01");
            // The contact point given with the capture; the goose must be held exactly there.
            Vector3 net = new Vector3(5f, 6f, 0f);
            EngineHost.Collide(goose, Scenes.Make("CaptureTrigger"), "Enter", net);
            // 0.9 s is just under the one-second delay and 1.1 s in total is just over it.
            EngineHost.Step(0.9f);
            Assert.False(ui.levelRetryMenu.IsOpen);
            Assert.Equal(net, goose.transform.position);
            EngineHost.Step(0.2f);
            Assert.True(ui.levelRetryMenu.IsOpen);

            ui.ExitGame();
            EngineHost.Step(0.1f);
            Assert.Equal("LevelScreen", Application.loadedLevelName);
            NoErrors();
        }

        [Fact]
        public void PickupsFillTheHudTheEggTargetShowsTheFinishAndItCompletesTheLevel()
        {
            Fly("Level01");
            // Read after the token spend so that only level rewards change the coin balance.
            int coins = Held(AppStoreAssets.VIRTUAL_CURRENCY_COIN);
            Pick("Coin1");
            Pick("Coin2");
            Pick("Gem1");
            Assert.False(Active("Coin1"));
            // Two coins show 20, so each coin adds 10.
            Assert.Equal("20", Shown("CoinText"));
            Assert.Equal("1", Shown("GemText"));
            // The end scene stays hidden until the level's egg target is met.
            Assert.False(Active("EndScene"));

            Pick("Egg1");
            Assert.Equal("1 / 1", Shown("EggText"));
            Assert.True(Active("EndScene"));
            // Reaching the egg target also stops the looping of the level scenery.
            Assert.True(Find("LevelScenes").GetComponent<SeamlessLooperScript>().stopLoop);

            Pick("FinishLine");
            Assert.True(ui.levelCompletedMenu.IsOpen);
            Assert.Equal(3, Stars());             // all lives, well under minimumTime
            // The 20 coins picked up, plus 250 from the egg mission.
            Assert.Equal(coins + 20 + 250, Held(AppStoreAssets.VIRTUAL_CURRENCY_COIN));   // with the egg mission's 250
            Assert.Equal(20, PlayerPrefs.GetInt("mommygoose.reward_amount"));
            Assert.Equal(Level.LevelState.Completed, Forest(0).State);
            Assert.True(Forest(0).IsCompleted());
            // One finished level does not complete its world.
            Assert.False(SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).IsCompleted());

            ui.ContinueToNextLevel();
            EngineHost.Step(0.2f);
            Assert.Equal("Level02", Application.loadedLevelName);
            NoErrors();
        }

        [Fact]
        public void EggTargetIsTheLevelsOwnAndTheLastLevelOfEachWorldCompletesIt()
        {
            Fly("Level07");
            // Level07's target is ten eggs, so nine leave both the end scene and the looping
            // untouched.
            for (int i = 1; i <= 9; i++) Pick("Egg" + i);
            Assert.False(Active("EndScene"));
            Assert.False(Find("LevelScenes").GetComponent<SeamlessLooperScript>().stopLoop);
            Pick("Egg10");
            Assert.True(Active("EndScene"));
            Pick("FinishLine");
            // Level07 is the last forest level, so finishing it completes the forest world but not
            // winter.
            Assert.True(SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).IsCompleted());
            Assert.False(SoomlaLevelUp.GetWorld(LevelUpInit.WINTER_WORLD).IsCompleted());

            Fly("Level13");
            ui.TestTriggerComplete();             // the test button: the egg target, then the finish
            Assert.True(ui.levelCompletedMenu.IsOpen);
            Assert.True(SoomlaLevelUp.GetWorld(LevelUpInit.WINTER_WORLD).IsCompleted());
            ui.ShowCredits();
            Assert.True(Active("CreditInfos"));
            // Level13 has no next level, so continuing returns to the level list.
            ui.ContinueToNextLevel();             // after the final level: the levels screen
            EngineHost.Step(0.1f);
            Assert.Equal("LevelScreen", Application.loadedLevelName);
            NoErrors();
        }

        [Fact]
        public void StarsFollowTheLivesLeftAndTheTimeAgainstMinimumTime()
        {
            // One life left: under minimumTime (10 s here) gives (1/3 + 1) / 2 * 3 = 2 stars; six
            // times it gives about (1/3 + 1/6) / 2 * 3 = 0.75, rounded up to 1.
            foreach (int slowness in new[] { 0, 6 })
            {
                Fly("Level01");
                // Set after Fly, so the level timer is already running. 10 s is the base the stars
                // comment works from.
                Find("InGameLevelController").GetComponent<InGameLevelController>().minimumTime = 10;
                Hit("Rock1");
                // 2.1 s clears the grace, so the second hit costs a life and one life is left.
                EngineHost.Step(2.1f);
                Hit("Rock2");
                // Adds 0 s or 60 s before finishing, giving the two cases of the stars formula.
                EngineHost.Step(slowness * 10f);
                Pick("Egg1");
                Pick("FinishLine");
                Assert.Equal(slowness == 0 ? 2 : 1, Stars());
            }
            NoErrors();
        }

        [Fact]
        public void OneTokenPerStartNoneLeftRefusesAndTheClockRefillsOneEachTenMinutesUpToThree()
        {
            Open("Level01");
            // A full store of three tokens shows "(Full)" instead of a countdown.
            Assert.Equal("3", Shown("GameTokens"));
            Assert.Equal("(Full)", Shown("GameTokenTime"));
            for (int left = 2; left >= 0; left--)
            {
                // Each pass reopens the level and spends one token, taking the count from 3
                // through 2 and 1 to 0.
                Open("Level01");
                ui.StartGame();
                Assert.Equal(left.ToString(), Shown("GameTokens"));
            }
            Open("Level01");
            ui.StartGame();                       // none left: refused
            ui.TapToPlay();
            EngineHost.Step(1.1f);
            Assert.True(ui.startLevelMenu.IsOpen);
            Assert.True(body.isKinematic);
            Assert.Equal(0, Held(AppStoreAssets.GOOSE_GAME_TOKEN));
            // The refill countdown has been running for only a few seconds since tokens fell below
            // three, so it reads 10m or a little under.
            Assert.Matches("^(10m|9m 5[0-9]s)$", Shown("GameTokenTime"));

            // The stored clock moved back stands in for the wait before the next game.
            StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_CLOCK, 601);
            // 601 s is just over one 600 s interval, so the reopened level credits one token and
            // restarts the countdown.
            Open("Level01");
            EngineHost.Step(1.1f);
            Assert.Equal("1", Shown("GameTokens"));
            Assert.Matches("^9m 5[0-9]s$", Shown("GameTokenTime"));
            // The catch-up of an inventory update credits the elapsed interval; the refill clock goes on from there.
            StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_CLOCK, 601);
            // Calling the inventory catch-up directly credits the interval without reopening the
            // level.
            ui.GetComponent<GameLimitHandler>().UpdateCreditToken();
            Assert.Equal(2, Held(AppStoreAssets.GOOSE_GAME_TOKEN));
            EngineHost.Step(1.1f);
            // The 1.1 s step does not credit the same interval a second time.
            Assert.Equal(2, Held(AppStoreAssets.GOOSE_GAME_TOKEN));
            Assert.Matches("^9m 5[0-9]s$", Shown("GameTokenTime"));
            // 3000 s would be five intervals, but the count stops at three and the countdown shows
            // "(Full)" again.
            StoreInventory.TakeItem(AppStoreAssets.GOOSE_GAME_CLOCK, 3000);
            Open("Level01");
            EngineHost.Step(2.1f);
            Assert.Equal(3, Held(AppStoreAssets.GOOSE_GAME_TOKEN));
            Assert.Equal("(Full)", Shown("GameTokenTime"));

            // With the game limit removed, its HUD group hides and StartGame spends no token.
            Find("InGameUIHandler").GetComponent<AppStoreEvents>().RemoveGameLimit();
            Assert.False(Active("GameLimitGroup"));
            ui.StartGame();
            Assert.Equal(3, Held(AppStoreAssets.GOOSE_GAME_TOKEN));
            NoErrors();
        }

        [Fact]
        public void ShieldBlocksLifeLossThenFadesAndHidesAndTheRadarShowsTheEggGuideFor120s()
        {
            Fly("Level01");
            // Whatever this instance holds is the one shield that UseShield consumes, leaving none
            // held.
            goose.GetComponent<PlayerControllerScript>().gooseShield.CreateInstance(1);   // a clone shows, fades and hides with it
            ui.UseShield();
            EngineHost.Frame();
            Assert.Equal(0, Held(AppStoreAssets.GOOSE_SHIELD_UPGRADE));
            SpriteRenderer shield = Find("Shield").GetComponent<SpriteRenderer>();
            SpriteRenderer clone = Find("Shield(Clone)").GetComponent<SpriteRenderer>();
            // While the shield is up, the hit costs no life.
            Hit("Rock1");
            Assert.Equal("3", Shown("LifeText"));
            // By 10 s the shield and its clone have started to fade, and by 15.1 s both are gone.
            EngineHost.Step(10f);
            Assert.True(shield.color.a < 1f && clone.color.a < 1f);
            EngineHost.Step(5.1f);
            Assert.False(Active("Shield") || Active("Shield(Clone)"));
            // With the shield gone, a hit costs a life again.
            Hit("Rock2");
            Assert.Equal("2", Shown("LifeText"));

            Assert.False(Active("EggGuide"));
            ui.UseRadar();
            EngineHost.Frame();
            Assert.Equal(0, Held(AppStoreAssets.GOOSE_RADAR_UPGRADE));
            // The guide is still shown at 119.5 s and gone by 120.5 s.
            EngineHost.Step(119.5f);
            Assert.True(Active("EggGuide"));
            EngineHost.Step(1f);
            Assert.False(Active("EggGuide"));
            NoErrors();
        }

        [Fact]
        public void ShieldIsTakenOnlyWhenItStartsAndAContactHeldThroughItCostsALifeAsItEnds()
        {
            Fly("Level01");
            StoreInventory.GiveItem(AppStoreAssets.GOOSE_SHIELD_UPGRADE, 1);
            ui.UseShield();
            ui.UseShield();                       // already on: none taken
            Assert.Equal(1, Held(AppStoreAssets.GOOSE_SHIELD_UPGRADE));
            // Enter only, so the contact stays open while the shield runs.
            EngineHost.Collide(goose, Find("Rock1"), "Enter", goose.transform.position);
            // 14.8 s is still inside the shield time, and 15.2 s is just past it.
            EngineHost.Step(14.8f);
            Assert.Equal("3", Shown("LifeText"));
            EngineHost.Step(0.4f);                // the shield did not start the 2 s grace
            Assert.Equal("2", Shown("LifeText"));
            // Ends the held contact so it does not carry into the rest of the test.
            EngineHost.Collide(goose, Find("Rock1"), "Exit", goose.transform.position);

            StoreInventory.TakeItem(AppStoreAssets.GOOSE_SHIELD_UPGRADE, 1);
            // Needs a frame before checking, since the shield object would show on a later frame.
            ui.UseShield();                       // none held: no shield
            EngineHost.Frame();
            Assert.False(Active("Shield"));
            NoErrors();
        }

        [Fact]
        public void LevelTestKeepsTheScoresOfTheMainUIHandlerInTheFirstForestLevel()
        {
            // No level is loaded here. The test builds its own HUD with the three texts and adds
            // LevelTest beside it.
            EngineHost.OpenScene("MainScreen");
            EngineHost.Frame();
            GameObject main = Scenes.Make("MainUIHandler");
            InGameUIHandler hud = main.AddComponent<InGameUIHandler>();
            hud.coinText = Scenes.MakeText("Coins", main);
            hud.gemText = Scenes.MakeText("Gems", main);
            hud.eggText = Scenes.MakeText("Eggs", main);
            Scenes.Make("LevelTest").AddComponent<LevelTest>();
            EngineHost.Step(0.1f);

            // The coins go into the temporary score of the first score of Forest(0), which is
            // Level01.
            hud.AddCoins(15);
            hud.AddGems(2);
            hud.SetEggs(1);
            hud.SetEggs(1);                       // LevelTest adds eggs rather than setting them
            Assert.Equal(15, Forest(0).Scores.Values.ElementAt(0).GetTempScore());
            Assert.Equal("15", hud.coinText.text);
            Assert.Equal("2", hud.gemText.text);
            // The target part reads 0 because no level with an egg target is loaded.
            Assert.Equal("2 / 0", hud.eggText.text);
            hud.UseShield();                      // LevelTest reports every use as made
            Assert.Equal(0, Held(AppStoreAssets.GOOSE_SHIELD_UPGRADE));
            NoErrors();
        }
    }
}
