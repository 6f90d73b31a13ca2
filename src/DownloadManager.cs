/*
 * Decides whether a level's content batch must be fetched before its scene loads, and relays
 * events from a DownloadManagerDefault it creates on the same GameObject. LoadLevel checks a
 * per-batch PlayerPrefs flag. A flagged batch goes straight to SceneManager.LoadScene; otherwise
 * the expected size is saved and a one-entry batch list is downloaded. Each completed batch sets
 * its flag, and the next entry is either downloaded or skipped if already flagged. After the last
 * entry the shared batch state is reset and the scene is loaded. Progress passed upward is
 * averaged over the entries in the list.
 */
using System;
using System.IO;
using UnityEngine;
using AssetBundles;

public class DownloadManager : DownloadManagerBase
{
    private DownloadManagerDefault downloadManager;

	private bool isLoadingInitiated;
	private bool isLoadError;
    private string batchNameToLoad;
    private string  levelNameToLoad;
	private string bundleNameToLoad;
    
    /// <summary>
    /// Batch state shared by BatchDownload and the completion handler. batchLevelIndex points at
    /// the entry being downloaded, and batchLevelsProgress holds one percentage per entry.
    /// </summary>
    private string[] batchLevels;
    private int[] batchLevelsProgress;
    private bool isBatchDownload;
    private int batchDownloadProgress;
    private int batchLevelIndex;
    
    private bool isForestBundleLoaded;
    private bool isWinterBundleLoaded;
    
    private AssetBundle mainAssetBundle;
    private AssetBundle forestAssetBundle;
    private AssetBundle winterAssetBundle;
    
    private int bundleVersion = 1;
    
    public event OnManagerEvent OnManagerStart;
    public event OnDownloadEvent OnDownloadStart;
    public event OnDownloadEvent OnDownloadCompleted;
    public event OnDownloadProgressEvent OnDownloadProgress;
	public event OnDownloadErrorEvent OnDownloadError;
	public event OnLoadEvent OnLoadStart;
    public event OnLoadErrorEvent OnLoadError;

    public delegate void OnManagerEvent();
    public delegate void OnDownloadEvent();
	public delegate void OnDownloadProgressEvent(int progress);
	public delegate void OnDownloadErrorEvent(String error);
    public delegate void OnLoadEvent();
    public delegate void OnLoadErrorEvent(String error);
	
	/// <summary>
	/// Creates the platform-named folder under persistentDataPath that DownloadManagerDefault
	/// unzips into, and quits the app if it cannot be created. OnManagerStart is raised last, so
	/// listeners hear of it only after the downloader and folder are ready.
	/// </summary>
	void Start()
	{
        downloadManager = gameObject.AddComponent<DownloadManagerDefault>();
		if (downloadManager)
		{
			downloadManager.OnDownloadStart += new DownloadManagerDefault.OnDownloadEvent(DownloadManager_OnDownloadStart);
			downloadManager.OnDownloadProgress += new DownloadManagerDefault.OnDownloadProgressEvent(DownloadManager_OnDownloadProgress);
			downloadManager.OnDownloadCompleted += new DownloadManagerDefault.OnDownloadEvent(DownloadManager_OnDownloadCompleted);
			downloadManager.OnDownloadError += new DownloadManagerDefault.OnDownloadErrorEvent(DownloadManager_OnDownloadError);
		}


        try 
        {
            if (!Directory.Exists(Application.persistentDataPath + "/" + Utility.GetPlatformName()))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + Utility.GetPlatformName());
            }
        }
        catch (IOException e)
        {
            DebugHelpers.Log(e.Message);
            Application.Quit();
        }

        // Invoking an event with no subscribers throws NullReferenceException, which this and
        // every similar empty catch in these classes absorbs. The same catch also hides one thrown
        // inside a handler.
        try 
        {
            OnManagerStart();
        } 
        catch (NullReferenceException){}
	}
	
	/// <summary>
	/// When both flags are set, both are cleared first so the retry is issued only once. Then the
	/// batch for levelNameToLoad is requested again.
	/// </summary>
	void Update()
	{
		if (isLoadingInitiated && isLoadError)
		{
            isLoadingInitiated = false;
			isLoadError = false;

            string batchName = GetLevelBatchName(levelNameToLoad);
            downloadManager.DownloadLevel(GetBatchDownloadUrl(batchName));
		}
	}

    
    /// <summary>
    /// The flag key is the batch name plus '.isDownloaded_R2', which
    /// DownloadManager_OnDownloadCompleted writes. Any batch other than 'forest' leads to a
    /// 'winter' download, so Level09 fetches winter and MainScreen fetches forest.
    /// </summary>
    public void LoadLevel(string levelName)
    {
        levelNameToLoad = levelName;
        batchNameToLoad = GetLevelBatchName(levelName);
        bundleNameToLoad = GetLevelBundleName(levelName);

        if (PlayerPrefs.GetInt(batchNameToLoad + ".isDownloaded_R2") == 1)
        {
            StartCoroutine(SceneManager.LoadScene(levelNameToLoad));
        } 
        else
        {
            PlayerPrefs.SetFloat("mommygoose.download_size", GetDownloadSize(batchNameToLoad));
            if (batchNameToLoad.Equals("forest"))
            {
                BatchDownload(new string[] { "forest" });
            }
            else
            {
                BatchDownload(new string[] { "winter" });
            }
        }
    }

    /// <summary>
    /// Starts at batchLevelIndex, which the completion handler resets to 0 after the last entry.
    /// The list length sets how many entries are averaged into the reported progress.
    /// </summary>
    public void BatchDownload(string[] batchNames)
    {
        isBatchDownload = true;
        batchLevels = batchNames;
        batchLevelsProgress = new int[batchLevels.Length];
        batchLevelsProgress[batchLevelIndex] = 0;

        string batchName = batchLevels[batchLevelIndex];
        if (downloadManager)
        {
            downloadManager.DownloadLevel(GetBatchDownloadUrl(batchName));
        }
    }

    /// <summary>
    /// Keeps the screen awake for the whole download; completion restores the system setting.
    /// Within a batch list, only the first download's start is passed on.
    /// </summary>
    public void DownloadManager_OnDownloadStart()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (isBatchDownload && batchLevelIndex > 0) return;
        try 
        {
            OnDownloadStart();
        } 
        catch (NullReferenceException){}
    }

    /// <summary>
    /// Returns the integer mean of the per-entry percentages. With two entries at 100 and 40, the
    /// result is 140 / 2 = 70; entries not yet started count as 0.
    /// </summary>
    int GetBatchDownloadProgress()
    {
        int sumProgress = 0;
        for (int i=0; i < batchLevelsProgress.Length; i++)
        {
            sumProgress += batchLevelsProgress[i];
        }
        return sumProgress/batchLevels.Length;
    }
    
    public void DownloadManager_OnDownloadProgress(int progress)
    {
        if (isBatchDownload)
        {
            batchLevelsProgress[batchLevelIndex] = progress;
            try 
            {
                OnDownloadProgress(GetBatchDownloadProgress());
            } 
            catch (NullReferenceException){}
        }
        else
        {
            try 
            {
                OnDownloadProgress(progress);
            } 
            catch (NullReferenceException){}
        }        
    }

    /// <summary>
    /// A later entry that is already flagged is handled by reporting 100 and calling this method
    /// again. That call marks the entry, advances the index and continues, so a run of flagged
    /// entries is walked by recursion without downloading anything.
    /// </summary>
    public void DownloadManager_OnDownloadCompleted()
    {
        if (isBatchDownload)
        {
            PlayerPrefs.SetInt(batchLevels[batchLevelIndex] + ".isDownloaded_R2", 1);

            batchLevelIndex++;
            if (batchLevelIndex < batchLevels.Length)
            {
                string batchName = batchLevels[batchLevelIndex];
                if (PlayerPrefs.GetInt(batchName + ".isDownloaded_R2") == 1)
                {
                    DownloadManager_OnDownloadProgress(100);
                    DownloadManager_OnDownloadCompleted();
                }
                else
                {
                    downloadManager.DownloadLevel(GetBatchDownloadUrl(batchName));
                }
            }
            else
            {
                // Resetting the index matters because BatchDownload reads it as the starting
                // position of the next list.
                batchDownloadProgress = 0;
                batchLevelIndex = 0;
                isBatchDownload = false;

                try 
                {
                    OnDownloadCompleted();
                } 
                catch (NullReferenceException){}
                StartCoroutine(SceneManager.LoadScene(levelNameToLoad));
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }
        else
        {
            try 
            {
                OnDownloadCompleted();
            } 
            catch (NullReferenceException){}
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    } 
    
	public void DownloadManager_OnDownloadError(String error)
	{
		try 
		{
			OnDownloadError(error);
		} 
		catch (NullReferenceException){}
	}

} // class
