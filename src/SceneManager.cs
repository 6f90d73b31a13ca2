/*
 * Loads game scenes through coroutines, which callers must run with StartCoroutine. With bundle
 * loading on, a level whose batch is marked as downloaded in PlayerPrefs loads from its asset
 * bundle, after a one-time setup of the bundle manager through SceneManagerInit. Otherwise the
 * level name is saved to PlayerPrefs and the download screen loads instead. The shared loading
 * screen is shown before each load, and the last level requested through LoadLevel is kept for
 * retries.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using Soomla.Store;


public class SceneManager : MonoBehaviour 
{	
	/// <summary>
	/// Chooses loading from asset bundles over loading scenes built into the player.
	/// </summary>
	static private bool useBundleManager = true;
	
	/// <summary>
	/// Assigned from outside and may be null, in which case showing or hiding it does nothing.
	/// </summary>
	public static GameObject loadingScreen;
	
	public static IEnumerator DownloadScene (string levelName)
    {
        // Saves the requested level under the same key the load methods use, then switches to the
        // download screen. This path does not show the loading screen.
        PlayerPrefs.SetString ("mommygoose.downloadlevel", levelName);
        AsyncOperation async = Application.LoadLevelAsync ("DownloadScreen");
        yield return async;
    }
	
	public static IEnumerator LoadScene (string levelName)
	{		
		ShowLoadingScreen ();
		
		if (useBundleManager) {
			
			// Only a stored value of exactly 1 counts as downloaded. A missing key reads as 0, so
			// a level that was never downloaded goes to the download screen.
			if (PlayerPrefs.GetInt (DownloadManagerBase.GetLevelBatchName (levelName) + ".isDownloaded_R2") == 1) {
				if (!isAssetPathInit) {
					// Runs the bundle manager setup once and waits for it to finish.
					// SceneManagerInit must already have started, because GetInstance returns null
					// before its Start runs.
					yield return SceneManagerInit.GetInstance().StartCoroutine (SceneManagerInit.GetInstance().Initialize ());
					isAssetPathInit = true;
				}
				
				string bundleName = DownloadManagerBase.GetLevelBundleName (levelName);
				// Passing false replaces the current scene instead of adding to it.
				AssetBundleLoadOperation async = AssetBundleManager.LoadLevelAsync (bundleName, levelName, false);
				yield return async;
			} else {
                PlayerPrefs.SetString ("mommygoose.downloadlevel", levelName);
                AsyncOperation async = Application.LoadLevelAsync ("DownloadScreen");
                yield return async;
			}
		}
		else 
		{
			AsyncOperation async = Application.LoadLevelAsync (levelName);
			yield return async;
		}		
	}
	
	public static IEnumerator LoadScene (string levelName, bool additive)
	{		
		ShowLoadingScreen ();
		
		if (useBundleManager) {			
			if (PlayerPrefs.GetInt (DownloadManagerBase.GetLevelBatchName (levelName) + ".isDownloaded_R2") == 1) {				
				if (!isAssetPathInit) {
					yield return SceneManagerInit.GetInstance().StartCoroutine (SceneManagerInit.GetInstance().Initialize ());
					isAssetPathInit = true;					
				}				
				
				string bundleName = DownloadManagerBase.GetLevelBundleName (levelName);
				// Passes the caller's additive flag through to the bundle load.
				AssetBundleLoadOperation async = AssetBundleManager.LoadLevelAsync (bundleName, levelName, additive);
				yield return async;		
			} else {
				PlayerPrefs.SetString ("mommygoose.downloadlevel", levelName);
				AsyncOperation async = Application.LoadLevelAsync ("DownloadScreen");
				yield return async;
			}			
		} else {			
			AsyncOperation async = Application.LoadLevelAdditiveAsync (levelName);
			yield return async;			
		}		
	}
	
	static private string lastGameLevel;
	
	public static IEnumerator LoadLevel (string levelName)
	{		
		// Recorded before loading, so a retry targets this level even when the load ends on the
		// download screen.
		lastGameLevel = levelName;
		
		ShowLoadingScreen ();
		
		if (useBundleManager) {
			
			if (PlayerPrefs.GetInt (DownloadManagerBase.GetLevelBatchName (levelName) + ".isDownloaded_R2") == 1) {
					
				if (!isAssetPathInit) {
					yield return SceneManagerInit.GetInstance().StartCoroutine (SceneManagerInit.GetInstance().Initialize ());
					isAssetPathInit = true;
				}
			
				string bundleName = DownloadManagerBase.GetLevelBundleName (levelName);				
				AssetBundleLoadOperation async = AssetBundleManager.LoadLevelAsync (bundleName, levelName, false);				
				yield return async;		
			}
			else { 
                PlayerPrefs.SetString ("mommygoose.downloadlevel", levelName);
                AsyncOperation async = Application.LoadLevelAsync ("DownloadScreen");
                yield return async;
			}
		}
		else 
		{
			AsyncOperation async = Application.LoadLevelAsync (levelName);
			yield return async;
		}
	}
	
	public static IEnumerator RetryLastGameLevel ()
	{
		// Returns a new LoadLevel enumerator. lastGameLevel stays null until LoadLevel has run
		// once.
		return LoadLevel (lastGameLevel);
	}
	
	public static void ShowLoadingScreen ()
	{
		// Unity's bool test on a GameObject is false when it is null or destroyed.
		if (loadingScreen) {
			loadingScreen.SetActive (true);
		}		
	}
	
	public static void HideLoadingScreen ()
	{
		if (loadingScreen) {
			loadingScreen.SetActive (false);
		}		
	}
	
	private static bool isAssetPathInit = false;
}
