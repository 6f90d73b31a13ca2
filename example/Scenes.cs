// The example host's scenes: for each scene name that the scripts open, a builder that creates the
// objects those scripts look up or link (names, tags, children, public fields), as the scene files
// would. Art is left out: renderers, sprites and clips are blank placeholders. There is no level
// design: each level is a short strip of scenes with a few pickups and obstacles.
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

namespace GooseGame.Example
{
    public static class Scenes
    {
        public static readonly string[] Levels = { "Level01", "Level02", "Level03", "Level04", "Level05", "Level06", "Level07", "Level08", "Level09", "Level10", "Level11", "Level12", "Level13" };

        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Splash", Splash);
            EngineHost.RegisterScene("StoryBoard", StoryBoard);
            EngineHost.RegisterScene("DownloadScreen", DownloadScreen);
            EngineHost.RegisterScene("MainScreen", MainScreen);
            EngineHost.RegisterScene("LevelScreen", LevelScreen);
            EngineHost.RegisterScene("GameScreen", GameScreen);
            for (int i = 0; i < Levels.Length; i++)
            {
                int levelIndex = i + 1;
                EngineHost.RegisterScene(Levels[i], delegate { Level(levelIndex); });
            }
        }

        // Helpers

        public static GameObject Make(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (!active) go.SetActive(false);
            if (parent != null) go.transform.parent = parent.transform;
            return go;
        }

        public static Text MakeText(string name, GameObject parent, string text = "")
        {
            Text t = Make(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A menu panel: its animator, canvas group and rect come before the script that reads them.</summary>
        public static Menu MakeMenu(string name, GameObject parent)
        {
            GameObject go = Make(name, parent, false);
            go.AddComponent<Animator>();
            go.AddComponent<CanvasGroup>();
            go.AddComponent<RectTransform>();
            return go.AddComponent<Menu>();
        }

        public static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }

        public static void SoundManagerObject() { Make("SoundManager").AddComponent<SoundManager>(); }

        /// <summary>The store and the level tree, initialized by the main screen; a scene opened first makes them too.</summary>
        static void EnsureInit()
        {
            // The splash starts SceneManagerInit before any bundle load; a scene opened first starts it too.
            if (SceneManagerInit.GetInstance() == null) Make("SceneManagerInit").AddComponent<DontDestroy>().gameObject.AddComponent<SceneManagerInit>();
            if (SoomlaStore.Initialized) return;
            GameObject init = Make("SoomlaInit");
            init.AddComponent<AppStoreInit>();
            init.AddComponent<LevelUpInit>();
        }

        /// <summary>The store screen: AppStoreEvents, AppStoreHandler and SocialProfileEvents on one object.</summary>
        public static AppStoreHandler Store(GameObject go)
        {
            AppStoreEvents events = go.AddComponent<AppStoreEvents>();
            go.AddComponent<SocialProfileEvents>();
            AppStoreHandler store = go.AddComponent<AppStoreHandler>();
            store.storeScrollBar = Make("StoreScrollBar", go).AddComponent<Scrollbar>();
            store.storeText = MakeText("storeText", go);
            store.storeAlertText = MakeText("storeAlertText", go);
            store.blurStore = Make("BlurStore", go, false);
            store.removeAdsButton = Make("RemoveAdsButton", go);
            store.removeAdsSuccess = Make("RemoveAdsSuccess", go, false);
            store.outText = events.outText = MakeText("StoreLog", go);
            return store;
        }

        // Scenes

        public static void Splash()
        {
            GameObject splash = Make("SplashScreenHandler");
            splash.AddComponent<DontDestroy>();
            splash.AddComponent<ScreenHandler>();
            SplashScreenHandler handler = splash.AddComponent<SplashScreenHandler>();
            handler.splashScreen = Make("SplashScreen", splash);
            handler.loadingScreen = Make("LoadingScreen", null, false);
        }

        /// <summary>The story's art is missing; its one button goes on through SplashScreenHandler.LoadSceneLoader.</summary>
        public static void StoryBoard()
        {
            GameObject story = Make("StoryBoard");
            Make("ContinueButton", story);
        }

        public static void DownloadScreen()
        {
            GameObject screen = Make("AssetBundleLoader");
            AssetBundleLoader loader = screen.AddComponent<AssetBundleLoader>();
            loader.failedRetryIndicator = Make("FailedRetryIndicator", screen, false);
            loader.downloadingIndicator = Make("DownloadingIndicator", screen);
            loader.progressText = MakeText("ProgressText", screen);
        }

        public static void MainScreen()
        {
            EnsureInit();
            SoundManagerObject();
            GameObject ui = Make("MainUI");
            MenuManager menus = ui.AddComponent<MenuManager>();
            menus.CurrentMenu = MakeMenu("MainMenu", ui);
            MakeMenu("StoreMenu", ui);

            Menu help = MakeMenu("HelpMenu", ui);
            HelpHandler helpHandler = help.gameObject.AddComponent<HelpHandler>();
            helpHandler.scrollBar = Make("HelpScrollBar", help.gameObject).AddComponent<Scrollbar>();
            helpHandler.btnLeft = Make("HelpLeft", help.gameObject);
            helpHandler.btnRight = Make("HelpRight", help.gameObject);
            helpHandler.btnExit = Make("HelpExit", help.gameObject, false);
            GameObject pages = Make("HelpPages", help.gameObject);
            pages.AddComponent<RectTransform>();
            pages.AddComponent<PageContentFilter>().thisSBar = helpHandler.scrollBar;
            for (int i = 1; i <= 7; i++) Make("Page" + i, pages);

            Store(Make("Store"));
        }

        public static void LevelScreen()
        {
            EnsureInit();
            SoundManagerObject();
            GameObject screen = Make("LevelsScreen");
            InGameLimitHandler limit = screen.AddComponent<InGameLimitHandler>();
            LevelsScreenUIHandler levels = screen.AddComponent<LevelsScreenUIHandler>();
            limit.levelsHandler = levels;
            levels.limitHandler = limit;

            GameObject tokens = Make("TokenInfo", screen);
            limit.limitInfoContainer = new GameObject[] { tokens };
            limit.limitInfoText = new Text[] { MakeText("TokenCount", tokens) };
            limit.limitLapsText = new Text[] { MakeText("TokenTime", tokens) };
            limit.coinLeftText = new Text[] { MakeText("CoinBalance", screen) };
            limit.gemsLeftText = new Text[] { MakeText("GemBalance", screen) };
            limit.creditButton = Make("CreditButton", screen, false);

            levels.rewardsWindow = Make("RewardsWindow", screen, false);
            levels.rewardAmountText = MakeText("RewardAmount", levels.rewardsWindow);
        }

        /// <summary>The level's UI, loaded beside the level; the store's scripts sit on the same object.</summary>
        public static void GameScreen()
        {
            SoundManagerObject();
            GameObject go = Make("InGameUIHandler");
            InGameUIHandler ui = go.AddComponent<InGameUIHandler>();
            GameLimitHandler limit = go.AddComponent<GameLimitHandler>();
            Store(go);

            GameObject menusObject = Make("GameMenus");
            MenuManager menus = menusObject.AddComponent<MenuManager>();
            ui.menuManager = menus;
            ui.startLevelMenu = MakeMenu("StartLevelMenu", menusObject);
            MakeMenu("PauseLevelMenu", menusObject);
            ui.levelRetryMenu = MakeMenu("LevelRetryMenu", menusObject);
            ui.levelCompletedMenu = MakeMenu("LevelCompletedMenu", menusObject);
            menus.ExitLevelMenu = MakeMenu("ExitLevelMenu", menusObject);
            ui.levelStars = new GameObject[] {
                Make("Star1", ui.levelCompletedMenu.gameObject, false),
                Make("Star2", ui.levelCompletedMenu.gameObject, false),
                Make("Star3", ui.levelCompletedMenu.gameObject, false) };

            GameObject hud = Make("HUD");
            ui.coinText = MakeText("CoinText", hud);
            ui.gemText = MakeText("GemText", hud);
            ui.eggText = MakeText("EggText", hud);
            ui.lifeText = MakeText("LifeText", hud);
            ui.halkSoundFx = Clip("halk");
            ui.bearSoundFx = Clip("bear");
            ui.monkeySoundFx = Clip("monkey");

            limit.gameLimitGroup = Make("GameLimitGroup", hud);
            limit.gameLimitText = MakeText("GameTokens", limit.gameLimitGroup);
            limit.gameTokenTime = MakeText("GameTokenTime", limit.gameLimitGroup);
            limit.gameCoinBalance = MakeText("GameCoinBalance", hud);
            limit.gameGemBalance = MakeText("GameGemBalance", hud);
        }

        /// <summary>
        /// A level: the goose (tag Player), the camera, the level controller and a strip of scenes
        /// that loops, ending in the finish line; coins, a gem, the level's eggs and rocks along it.
        /// </summary>
        public static void Level(int levelIndex)
        {
            EnsureInit();

            GameObject goose = Make("Goose");
            goose.tag = "Player";
            goose.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            goose.transform.position = new Vector3(0f, 4f, 0f);
            goose.AddComponent<SphereCollider>();
            goose.AddComponent<Rigidbody>().drag = 0.5f;
            goose.AddComponent<Animator>();
            PlayerControllerScript player = goose.AddComponent<PlayerControllerScript>();
            player.thrust = 300f;
            player.bumpFx = Make("BumpFx", goose, false);
            player.collisonSoundFx = Clip("collision");
            player.flapSoundFx = Clip("flap");
            GameObject shield = Make("Shield", goose);
            shield.AddComponent<SpriteRenderer>();
            player.gooseShield = shield.AddComponent<PowerUpHandler>();
            player.gooseShield.type = PowerUpHandler.ItemType_E.SHEILD;
            player.gooseShield.activeTime = 15f;

            GameObject cameraObject = Make("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(8.2f, 4f, -10f);
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<CameraScript>();

            GameObject scenes = Make("LevelScenes");
            Make("StartScene", scenes).transform.localPosition = new Vector3(0f, 0f, 0f);
            GameObject middle = Make("MiddleScene", scenes);
            middle.transform.localPosition = new Vector3(40f, 0f, 0f);
            GameObject loopTrigger = Make("LoopTrigger", middle);
            loopTrigger.AddComponent<BoxCollider>();
            loopTrigger.AddComponent<MeshRenderer>();
            GameObject end = Make("EndScene", scenes);
            end.transform.localPosition = new Vector3(80f, 0f, 0f);
            Make("FinishLine", end).AddComponent<BoxCollider>().isTrigger = true;
            SeamlessLooperScript looper = scenes.AddComponent<SeamlessLooperScript>();
            looper.loopTrigger = loopTrigger.transform;
            looper.loopLimit = 6;

            int eggs = EggTarget(levelIndex);
            for (int i = 1; i <= 5; i++) Pickup("Coin" + i, CollectibleItemScript.ItemType_E.COIN, 10, new Vector3(6f * i, 5f, 0f));
            Pickup("Gem1", CollectibleItemScript.ItemType_E.GEM, 1, new Vector3(33f, 6f, 0f));
            GameObject firstEgg = null;
            for (int i = 1; i <= eggs; i++)
            {
                GameObject egg = Pickup("Egg" + i, CollectibleItemScript.ItemType_E.EGG, 1, new Vector3(20f + 10f * i, 3f, 0f));
                if (firstEgg == null) firstEgg = egg;
            }
            for (int i = 1; i <= 3; i++) Make("Rock" + i).AddComponent<BoxCollider>().transform.position = new Vector3(15f * i, 1f, 0f);

            GameObject guide = Make("EggGuide");
            GameObject pointer = Make("Pointer", guide);
            Make("Arrow", pointer).AddComponent<SpriteRenderer>();
            PowerUpHandler radar = guide.AddComponent<PowerUpHandler>();
            radar.type = PowerUpHandler.ItemType_E.EGG_GUIDE;
            EggGuideHandler eggGuide = guide.AddComponent<EggGuideHandler>();
            eggGuide.targetEgg = firstEgg.transform;
            eggGuide.pointer = pointer.transform;

            GameObject controllerObject = Make("InGameLevelController");
            InGameLevelController controller = controllerObject.AddComponent<InGameLevelController>();
            controller.levelIndex = levelIndex;
            controller.levelScenes = scenes;
            controller.eggGuideHandler = radar;
            controller.backgroundMusic = Clip("music");
            controller.isFinalLevel = levelIndex == Levels.Length;
            controller.creditInfos = Make("CreditInfos", null, false);
        }

        static GameObject Pickup(string name, CollectibleItemScript.ItemType_E type, int value, Vector3 position)
        {
            GameObject go = Make(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            CollectibleItemScript item = go.AddComponent<CollectibleItemScript>();
            item.type = type;
            item.value = value;
            item.audioClip = Clip(name);
            return go;
        }

        static int EggTarget(int levelIndex)
        {
            int[] targets = { LevelUpInit.LEVEL_01_DESIRED_EGGS, LevelUpInit.LEVEL_02_DESIRED_EGGS, LevelUpInit.LEVEL_03_DESIRED_EGGS,
                LevelUpInit.LEVEL_04_DESIRED_EGGS, LevelUpInit.LEVEL_05_DESIRED_EGGS, LevelUpInit.LEVEL_06_DESIRED_EGGS,
                LevelUpInit.LEVEL_07_DESIRED_EGGS, LevelUpInit.LEVEL_08_DESIRED_EGGS, LevelUpInit.LEVEL_09_DESIRED_EGGS,
                LevelUpInit.LEVEL_10_DESIRED_EGGS, LevelUpInit.LEVEL_11_DESIRED_EGGS, LevelUpInit.LEVEL_12_DESIRED_EGGS,
                LevelUpInit.LEVEL_13_DESIRED_EGGS };
            return targets[levelIndex - 1];
        }
    }
}
