/*
 * Hands the Android transfer to a Java helper class through Unity's Java bridge and watches it
 * from Update. Start registers the current activity with the helper and reads its data and cache
 * directories. DownloadLevel raises the start event, records the expected local zip path and asks
 * the helper to fetch the URL. While a download is active, each frame reads the helper's static
 * status field and forwards progress. On completion the zip is extracted into the data directory's
 * Android folder and deleted, and then the completion event fires.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class DownloadManagerAndroid : MonoBehaviour
{
	private AndroidJavaClass unityPlayer;
	private AndroidJavaClass downloadHelper;

	private bool isDownloadInitiated;
	private string destinationFile;
	private string appDataDir = string.Empty;
    private string appCacheDir = string.Empty;
	
	public event OnDownloadEvent OnDownloadStart;
	public event OnDownloadEvent OnDownloadCompleted;
	public event OnDownloadProgressEvent OnDownloadProgress;
	public event OnDownloadErrorEvent OnDownloadError;
	
	public delegate void OnDownloadEvent();
	public delegate void OnDownloadProgressEvent(int progress);
	public delegate void OnDownloadErrorEvent(String error);
	
	void Start()
	{
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		downloadHelper = new AndroidJavaClass("com.cynotra.gilbert.libandroid.DownloadHelper");
		downloadHelper.CallStatic("StartHelper", unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"));
		
		appDataDir = downloadHelper.CallStatic<string>("GetDataPath");
        appCacheDir = downloadHelper.CallStatic<string>("GetCacheDir");
	}

    /// <summary>
    /// Everything here runs before the single yield, so StartCoroutine performs the unzip, the
    /// delete and the completion event synchronously within the calling Update.
    /// </summary>
    private IEnumerator TriggerOnDownloadCompleted()
    {
        ZipUtil.Unzip(destinationFile, appDataDir + "/Android");
        File.Delete(destinationFile);

		try 
		{
			OnDownloadCompleted();
		} 
		catch (NullReferenceException){}
        yield return null;
    }


    /// <summary>
    /// Polling is gated on isDownloadInitiated, which completion or error clears so each outcome is
    /// reported only once. While the status is 1, the helper's progressRate is re-sent every frame.
    /// </summary>
    void Update()
	{
		if (isDownloadInitiated)
		{
			int downloadStatus = downloadHelper.GetStatic<int>("downloadStatus");
			if (downloadStatus == 2) //COMPLETED
			{
				isDownloadInitiated = false;

                try 
                {
                    StartCoroutine(TriggerOnDownloadCompleted());
                } 
                catch (NullReferenceException){}
			} 
			else if (downloadStatus == 3) //ERROR
			{
				isDownloadInitiated = false;
				
				try 
				{
					OnDownloadError(downloadHelper.GetStatic<string>("errorMessage"));
				} 
				catch (NullReferenceException){}
			}
			else if (downloadStatus == 1) //DOWNLOADING
			{
                try 
                {
                    OnDownloadProgress(downloadHelper.GetStatic<int>("progressRate"));
                } 
                catch (NullReferenceException){}
			}
		}
	}

    
    public string GetAppDataDir()
    {
        return appDataDir;
    }

    public string GetAppCacheDir()
    {
        return appCacheDir;
    }

    /// <summary>
    /// The flag is set before the start event, so polling begins on the next frame. destinationFile
    /// takes the last URL segment with spaces encoded, so 'a b.zip' becomes 'a%20b.zip', while the
    /// helper receives the URL unchanged.
    /// </summary>
    public void DownloadLevel(string urlLevelFile)
    {
        isDownloadInitiated = true;
        
        try 
        {
            OnDownloadStart();
        } 
        catch (NullReferenceException){}

        destinationFile = appDataDir + "/" + Path.GetFileName(urlLevelFile.Replace(" ", "%20"));		
        DebugHelpers.Log(destinationFile);

        downloadHelper.CallStatic<string>("DownloadFile", urlLevelFile);
    }

    public void DeleteFile(string levelFile)
    {
        downloadHelper.CallStatic("DeleteFile", levelFile);
    }

}
