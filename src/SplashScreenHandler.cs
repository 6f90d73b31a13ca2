/*
 * Runs the start-up sequence. It clears the asset cache once per install, hands the loading screen
 * to SceneManager and adds SceneManagerInit. After three real-time seconds it removes the splash
 * and opens either the storyboard or the main screen.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenHandler : MonoBehaviour {
	
	public GameObject splashScreen;
	public GameObject loadingScreen;

	public IEnumerator HideSplashScreenForRealSeconds (float delay) {
		
		float start = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < start + delay) {			
			yield return null;
		}
		
		Destroy (splashScreen);

		if (loadingScreen){
			loadingScreen.SetActive(true);
		}
		
		
		// A missing key reads as 0, so the storyboard appears until a non-zero value is stored.
		if (PlayerPrefs.GetInt("storyboard.hide") == 0){
			yield return Application.LoadLevelAsync ("StoryBoard");
		}else {
			LoadSceneLoader ();
		}
	}

	IEnumerator Start()
	{	


		if (PlayerPrefs.GetInt("mommygoose.clearcache_on_install") == 0){
			//Clear all cache
			Caching.CleanCache();
			PlayerPrefs.SetInt("mommygoose.clearcache_on_install", 1);
			DebugHelpers.Log("Cached cleared");
		}

		SceneManager.loadingScreen = loadingScreen;
		// Added here so that its Start runs and sets the instance that bundle loads depend on.
		gameObject.AddComponent<SceneManagerInit>();

		yield return StartCoroutine(HideSplashScreenForRealSeconds(3f));
	}
	
	public void LoadSceneLoader () {
		
		DebugHelpers.Log ("Loading scene loader...");
		
		SceneManager.ShowLoadingScreen ();
		
		StartCoroutine (SceneManager.LoadScene ("MainScreen"));
	}
}
