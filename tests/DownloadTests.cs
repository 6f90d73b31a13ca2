/*
 * Drives the game's boot, scene routing, bundle download and ad code through the engine host, and
 * checks the results through the loaded level name, PlayerPrefs flags, files under DataPath and
 * logged messages. Tests that need the network start the local asset server, or a raw TcpListener,
 * on loopback port 80. Download then pumps frames with short real sleeps until a completion check
 * holds, and steps simulated time afterwards for the unzip delay. Host and Route give routing
 * coroutines a persistent MonoBehaviour to run on, and advance frames after each start. Dispose
 * stops any server and puts the platform back to Linux.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GooseGame.Example;
using UnityEngine;
using Xunit;

namespace GooseGame.Tests
{
    /// <summary>Boot, scene routing, asset download and ads.</summary>
    public class DownloadTests : GameTest
    {
        /// <summary>
        /// Set only by StartServer. It stays null in tests that use no server or their own
        /// listener, and Dispose checks for that.
        /// </summary>
        AssetServer.AssetServer server;

        /// <summary>
        /// This is the folder the bundles of a platform are unzipped into, for example
        /// DataPath/Linux or DataPath/iOS. The tests check for a scene file there to prove an unzip
        /// happened.
        /// </summary>
        static string Bundles(string platform = "Linux") { return Path.Combine(DataPath, platform); }

        /// <summary>The replacement server on port 80.</summary>
        void StartServer()
        {
            server = new AssetServer.AssetServer(80);
            server.Start();
        }

        /// <summary>
        /// Runs frames until the download's bytes have come in over loopback (real I/O, so real
        /// time passes between frames), then for the given simulated seconds.
        /// </summary>
        static void Download(System.Func<bool> received, float seconds)
        {
            // Stops on the first frame where received() is true, or after 400 frames. The 5 ms
            // sleep lets loopback bytes arrive between frames, since frames alone let no real time
            // pass. If the bytes never come, the loop still ends and the assertions that follow
            // fail instead of hanging.
            for (int i = 0; i < 400 && !received(); i++)
            {
                EngineHost.Frame();
                System.Threading.Thread.Sleep(5);
            }
            // Simulated time after the bytes are in, for the time-driven steps that follow
            // arrival, such as the 2 s unzip wait.
            EngineHost.Step(seconds);
        }

        /// <summary>The request line the game's client logged.</summary>
        static void Requested(string url) { Assert.Contains("GET " + url + " HTTP/1.1", string.Join("\n", Debug.messages)); }

        public override void Dispose()
        {
            if (server != null) server.Stop();
            // Application.platform is static state. The iOS test changes it, so it is reset for
            // later tests and for Bundles(), which defaults to Linux.
            Application.platform = RuntimePlatform.LinuxPlayer;
            base.Dispose();
        }

        /// <summary>A kept object that starts the routing coroutines, with SceneManagerInit started.</summary>
        static MonoBehaviour Host()
        {
            GameObject go = new GameObject("Host");
            // Kept across scene loads, so coroutines started on it keep running when routing
            // replaces the level.
            Object.DontDestroyOnLoad(go);
            // SceneManagerInit goes on first, and one frame runs so that its start-up has happened
            // before any routing call.
            go.AddComponent<SceneManagerInit>();
            MonoBehaviour host = go.AddComponent<HostBehaviour>();
            EngineHost.Frame();
            return host;
        }

        /// <summary>Starts a routing coroutine; the first bundle load takes frames more to set up.</summary>
        static void Route(MonoBehaviour host, System.Collections.IEnumerator load, int frames = 3)
        {
            // The default three frames let a first bundle load finish. DownloadScene passes 1 so
            // the test can see DownloadScreen before it forwards to the level.
            host.StartCoroutine(load);
            for (int i = 0; i < frames; i++) EngineHost.Frame();
        }

        [Fact]
        public void SplashClearsCacheOnFirstLaunchOnlyAndOpensStoryBoardOrMainScreen()
        {
            // Set to true so the check below can show that the splash turns portrait autorotation
            // off.
            Screen.autorotateToPortrait = true;
            EngineHost.OpenScene("Splash");
            SplashScreenHandler splash = Find("SplashScreenHandler").GetComponent<SplashScreenHandler>();
            GameObject loading = splash.loadingScreen;
            // One frame runs the splash's start-up: one cache clean, its loading screen handed to
            // SceneManager, and SceneManagerInit added beside the handler.
            EngineHost.Frame();
            Assert.Equal(1, Caching.cleanCount);
            Assert.Same(loading, SceneManager.loadingScreen);
            Assert.True(splash.GetComponent<SceneManagerInit>() != null);
            Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            Assert.False(Screen.autorotateToPortrait);

            // 2.9 s still shows Splash, and 0.2 s more (3.1 s in all) shows StoryBoard, so the
            // switch falls between those two times.
            EngineHost.Step(2.9f);
            Assert.Equal("Splash", Application.loadedLevelName);
            EngineHost.Step(0.2f);
            Assert.Equal("StoryBoard", Application.loadedLevelName);
            Assert.True(splash.splashScreen == null && splash != null, "splash destroyed, its handler kept");
            Assert.True(loading.activeSelf, "loading screen shown");

            // Next launch, prefs kept: no second clean; storyboard.hide routes to MainScreen.
            Downloaded("forest");
            PlayerPrefs.SetInt("storyboard.hide", 1);
            EngineHost.OpenScene("Splash");
            // 3.1 s passes the same switch point as on the first launch.
            EngineHost.Step(3.1f);
            Assert.Equal(1, Caching.cleanCount);
            Assert.Equal("MainScreen", Application.loadedLevelName);
            NoErrors();
        }

        [Fact]
        public void RoutingOpensDownloadedLevelsThroughBundlesElseDownloadScreen()
        {
            MonoBehaviour host = Host();
            Downloaded("forest");
            Route(host, SceneManager.LoadLevel("Level01"));
            Assert.Equal("Level01", Application.loadedLevelName);
            // The true argument adds GameScreen beside the open level, so the goose and the
            // in-game UI are found alongside it.
            Route(host, SceneManager.LoadScene("GameScreen", true));
            Assert.True(GameObject.Find("Goose") != null && GameObject.Find("InGameUIHandler") != null, "GameScreen added beside the level");
            Route(host, SceneManager.LoadScene("MainScreen"));
            // After MainScreen, RetryLastGameLevel reopens Level01, so the router remembers the
            // last game level rather than the last scene.
            Route(host, SceneManager.RetryLastGameLevel());
            Assert.Equal("Level01", Application.loadedLevelName);

            // Flag set but no bundle file: nothing opens.
            PlayerPrefs.SetInt("winter.isDownloaded_R2", 1);
            // Level08 belongs to the winter bundle. Its flag is set but its file is missing, so
            // nothing loads and Level01 stays.
            Route(host, SceneManager.LoadLevel("Level08"));
            Assert.Equal("Level01", Application.loadedLevelName);
            PlayerPrefs.SetInt("winter.isDownloaded_R2", 0);

            // Level09 is not downloaded, so routing opens DownloadScreen and stores the level's
            // name in prefs for that screen to read.
            Route(host, SceneManager.LoadScene("Level09"));
            Assert.Equal("DownloadScreen", Application.loadedLevelName);
            Assert.Equal("Level09", PlayerPrefs.GetString("mommygoose.downloadlevel"));

            // DownloadScene goes to DownloadScreen even for a downloaded level, which then opens it.
            Route(host, SceneManager.DownloadScene("Level02"), 1);
            Assert.Equal("DownloadScreen", Application.loadedLevelName);
            Assert.Equal("Level02", PlayerPrefs.GetString("mommygoose.downloadlevel"));
            // 0.1 s is enough for DownloadScreen to find Level02 already downloaded and open it
            // without any download.
            EngineHost.Step(0.1f);
            Assert.Equal("Level02", Application.loadedLevelName);
            NoErrors();
        }

        [Fact]
        public void DownloadScreenDownloadsUnzipsAndOpensTheLevel()
        {
            MonoBehaviour host = Host();
            Downloaded("forest");
            StartServer();
            // Winter is not downloaded, so routing opens DownloadScreen. Its loader then fetches
            // from the local server.
            Route(host, SceneManager.LoadLevel("Level08"));
            AssetBundleLoader loader = Find("AssetBundleLoader").GetComponent<AssetBundleLoader>();
            Download(() => loader.progressText.text.EndsWith("(100%)"), 0.1f);
            // The total reads 12mb here. The low-resolution test sees 5mb and fetches from /low/
            // instead of /high/.
            Assert.Equal("Downloading additional assets...12mb/12mb (100%)", loader.progressText.text);
            // The winter flag stays 0 until the unzip is done, and the indicator stays up during
            // the wait.
            Assert.Equal(0, PlayerPrefs.GetInt("winter.isDownloaded_R2"));
            Assert.True(loader.downloadingIndicator.activeSelf, "unzip waits 2 s");
            EngineHost.Step(2.1f);
            Assert.False(loader.downloadingIndicator.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("winter.isDownloaded_R2"));
            Assert.Equal("Level08", Application.loadedLevelName);
            // The extracted level13scene exists and the zip is gone, so the archive was unpacked
            // into the Linux folder and then deleted.
            Assert.True(File.Exists(Path.Combine(Bundles(), "level13scene")));
            Assert.False(File.Exists(Path.Combine(DataPath, "mommygoose.linux.winter.zip")));
            Requested("http://localhost/assets/app/high/mommygoose.linux.winter.zip");
            NoErrors();
        }

        [Fact]
        public void DownloadErrorsShowRetryAndRetryLoadSucceedsOnceTheServerIsUp()
        {
            MonoBehaviour host = Host();
            Downloaded("forest");
            // An 800x480 screen makes the loader request the /low/ folder, as the request check
            // below confirms.
            Screen.SetResolution(800, 480);
            Route(host, SceneManager.LoadLevel("Level08"));
            AssetBundleLoader loader = Find("AssetBundleLoader").GetComponent<AssetBundleLoader>();
            // No server is listening yet, so the connection fails within 0.2 s and the retry
            // indicator shows instead of the downloading one.
            EngineHost.Step(0.2f);
            Assert.True(loader.failedRetryIndicator.activeSelf && !loader.downloadingIndicator.activeSelf, "server down: retry shown");

            StartServer();
            // RetryLoad hides the retry indicator at once, before any frame runs.
            loader.RetryLoad();
            Assert.False(loader.failedRetryIndicator.activeSelf);
            Download(() => loader.progressText.text.EndsWith("(100%)"), 0.1f);
            Assert.Contains("5mb/5mb (100%)", loader.progressText.text);
            EngineHost.Step(2.1f);
            Assert.Equal("Level08", Application.loadedLevelName);
            Requested("http://localhost/assets/app/low/mommygoose.linux.winter.zip");

            // A host without the /high/ folder answers 404: retry shown, nothing downloaded.
            AssetBundleBase.bundleHost = "http://localhost/assets/app/";
            // Forest is marked not downloaded, so Level01 must be fetched from the host that lacks
            // /high/.
            PlayerPrefs.SetInt("forest.isDownloaded_R2", 0);
            Route(host, SceneManager.LoadLevel("Level01"));
            loader = Find("AssetBundleLoader").GetComponent<AssetBundleLoader>();
            EngineHost.Step(0.2f);
            Assert.True(loader.failedRetryIndicator.activeSelf, "404: retry shown");
            Assert.Equal(0, PlayerPrefs.GetInt("forest.isDownloaded_R2"));
            // The 404 status line is logged, and the forest flag stays 0.
            Assert.Contains(Debug.messages, m => m.StartsWith("HTTP/1.1 404"));
            NoErrors();
        }

        [Fact]
        public void DownloadManagerIOSDownloadsAndUnzipsIntoTheIOSFolder()
        {
            // The iPhone platform makes the zip name and the unzip folder use the ios and iOS
            // forms.
            Application.platform = RuntimePlatform.IPhonePlayer;
            StartServer();
            GameObject go = new GameObject("Downloader");
            DownloadManagerIOS ios = go.AddComponent<DownloadManagerIOS>();
            int last = -1;
            bool done = false;
            ios.OnDownloadStart += delegate { };
            ios.OnDownloadProgress += delegate (int p) { last = p; };
            ios.OnDownloadCompleted += delegate { done = true; };
            // A base manager builds the forest URL for the current platform, and that URL is
            // passed straight to the iOS client.
            ios.DownloadLevel(go.AddComponent<DownloadManagerBase>().GetBatchDownloadUrl("forest"));
            // Waits until the completed event fires. Progress was last reported as 100 by then.
            Download(() => done, 0f);
            Assert.True(done && last == 100);
            Assert.True(File.Exists(Path.Combine(Bundles("iOS"), "level01scene")));
            Assert.False(File.Exists(Path.Combine(DataPath, "mommygoose.ios.forest.zip")));
            NoErrors();
        }

        /// <summary>
        /// Shared by Fetch, Failed and the client test: the last error message from either client
        /// and the number of completions. Fetch resets both before each download.
        /// </summary>
        string error;
        int completed;

        /// <summary>
        /// One download from a tiny server on port 80 that answers with the given head and body (no
        /// body: the head cut short), then ends its side (by a reset when asked); returns its socket.
        /// </summary>
        Socket Fetch(System.Action<string> download, string head, byte[] body, bool reset = false)
        {
            error = null;
            completed = 0;
            // A listener for a single connection on the port the URL implies. It is stopped after
            // one accept so the next Fetch can bind the port again.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            Task<Socket> served = Task.Run(() =>
            {
                Socket s = listener.AcceptSocket();
                // Reads the request, up to 4096 bytes, before replying. What the request says is
                // not checked.
                s.Receive(new byte[4096]);
                // The two-second timeout bounds Failed's later read on this socket.
                s.ReceiveTimeout = 2000;
                // With a body, the head gets its blank line. Without one, the head is sent bare,
                // so the client sees headers that end early.
                s.Send(Encoding.ASCII.GetBytes(body == null ? head : head + "\r\n\r\n"));
                s.Send(body ?? new byte[0]);
                // Lingering on with a zero timeout makes Close send a TCP reset instead of a
                // normal close.
                if (reset) s.LingerState = new LingerOption(true, 0);
                // Shutdown(Send) ends only the server's sending side. The socket stays readable,
                // so Failed can see whether the client closed.
                if (reset) s.Close(); else s.Shutdown(SocketShutdown.Send);
                return s;
            });
            // The download starts while the server task waits in accept. Result then blocks until
            // the reply has been sent.
            download("http://localhost/assets/app/high/mommygoose.linux.forest.zip");
            Socket server = served.Result;
            listener.Stop();
            // Runs until either event fires, then 2.1 s more so an unzip after completion can
            // finish.
            Download(() => error != null || completed > 0, 2.1f);
            return server;
        }

        /// <summary>Error reported, the client's socket closed and its file released.</summary>
        void Failed(Socket server)
        {
            Assert.True(error != null && completed == 0);
            // Receive returning 0 means the client closed its side. A reset means it closed with
            // server bytes still unread. A timeout raises another error code and fails the check.
            try { Assert.Equal(0, server.Receive(new byte[1])); }
            catch (SocketException e) { Assert.Equal(SocketError.ConnectionReset, e.SocketErrorCode); }   // closed with bytes unread
            string zip = Path.Combine(DataPath, "mommygoose.linux.forest.zip");
            // Opening with FileShare.None throws if the client still holds the partial zip open,
            // so this proves the file was released.
            if (File.Exists(zip)) new FileStream(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void DownloadClientsTakeOnly200RepliesWithALengthAndReportEarlyEnds()
        {
            GameObject go = new GameObject("Downloader");
            DownloadManagerDefault client = go.AddComponent<DownloadManagerDefault>();
            DownloadManagerIOS ios = go.AddComponent<DownloadManagerIOS>();
            client.OnDownloadError += delegate (string e) { error = e; };
            ios.OnDownloadError += delegate (string e) { error = e; };
            client.OnDownloadCompleted += delegate { completed++; };
            ios.OnDownloadCompleted += delegate { completed++; };
            // The real forest zip from the asset server, so the 200 case completes and unzips.
            byte[] zip = AssetServer.AssetServer.BatchZip("/high/mommygoose.linux.forest.zip");
            // The same replies are served to both clients. The shared error and completed fields
            // are set by either client's events.
            foreach (System.Action<string> download in new System.Action<string>[] { client.DownloadLevel, ios.DownloadLevel })
            {
                // "404" in another header is no error; a 500 is one.
                Fetch(download, "HTTP/1.1 200 OK\r\nAge: 404\r\nContent-Length: " + zip.Length, zip);
                // completed counts events, so a value of 1 also shows the good reply fired
                // completion only once.
                Assert.True(error == null && completed == 1);
                // A 500 with a full 5-byte body still fails, so only a 200 status line is
                // accepted.
                Failed(Fetch(download, "HTTP/1.1 500 Internal Server Error\r\nContent-Length: 5", Encoding.ASCII.GetBytes("error")));
                // No Content-Length (chunked).
                Failed(Fetch(download, "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked", Encoding.ASCII.GetBytes("5\r\nhello\r\n0\r\n\r\n")));
                // The server ends before all bytes, by closing or by a reset.
                Failed(Fetch(download, "HTTP/1.1 200 OK\r\nContent-Length: 1000\r\n", null));
                // Content-Length 1000 but only 10 bytes before a normal close, which is reported
                // as an error.
                Failed(Fetch(download, "HTTP/1.1 200 OK\r\nContent-Length: 1000", new byte[10]));
                // Not passed to Failed because the server socket is already closed by the reset,
                // so the checks follow inline.
                Fetch(download, "HTTP/1.1 200 OK\r\nContent-Length: 1000", new byte[10], true);
                Assert.True(error != null && completed == 0);
                // Throws if the client kept the partial zip open after the reset.
                new FileStream(Path.Combine(DataPath, "mommygoose.linux.forest.zip"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            // Each client's 200 case unpacked level01scene into its own platform folder.
            Assert.True(File.Exists(Path.Combine(Bundles("iOS"), "level01scene")) && File.Exists(Path.Combine(Bundles(), "level01scene")));
            NoErrors();
        }

        [Fact]
        public void DownloadManagerAndroidFollowsTheJavaHelpersStatus()
        {
            const string helperClass = "com.cynotra.gilbert.libandroid.DownloadHelper";
            AndroidJavaClass helper = new AndroidJavaClass(helperClass);
            string asked = null;
            // Answers GetDataPath with the test's DataPath, so GetAppDataDir returns it below.
            AndroidJavaClass.SetCall(helperClass, "GetDataPath", delegate { return DataPath; });
            // Records the URL the manager asks the helper to fetch and returns nothing.
            AndroidJavaClass.SetCall(helperClass, "DownloadFile", delegate (object[] a) { asked = (string)a[0]; return null; });
            DownloadManagerAndroid android = new GameObject("Downloader").AddComponent<DownloadManagerAndroid>();
            int progress = -1, completed = 0;
            string error = null;
            android.OnDownloadStart += delegate { };
            android.OnDownloadProgress += delegate (int p) { progress = p; };
            android.OnDownloadError += delegate (string e) { error = e; };
            android.OnDownloadCompleted += delegate { completed++; };
            // One frame lets the manager set up before GetAppDataDir is read.
            EngineHost.Frame();
            Assert.Equal(DataPath, android.GetAppDataDir());

            const string url = "http://localhost/assets/app/high/mommygoose.android.forest.zip";
            android.DownloadLevel(url);
            Assert.Equal(url, asked);
            // Status 1 makes the manager report the helper's progressRate on the next frame, here
            // 40.
            helper.SetStatic("downloadStatus", 1);
            helper.SetStatic("progressRate", 40);
            EngineHost.Frame();
            Assert.Equal(40, progress);
            // Status 3 passes errorMessage to OnDownloadError.
            helper.SetStatic("downloadStatus", 3);
            helper.SetStatic("errorMessage", "no network");
            EngineHost.Frame();
            Assert.Equal("no network", error);
            helper.SetStatic("downloadStatus", 1);
            helper.SetStatic("progressRate", 60);
            EngineHost.Frame();
            // After an error, status 1 with rate 60 reports nothing, and the last progress stays
            // 40 until DownloadLevel is called again.
            Assert.Equal(40, progress);

            // A new DownloadLevel resumes polling. The zip is written by hand where the helper
            // would leave it, and status 2 makes the manager unzip into the Android folder, delete
            // the zip and report completion once.
            android.DownloadLevel(url);
            string zip = Path.Combine(DataPath, "mommygoose.android.forest.zip");
            File.WriteAllBytes(zip, AssetServer.AssetServer.BatchZip("/high/mommygoose.android.forest.zip"));
            helper.SetStatic("downloadStatus", 2);
            EngineHost.Step(0.1f);
            Assert.Equal(1, completed);
            Assert.True(File.Exists(Path.Combine(Bundles("Android"), "level06scene")));
            Assert.False(File.Exists(zip));
            NoErrors();
        }

        [Fact]
        public void DownloadScreenEnablesAndShowsTheBanner()
        {
            // Clears AdMob's private static instance, so GetInstance builds a new one for this
            // scene and not one left by an earlier test.
            typeof(AdMob).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EngineHost.OpenScene("DownloadScreen");
            EngineHost.Frame();
            GoogleMobileAds.Android.AndroidBannerClient banner = (GoogleMobileAds.Android.AndroidBannerClient)AdMob.GetInstance().BannerClient;
            // Opening DownloadScreen and running one frame are enough for the banner to be
            // created, loaded and shown.
            Assert.True(banner.IsCreated && banner.IsLoaded && banner.IsShown);
        }
    }
}
