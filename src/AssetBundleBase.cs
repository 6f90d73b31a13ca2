/*
 * Runs the screen that downloads content before loading a level. A static table maps each scene to
 * its asset path and bundle group. AssetBundleLoader adds a DownloadManager to its own GameObject,
 * subscribes to its events, and asks it to load the level named in PlayerPrefs once the manager
 * reports it has started. Progress, completion and error callbacks then update the progress text
 * and switch between the downloading and retry indicators. A retry sends the last requested level
 * through the same LoadLevel path again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public abstract class AssetBundleBase : MonoBehaviour 
{
    public static int bundleVersion = 1;
	/// <summary>
	/// The '/high/' path segment is what DownloadManagerBase replaces with '/low/' on screens under
	/// 600 pixels in either dimension.
	/// </summary>
	[HideInInspector]
	public static string bundleHost = "http://downloads.example/assets/app/high/";
	
	// 0=scene name 1=scene path 2=bundle name
	 public static string[][] sceneLevels = new string[][] 	{ 
		new string[] { "MainScreen" 	, "Assets/MainScreen.unity" 	, "batch01"},
		new string[] { "Level01" 		, "Assets/Levels/Level01.unity" , "batch01"},
		new string[] { "Level02" 		, "Assets/Levels/Level02.unity" , "batch01"},
		new string[] { "Level03" 		, "Assets/Levels/Level03.unity" , "batch01"},
		new string[] { "Level04" 		, "Assets/Levels/Level04.unity" , "batch02"},
		new string[] { "Level05" 		, "Assets/Levels/Level05.unity" , "batch02"},
		new string[] { "Level06" 		, "Assets/Levels/Level06.unity" , "batch02"},
		new string[] { "Level07" 		, "Assets/Levels/Level07.unity" , "batch02"},
		new string[] { "Level08" 		, "Assets/Levels/Level08.unity" , "batch03"},
		new string[] { "Level09" 		, "Assets/Levels/Level09.unity" , "batch03"},
		new string[] { "Level10" 		, "Assets/Levels/Level10.unity" , "batch03"},
		new string[] { "Level11" 		, "Assets/Levels/Level11.unity" , "batch04"},
		new string[] { "Level12" 		, "Assets/Levels/Level12.unity" , "batch04"},
		new string[] { "Level13" 		, "Assets/Levels/Level13.unity" , "batch04"}
	};
	
	/// <summary>
	/// Returns the rows that match levelName in one of three ways. The scene name matches
	/// case-insensitively. The bundle column is compared with the lowercased argument, so 'BATCH02'
	/// yields the four rows Level04 to Level07. The word 'all', in any case, yields every row. An
	/// unmatched name gives an empty array. levelName must not be null, because it is lowercased
	/// before any comparison.
	/// </summary>
	public string[][] ValidateLoadLevels(string levelName)
	{
		List<string[]> levelsChecked = new List<string[]>();
		foreach(string[] tempLevel in sceneLevels)
		{
			if (tempLevel[0].ToLower().Equals(levelName.ToLower()) || tempLevel[2].Equals(levelName.ToLower()) || levelName.ToLower().Equals("all")) 
			{
				levelsChecked.Add(tempLevel);
			}
		}
		
		return levelsChecked.ToArray();
	}
	
} // class

/// <summary>
/// Asset bundle loader.
/// Download the asset bundle files from the bundle host
/// and load the requested scene.
/// </summary>
public class AssetBundleLoader : AssetBundleBase {
	
	/// <summary>
	/// These UI objects are optional. Each handler tests them with Unity's implicit bool check, so
	/// leaving one unassigned only skips that UI update.
	/// </summary>
	public GameObject failedRetryIndicator;
	public GameObject downloadingIndicator;
	public Text progressText;
	
	private DownloadManager assetManager;
	private bool isLoadingInitiated;
	/// <summary>
	/// Holds the last requested level so RetryLoad can repeat it after a download or load error.
	/// </summary>
	private string levelToLoad;
	
	public event LoadAssetsEvent OnLoadSuccess;
	public event LoadAssetsEvent OnLoadFailed;
	public delegate void LoadAssetsEvent(string levelName);
	
	private bool enabled = true;
	
	/// <summary>
	/// The handlers are attached right after AddComponent, before the new component's own Start
	/// runs and raises OnManagerStart. Attaching them any later would miss that event, and no level
	/// would be requested.
	/// </summary>
	void Start()
	{
		SceneManager.HideLoadingScreen();
		assetManager = gameObject.AddComponent<DownloadManager>();
		assetManager.OnManagerStart += new DownloadManager.OnManagerEvent(OnManagerStart);
		assetManager.OnDownloadStart += new DownloadManager.OnDownloadEvent(OnDownloadStart);
		assetManager.OnDownloadProgress += new DownloadManager.OnDownloadProgressEvent(OnDownloadProgress);
		assetManager.OnDownloadCompleted += new DownloadManager.OnDownloadEvent(OnDownloadCompleted);
		assetManager.OnDownloadError += new DownloadManager.OnDownloadErrorEvent(OnDownloadError);
		assetManager.OnLoadStart += new DownloadManager.OnLoadEvent(OnLoadStart);
		assetManager.OnLoadError += new DownloadManager.OnLoadErrorEvent(OnLoadError);
		
		AdMob.GetInstance().EnableAdsAndShow();
	}
	
	public void OnManagerStart()
	{
		Debug.Log("On manager start");
		LoadLevel(PlayerPrefs.GetString("mommygoose.downloadlevel"));
	}
	
	/// <summary>
	/// Turns a percentage into the status line. The value is floored, capped at 100, and applied to
	/// the expected size that DownloadManager.LoadLevel stored. For a 35 MB batch at 50 percent, 35
	/// * 0.5 = 17.5, which Convert.ToInt32 rounds to the even 18, giving '18mb/35mb (50%)'.
	/// </summary>
	private void ShowProgressStatus(float progress)
	{
		int intProgress = Mathf.FloorToInt(progress);
		DebugHelpers.Log("Download Progress: " + intProgress);
		if (intProgress > 100)
		{
			intProgress = 100;
		}
		if (progressText)
		{
			float totalSize = PlayerPrefs.GetFloat("mommygoose.download_size");
			int downloadedSize = Convert.ToInt32(totalSize*(intProgress/100f));
			progressText.text = "Downloading additional assets..." + downloadedSize + "mb/" + totalSize + "mb (" + intProgress + "%)";
		}
	}
	
	public void LoadLevel(string levelName)
	{
		levelToLoad = levelName;
		
		assetManager.LoadLevel(levelName);
	}
	
	/// <summary>
	/// Reverses the error state set by OnDownloadError or OnLoadError and requests levelToLoad
	/// again. A name must already have been stored by an earlier LoadLevel call.
	/// </summary>
	public void RetryLoad()
	{
		if (failedRetryIndicator)
		{
			failedRetryIndicator.SetActive(false);
		}
		if (downloadingIndicator)
		{
			downloadingIndicator.SetActive(true);
		}
		LoadLevel(levelToLoad);
	}
	

	public void OnDownloadStart()
	{
		DebugHelpers.Log("Downloading started...\n");
	}
	
	/// <summary>
	/// A progress report means a download is running again, so any retry indicator left visible by
	/// an earlier error is hidden first.
	/// </summary>
	public void OnDownloadProgress(int progress)
	{
		DebugHelpers.Log("Download progress: " + progress + "%");
		if(this.failedRetryIndicator != null)
		{
			if(this.failedRetryIndicator.gameObject.activeSelf == true)
			{
				this.failedRetryIndicator.SetActive(false);
			}
		}
		
		ShowProgressStatus(progress);
	}
	
	/// <summary>
	/// Only hides the indicator; DownloadManager starts the scene load itself once every batch has
	/// finished.
	/// </summary>
	public void OnDownloadCompleted()
	{
		this.isLoadingInitiated = false;
		
		DebugHelpers.Log("Download completed...\n");
		if (downloadingIndicator)
		{
			downloadingIndicator.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Replaces the downloading indicator with the retry indicator so the user can trigger
	/// RetryLoad; OnLoadError does the same for load failures.
	/// </summary>
	public void OnDownloadError(String error)
	{
		DebugHelpers.Log("Downloadi error: \n" + error);
		try 
		{
			if (downloadingIndicator)
			{
				downloadingIndicator.gameObject.SetActive(false);
			}
			if (failedRetryIndicator)
			{
				failedRetryIndicator.SetActive(true);
			}
		} 
		catch (NullReferenceException){}
	}
	
	public void OnLoadStart()
	{
		DebugHelpers.Log("Loading started...\n");
		if (downloadingIndicator)
		{
			downloadingIndicator.gameObject.SetActive(false);
		}
	}
	
	public void OnLoadError(string error)
	{
		DebugHelpers.Log("Loading error: \n" + error);
		try 
		{
			if (downloadingIndicator)
			{
				downloadingIndicator.gameObject.SetActive(false);
			}
			if (failedRetryIndicator)
			{
				failedRetryIndicator.SetActive(true);
			}
		} 
		catch (NullReferenceException){}
	}
}
