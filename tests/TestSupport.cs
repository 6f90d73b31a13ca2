using System;
using System.IO;
using GooseGame.Example;
using UnityEngine;
using Xunit;

// The engine's state is static, as the engine's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GooseGame.Tests
{
    /// <summary>
    /// Base of every test: a fresh engine, store and level tree, the example's scenes registered,
    /// and the game's data folder emptied (one folder, as the game keeps one).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "goosegame-tests-" + Environment.ProcessId);

        protected GameTest()
        {
            EngineHost.Reset();
            Soomla.SoomlaStandIn.Reset();
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            AssetBundleBase.bundleHost = "http://localhost/assets/app/high/";
            Scenes.RegisterAll();
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            Soomla.SoomlaStandIn.Reset();
        }

        protected static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            Assert.True(go != null, "no active object named " + name);
            return go;
        }

        /// <summary>Leaves the batches as a finished download does: flagged, with their bundle files.</summary>
        protected static void Downloaded(params string[] batches)
        {
            string folder = Path.Combine(DataPath, AssetBundles.Utility.GetPlatformName());
            Directory.CreateDirectory(folder);
            foreach (string batch in batches)
            {
                PlayerPrefs.SetInt(batch + ".isDownloaded_R2", 1);
                foreach (string[] level in DownloadManagerBase.sceneLevels)
                {
                    if (level[2] == batch) File.WriteAllText(Path.Combine(folder, level[1]), "placeholder");
                }
            }
        }

        protected static void NoErrors()
        {
            Assert.True(EngineHost.errors.Count == 0, EngineHost.errors.Count == 0 ? "" : EngineHost.errors[0].ToString());
        }
    }
}
