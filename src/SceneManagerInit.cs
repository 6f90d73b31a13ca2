/*
 * Prepares local asset-bundle loading. Start ensures that a platform-named folder exists under the
 * persistent data path and registers this component as the singleton. Initialize points the bundle
 * manager at that path and waits for its setup request.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using AssetBundles;
using Soomla.Store;


public class SceneManagerInit : MonoBehaviour {
	
	private static SceneManagerInit instance;
		
	private void Start ()
	{		
		try {
			string path = Application.persistentDataPath + "/" + Utility.GetPlatformName ();
			if (!Directory.Exists (path)) {
				Directory.CreateDirectory (path);
			}
		} catch (IOException ex) {
			DebugHelpers.Log (ex.Message);
		}
		instance = this;
	}
	
	public IEnumerator Initialize() 
	{
		AssetBundleManager.SetSourceAssetBundleURL ("file://" + Application.persistentDataPath + "/");
		var request = AssetBundleManager.Initialize ();
		// A null request means there is nothing to wait for.
		if (request != null)
			yield return StartCoroutine (request);
	}
	
	public static SceneManagerInit GetInstance ()
	{
		return instance;
	}
}
