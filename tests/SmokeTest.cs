using UnityEngine;
using Xunit;

namespace GooseGame.Tests
{
    public class SmokeTest : GameTest
    {
        [Fact]
        public void MainScreenOpensWithTheStoreReady()
        {
            EngineHost.OpenScene("MainScreen");
            EngineHost.Step(0.5f);
            Assert.True(Soomla.Store.SoomlaStore.Initialized);
            NoErrors();
        }
    }
}
