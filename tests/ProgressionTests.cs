/*
 * Exercises the level tree's start rules, score records, missions, rewards and world gate through
 * SoomlaLevelUp and the store's coin balance. LevelOf maps level numbers onto the forest and
 * winter worlds, and Play runs one level: start, add eggs, end. The tests compare coin balances
 * and logged or subscribed events before and after runs to show what pays out or unlocks, and only
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using GooseGame.Example;
using Soomla;
using Soomla.Levelup;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace GooseGame.Tests
{
    public class ProgressionTests : GameTest
    {
        static int Coins() { return StoreInventory.GetItemBalance(AppStoreAssets.VIRTUAL_CURRENCY_COIN); }

        /// <summary>
        /// Numbers 1 to 7 map to forest indices 0 to 6, and 8 upward map to winter from index 0.
        /// For example, LevelOf(8) is winter index 0.
        /// </summary>
        static Level LevelOf(int number)
        {
            World world = SoomlaLevelUp.GetWorld(number <= 7 ? LevelUpInit.FOREST_WORLD : LevelUpInit.WINTER_WORLD);
            return (Level)world.GetInnerWorldAt(number <= 7 ? number - 1 : number - 8);
        }

        /// <summary>
        /// Takes the second entry of the level's Scores as the egg score.
        /// </summary>
        static Score Eggs(int level) { return LevelOf(level).Scores.Values.ElementAt(1); }

        /// <summary>The main screen's store and level tree, ready.</summary>
        static void MainScreen()
        {
            EngineHost.OpenScene("MainScreen");
            EngineHost.Step(0.1f);
        }

        static void Play(int level, double eggs, bool completed)
        {
            // Asserting Start makes a locked level fail here instead of running unseen.
            Assert.True(LevelOf(level).Start());
            // Eggs are added before End so that End can record them.
            Eggs(level).Inc(eggs);
            LevelOf(level).End(completed);
        }

        [Fact]
        public void DebugButtonsPlayTheForestChain()
        {
            EngineHost.OpenScene("MainScreen");
            GameObject go = Scenes.Make("LevelUpDebug");
            LevelUpHandler buttons = go.AddComponent<LevelUpHandler>();
            buttons.outText = Scenes.MakeText("LevelUpLog", go);
            // The step lets the scene and components start before the coin baseline is read.
            EngineHost.Step(0.1f);
            int coins = Coins();

            // At first only level 1 can start.
            buttons.StartLevel02();
            // Level 2 is locked, so start and complete leave it Idle and not completed.
            buttons.CompleteLevel02();
            Assert.Equal(Level.LevelState.Idle, LevelOf(2).State);
            Assert.False(LevelOf(2).IsCompleted());
            buttons.StartLevel01();
            Assert.Equal(Level.LevelState.Started, LevelOf(1).State);

            // Level 1 completed with one egg: level 2 opens and the egg mission pays 250 coins.
            buttons.CompleteLevel01();
            Assert.True(LevelOf(1).IsCompleted());
            Assert.Equal(coins + 250, Coins());
            // A second completion of level 1 pays nothing more.
            buttons.StartLevel01();
            buttons.CompleteLevel01();
            Assert.Equal(coins + 250, Coins());
            buttons.StartLevel02();
            Assert.Equal(Level.LevelState.Started, LevelOf(2).State);
            // outText holds the latest event message.
            Assert.StartsWith("Level started", buttons.outText.text);

            // The upgrade buttons buy with those coins, while they last.
            buttons.BuyShield();
            buttons.BuyRadar();
            // Shield rises from 1 to 2 while radar stays at 1.
            Assert.Equal(2, StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_SHIELD_UPGRADE));
            Assert.Equal(1, StoreInventory.GetItemBalance(AppStoreAssets.GOOSE_RADAR_UPGRADE));

            // Every event reached the log.
            foreach (string logged in new[] { "Level started", "Level ended", "World/Level completed",
                "Mission completed", "Give reward", "Gate opened" })
            {
                // Debug.messages collects the log lines.
                Assert.Contains(Debug.messages, m => m.StartsWith(logged));
            }

            // The winter world and level 8 wait for the forest world.
            World winter = SoomlaLevelUp.GetWorld(LevelUpInit.WINTER_WORLD);
            Assert.False(winter.CanStart() || LevelOf(8).CanStart());
            SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).SetCompleted(true);
            Assert.True(winter.CanStart() && LevelOf(8).CanStart());
            NoErrors();
        }

        [Fact]
        public void EachLevelNeedsThePreviousCompletedAndItsEggRecord()
        {
            MainScreen();
            // Completing level 1 with no eggs does not open level 2. A later uncompleted run with
            // one egg does, because the completion was already recorded.
            Play(1, 0, true);
            Assert.False(LevelOf(2).CanStart());
            Assert.False(LevelOf(2).Start());
            Play(1, 1, false);
            Assert.True(LevelOf(2).CanStart());

            // Level 3 wants level 2 completed; level 4 wants two eggs at level 3.
            Play(2, 1, false);
            // Level 2 played uncompleted leaves level 3 shut.
            Assert.False(LevelOf(3).CanStart());
            Play(2, 0, true);
            Play(3, 1, true);
            // One egg at level 3 is below the two needed for level 4.
            Assert.False(LevelOf(4).CanStart());
            Play(3, 2, false);
            Assert.True(LevelOf(4).CanStart());

            // Records keep the best run: more eggs, less time.
            Score time = LevelOf(4).Scores.Values.First(s => !s.HigherBetter);
            foreach (double seconds in new[] { 50.0, 80.0, 30.0, 40.0 })
            {
                Assert.True(LevelOf(4).Start());
                time.SetTempScore(seconds);
                LevelOf(4).End(false);
            }
            // Of 50, 80, 30 and 40, the lowest (30) is kept, and End resets the running score to
            // 0.
            Assert.Equal(30.0, time.Record);
            Assert.Equal(0.0, time.GetTempScore());
            Play(3, 1, false);
            // A later run with one egg does not lower the record of 2.
            Assert.Equal(2.0, Eggs(3).Record);
        }

        [Fact]
        public void AMissionPaysOnceAndTheWorldGateOpensOnce()
        {
            MainScreen();
            List<string> events = new List<string>();
            LevelUpEvents.OnMissionCompleted += m => events.Add(m.ID);
            LevelUpEvents.OnGateOpened += g => events.Add(g.ID);
            CoreEvents.OnRewardGiven += r => events.Add(r.ID);
            int coins = Coins();

            Play(1, 3, true);
            Play(1, 5, true);
            Assert.Equal(coins + 250, Coins());
            // The second completed run with more eggs still counts the mission and the level
            // reward only once.
            Assert.Equal(1, events.Count(e => e == LevelUpInit.EGG_MISSION + ".level01"));
            Assert.Equal(1, events.Count(e => e.StartsWith(LevelUpInit.LEVEL_COMPLETE_REWARD)));

            // Completing every forest level is not the forest world completed.
            for (int level = 2; level <= 7; level++) Play(level, 10, true);
            Assert.False(LevelOf(8).CanStart());
            SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).SetCompleted(true);
            SoomlaLevelUp.GetWorld(LevelUpInit.FOREST_WORLD).SetCompleted(true);
            // Marking the world completed twice raises the gate event once.
            Assert.Equal(1, events.Count(e => e == LevelUpInit.WINTER_WORLD_GATE));
            Assert.True(LevelOf(8).CanStart());
            // Level 8 opens with the gate, while level 9 still needs level 8.
            Assert.False(LevelOf(9).CanStart());
        }
    }
}
