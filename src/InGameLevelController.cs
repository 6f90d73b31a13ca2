/*
 * Runs one playable level. At Start it picks the forest or winter world from levelIndex, takes
 * that level's six scores and hides the level scenes. It then starts loading the GameScreen scene,
 * and FixedUpdate keeps searching until SetInGameUiHandler can wire the UI handler's events to the
 * score, power-up and flow methods here. Tapping play positions and shows the scenes, starts the
 * player and the level, and plays music. Reaching the egg target stops the scene looper and places
 * the finish line. TriggerLevelComplete turns remaining lives and elapsed time into one to three
 * stars and hands them to the UI, while retry or exit unhooks every event.
 */
using System.Linq;
using UnityEngine;
using System;
using Soomla.Levelup;

public class InGameLevelController : MonoBehaviour {


	// Private variables
	private World levelWorld;
	private Level levelLevel;
	/// <summary>
	/// Score objects taken by position from the level's Scores in Start; the getters and setters
	/// below work on their temporary values.
	/// </summary>
	private Score coinScore;
	private Score gemScore;
	private Score eggScore;
	private Score timeScore;
	private Score starScore;
	private Score lifeScore;
	/// <summary>
	/// Set once SetInGameUiHandler has run, which ends FixedUpdate's search and lets Start show the
	/// start menu directly.
	/// </summary>
	private bool isGameUIHandlerInit;
	private InGameUIHandler gameUIHandler;
	/// <summary>
	/// Lives given to the UI at setup, and the divisor of the life share in the star formula.
	/// </summary>
	private int initialLife = 3;
	private PlayerControllerScript targetPlayer;
	/// <summary>
	/// Set in OnTapPlay and read through IsGameStarted.
	/// </summary>
	private bool isGameStarted;


	// Public variable
	public GameObject levelScenes;
	/// <summary>
	/// Time target in the star formula: a time score at or below this value earns the full time
	/// share.
	/// </summary>
	public int minimumTime = 180;
	/// <summary>
	/// One-based level number: 1 to 7 use the forest world, 8 and up the winter world, and 1 to 13
	/// each select an egg mission count.
	/// </summary>
	public int levelIndex = 1;
	public bool caveLevel;
	public bool isFinalLevel;
	public PowerUpHandler gooseShield;
	public PowerUpHandler eggGuideHandler;
	public AudioClip backgroundMusic;
	public GameObject creditInfos;

	/// <summary>
	/// Child of levelScenes named EndScene, hidden in Start and placed by ShowFinishLine.
	/// </summary>
	private GameObject endScene;
	private SeamlessLooperScript sceneLooper;

	// Game Status
	public enum StatusType_T
	{
		START = 0,
		PAUSE,
		GAMEOVER
	}


	// Setter methods
	public void SetInGameUiHandler(InGameUIHandler handler)
	{
		// Every subscription made here is undone in RemoveCallbacks, so a new event must be added
		// in both places.
		this.gameUIHandler = handler;
		this.gameUIHandler.GetEggMissionCount += new InGameUIHandler.GetMissionInfo(this.GetEggMissionCount);
		this.gameUIHandler.OnTapPlay += new InGameUIHandler.InGameUIEvent(this.OnTapPlay);
		this.gameUIHandler.OnStartGame += new InGameUIHandler.InGameUIEvent(this.OnStartGame);
		this.gameUIHandler.OnRetryGame += new InGameUIHandler.InGameUIEvent(this.OnRetryGame);
		this.gameUIHandler.OnExitGame += new InGameUIHandler.InGameUIEvent(this.OnExitGame);
		this.gameUIHandler.GetCoinScore += new InGameUIHandler.GetScoreEvent(this.GetCoinScore);
		this.gameUIHandler.GetGemScore += new InGameUIHandler.GetScoreEvent(this.GetGemScore);
		this.gameUIHandler.GetEggScore += new InGameUIHandler.GetScoreEvent(this.GetEggScore);
		this.gameUIHandler.GetLifeScore += new InGameUIHandler.GetScoreEvent(this.GetLifeScore);
		this.gameUIHandler.AddCoinScore += new InGameUIHandler.SetScoreEvent(this.AddCoinScore);
		this.gameUIHandler.AddGemScore += new InGameUIHandler.SetScoreEvent(this.AddGemScore);
		this.gameUIHandler.SetEggScore += new InGameUIHandler.SetScoreEvent(this.SetEggScore);
		this.gameUIHandler.AddEggScore += new InGameUIHandler.SetScoreEvent(this.AddEggScore);
		this.gameUIHandler.SetTimeScore += new InGameUIHandler.SetScoreEvent(this.SetTimeScore);
		this.gameUIHandler.SetLifeScore += new InGameUIHandler.SetScoreEvent(this.SetLifeScore);
		this.gameUIHandler.AddLifeScore += new InGameUIHandler.SetScoreEvent(this.AddLifeScore);
		this.gameUIHandler.DecLifeScore += new InGameUIHandler.SetScoreEvent(this.DecLifeScore);
		this.gameUIHandler.OnUseShield += new InGameUIHandler.UseInventoryItemEvent(this.OnUseShield);
		this.gameUIHandler.OnUseRadar += new InGameUIHandler.UseInventoryItemEvent(this.OnUseRadar);
		this.gameUIHandler.IsShieldActive += new InGameUIHandler.UseInventoryItemEvent(this.IsShieldActive);
		this.gameUIHandler.IsRadarActive += new InGameUIHandler.UseInventoryItemEvent(this.IsRadarActive);
		this.gameUIHandler.OnShowCredits += new InGameUIHandler.InGameUIEvent(this.OnShowCredits);
		// Seeds the UI with the starting lives and no eggs before the start menu is shown.
		this.gameUIHandler.SetLife(this.initialLife);
		this.gameUIHandler.SetEggs(0);
		this.gameUIHandler.OnTestTriggerComplete += new InGameUIHandler.InGameUIEvent(this.OnTestTriggerComplete);
		this.gameUIHandler.ShowStartMenu();
		this.isGameUIHandlerInit = true;
	}

	// Use this for initialization
	void FindAndSetGameUIHandler() {
		// Returns early once wired, so the handler is never subscribed twice.
		if (isGameUIHandlerInit) {
			return;
		}

		DebugHelpers.Log ("In Game UI initialized.");
		// Looks the handler up by object name; while no object has that name this returns and the
		// next physics step tries again.
		GameObject menuHandler = GameObject.Find ("InGameUIHandler");

		if (menuHandler != null) {
			SetInGameUiHandler(menuHandler.GetComponent<InGameUIHandler> ());
		}
	}

	/// <summary>
	/// Maps levelIndex to that level's required egg count; any index outside 1 to 13 keeps the
	/// default of 2.
	/// </summary>
	private int GetLevelEggMissionCount() {
		int missionCount = 2;

		if (levelIndex == 1) {
			missionCount = LevelUpInit.LEVEL_01_DESIRED_EGGS;
		}else if (levelIndex == 2) {
			missionCount = LevelUpInit.LEVEL_02_DESIRED_EGGS;
		}else if (levelIndex == 3) {
			missionCount = LevelUpInit.LEVEL_03_DESIRED_EGGS;
		}else if (levelIndex == 4) {
			missionCount = LevelUpInit.LEVEL_04_DESIRED_EGGS;
		}else if (levelIndex == 5) {
			missionCount = LevelUpInit.LEVEL_05_DESIRED_EGGS;
		}else if (levelIndex == 6) {
			missionCount = LevelUpInit.LEVEL_06_DESIRED_EGGS;
		}else if (levelIndex == 7) {
			missionCount = LevelUpInit.LEVEL_07_DESIRED_EGGS;
		}else if (levelIndex == 8) {
			missionCount = LevelUpInit.LEVEL_08_DESIRED_EGGS;
		}else if (levelIndex == 9) {
			missionCount = LevelUpInit.LEVEL_09_DESIRED_EGGS;
		}else if (levelIndex == 10) {
			missionCount = LevelUpInit.LEVEL_10_DESIRED_EGGS;
		}else if (levelIndex == 11) {
			missionCount = LevelUpInit.LEVEL_11_DESIRED_EGGS;
		}else if (levelIndex == 12) {
			missionCount = LevelUpInit.LEVEL_12_DESIRED_EGGS;
		}else if (levelIndex == 13) {
			missionCount = LevelUpInit.LEVEL_13_DESIRED_EGGS;
		}

		return missionCount;
	}

	void Start()
	{
		// Assumes an object tagged Player exists; its shield handler then replaces any shield
		// assigned in the inspector.
		targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript> ();

		if (targetPlayer) {
			gooseShield = targetPlayer.gooseShield;
		}

		if (levelScenes != null) {
			sceneLooper = levelScenes.GetComponent<SeamlessLooperScript> ();

			// Stops at the first child named EndScene; the whole scene set then stays inactive
			// until OnTapPlay.
			for (int i = 0; i < levelScenes.transform.childCount; i++) {
				GameObject currScene = levelScenes.transform.GetChild (i).gameObject;

				if (currScene.name.Equals ("EndScene")) {
					endScene = currScene;
					endScene.SetActive (false);
					break;
				}
			}

			levelScenes.SetActive (false);
		}

		int worldLevelIndex = 0;

		// Example: levelIndex 3 gives forest inner world 2, and levelIndex 9 gives winter inner
		// world 9 - 7 - 1 = 1.
		if (levelIndex <= 7) {
			levelWorld = SoomlaLevelUp.GetWorld ("mommygoose.forest.world");
			worldLevelIndex = levelIndex - 1;
		} else {
			levelWorld = SoomlaLevelUp.GetWorld ("mommygoose.fwinter.world");
			worldLevelIndex = (levelIndex - 7) - 1;
		}

		DebugHelpers.Log ("Level Index: " + levelIndex);
		DebugHelpers.Log ("World Level Index: " + worldLevelIndex);

		// The inner world is cast to Level, so the entry at that position must be a Level.
		levelLevel = (Level)levelWorld.GetInnerWorldAt (worldLevelIndex);

		// Relies on the level's scores enumerating in the order coin, egg, gem, time, star, life.
		coinScore = levelLevel.Scores.Values.ElementAt (0);
		eggScore = levelLevel.Scores.Values.ElementAt (1);
		gemScore = levelLevel.Scores.Values.ElementAt (2);
		timeScore = levelLevel.Scores.Values.ElementAt (3);
		starScore = levelLevel.Scores.Values.ElementAt (4);
		lifeScore = levelLevel.Scores.Values.ElementAt (5);

		StartCoroutine (SceneManager.LoadScene ("GameScreen", true));

		// If the handler was wired before Start ran, the start menu is shown once more after the
		// level data is ready.
		if (isGameUIHandlerInit) {
			gameUIHandler.ShowStartMenu();
		}

		DebugHelpers.Log ("In Game Level initialized.");
	}

	void FixedUpdate()
	{
		// GameScreen loads after Start, so its UI handler is looked for each physics step until found.
		FindAndSetGameUIHandler ();
	}

	// Method for removing the listeners.
	public void RemoveCallbacks()
	{
		// Each removal builds a new delegate for the same method and instance, which matches the
		// one added in SetInGameUiHandler; gameUIHandler must already be set.
		gameUIHandler.GetEggMissionCount -= new InGameUIHandler.GetMissionInfo(GetEggMissionCount);
		gameUIHandler.OnTapPlay -= new InGameUIHandler.InGameUIEvent(OnTapPlay);
		gameUIHandler.OnStartGame -= new InGameUIHandler.InGameUIEvent(OnStartGame);
		gameUIHandler.OnRetryGame -= new InGameUIHandler.InGameUIEvent(OnRetryGame);
		gameUIHandler.OnExitGame -= new InGameUIHandler.InGameUIEvent(OnExitGame);
		gameUIHandler.GetCoinScore -= new InGameUIHandler.GetScoreEvent(GetCoinScore);
		gameUIHandler.GetGemScore -= new InGameUIHandler.GetScoreEvent(GetGemScore);
		gameUIHandler.GetEggScore -= new InGameUIHandler.GetScoreEvent(GetEggScore);
		gameUIHandler.GetLifeScore -= new InGameUIHandler.GetScoreEvent(GetLifeScore);
		gameUIHandler.AddCoinScore -= new InGameUIHandler.SetScoreEvent(AddCoinScore);
		gameUIHandler.AddGemScore -= new InGameUIHandler.SetScoreEvent(AddGemScore);
		gameUIHandler.SetEggScore -= new InGameUIHandler.SetScoreEvent(SetEggScore);
		gameUIHandler.AddEggScore -= new InGameUIHandler.SetScoreEvent(AddEggScore);
		gameUIHandler.SetTimeScore -= new InGameUIHandler.SetScoreEvent(SetTimeScore);
		gameUIHandler.SetLifeScore -= new InGameUIHandler.SetScoreEvent(SetLifeScore);
		gameUIHandler.AddLifeScore -= new InGameUIHandler.SetScoreEvent(AddLifeScore);
		gameUIHandler.DecLifeScore -= new InGameUIHandler.SetScoreEvent(DecLifeScore);
		gameUIHandler.OnUseShield -= new InGameUIHandler.UseInventoryItemEvent(OnUseShield);
		gameUIHandler.OnUseRadar -= new InGameUIHandler.UseInventoryItemEvent(OnUseRadar);
		gameUIHandler.IsShieldActive -= new InGameUIHandler.UseInventoryItemEvent(IsShieldActive);
		gameUIHandler.IsRadarActive -= new InGameUIHandler.UseInventoryItemEvent(IsRadarActive);
		gameUIHandler.OnTestTriggerComplete -= new InGameUIHandler.InGameUIEvent(OnTestTriggerComplete);
		gameUIHandler.OnShowCredits -= new InGameUIHandler.InGameUIEvent(OnShowCredits);
	}

	/// <summary>
	/// Exposed to the UI as its egg target; the value comes from the same lookup used by AddEggs.
	/// </summary>
	public int GetEggMissionCount() {
		DebugHelpers.Log ("Get mission count: " + GetLevelEggMissionCount());
		return GetLevelEggMissionCount ();
	}
	
	// Event Handlers

	public void OnStartGame() {
		// Starts the level only when it is not already running, so calling this after OnTapPlay
		// does not restart it.
		if (levelLevel.State != Level.LevelState.Running) {
			levelLevel.Start ();
		}
	}

	public void OnRetryGame() {
		// Retry and exit only unhook this controller from the UI; no score is reset here.
		RemoveCallbacks ();
	}

	public void OnExitGame() {
		RemoveCallbacks ();
	}

	public bool IsGameStarted() {
		return isGameStarted;
	}

	public void TriggerLevelRetry() {

		SoundManager.FadeMusicVolume (4f);
		gameUIHandler.ShowRetryLevel ();
	}

	public void TriggerLevelComplete() {

		SoundManager.FadeMusicVolume (4f);

		// Stars come from the average of the life share (lives left over initialLife) and the time
		// share (minimumTime over the time score, capped at 1), times 3, rounded up. Example: 1
		// life and time 360 give 0.333 and 0.5, average 0.417, times 3 is 1.25, ceiling 2 stars. A
		// time score of 0 divides to infinity, which the cap turns into 1.
		double lifeStarCalc = lifeScore.GetTempScore() / initialLife;
		double timeStarCalc = minimumTime / timeScore.GetTempScore();

		if (timeStarCalc > 1) {
			timeStarCalc = 1;
		}

		double starReward = Mathf.CeilToInt ((float)((lifeStarCalc + timeStarCalc) / 2) * 3);

		// Clamps to 1 to 3, so zero lives still earn one star and extra lives cannot push past
		// three.
		if (starReward > 3) {
			starReward = 3;
		}else if (starReward < 1) {
			starReward = 1;
		}

		starScore.SetTempScore (starReward);

		levelLevel.End (true);

		// Levels 7 and 13 also mark their whole world as completed.
		if (levelIndex == 7 || levelIndex == 13) {
			levelWorld.SetCompleted (true);
		}

		gameUIHandler.TriggerLevelComplete (starReward);
	}

	public void AddCoins(int amount) {
		gameUIHandler.AddCoins (amount);
	}

	public void AddGems(int amount) {
		gameUIHandler.AddGems (amount);
	}

	public void AddEggs(int amount) {
		gameUIHandler.AddEggs (amount);

		// Compares the egg score after the UI has been told; every egg at or beyond the mission
		// count runs this branch again, stopping the looper and placing the finish line.
		if (eggScore.GetTempScore () >= GetLevelEggMissionCount ()) {
			if (sceneLooper) {
				sceneLooper.stopLoop = true;
			}

			ShowFinishLine ();
		}
	}

	public void AddLife(int amount) {
		gameUIHandler.AddLife (amount);
	}

	public void DecLife(int amount) {
		gameUIHandler.DecLife (amount);
	}

	private void ShowFinishLine() {
		// The end scene is shifted right in steps of 60 units while another scene's x lies within
		// 60 of it, so it does not overlap one.
		float moveXAmount = 60f;

		// endScene must have been found in Start; it is activated before being placed.
		endScene.SetActive (true);

		Vector3 endScenePosition = endScene.transform.position;

		for (int i = 0; i < levelScenes.transform.childCount; i++) {
			if (!levelScenes.transform.GetChild (i).gameObject.name.Equals (endScene.name)) {
				Vector3 currScenePosition = levelScenes.transform.GetChild (i).position;

				float leftX = currScenePosition.x - moveXAmount;
				float rightX = currScenePosition.x + moveXAmount;

				// Example: a scene at x 100 covers 40 to 160, so an end scene at 130 moves to 190
				// and leaves that range.
				while (endScenePosition.x >= leftX && endScenePosition.x <= rightX) {
					endScenePosition.x += moveXAmount;
					endScene.transform.position = endScenePosition;
				}
			}
		}
	}

	public void OnTapPlay() {

		if (levelScenes != null) {
			Vector3 oldSceneLocation = levelScenes.transform.position;
			// Puts the scene set 15 units behind the player on x, keeping its own y and z, before
			// showing it.
			levelScenes.transform.position = new Vector3 (targetPlayer.transform.position.x - 15f, oldSceneLocation.y, oldSceneLocation.z);
			levelScenes.SetActive (true);
		}

		targetPlayer.SetGameStatus (StatusType_T.START);
		isGameStarted = true;

		// Same guard as OnStartGame, so whichever of the two runs first starts the level.
		if (levelLevel.State != Level.LevelState.Running) {
			levelLevel.Start ();
		}

		SoundManager.PlayBackgroundMusic (backgroundMusic, 0.6f);
		DebugHelpers.Log ("Paying background music...");
	}

	/// <summary>
	/// These read the temporary scores of the current run, which the UI reaches through the events
	/// wired in SetInGameUiHandler.
	/// </summary>
	public double GetCoinScore() {
		return coinScore.GetTempScore ();
	}

	public double GetGemScore() {
		return gemScore.GetTempScore ();
	}

	public double GetEggScore() {
		return eggScore.GetTempScore ();
	}

	public double GetLifeScore() {
		return lifeScore.GetTempScore ();
	}

	public void SetTimeScore(int score) {
		timeScore.SetTempScore (score);
	}

	public double GetTimeScore() {
		return timeScore.GetTempScore ();
	}

	/// <summary>
	/// Add and Dec methods change a score through Inc and Dec, while Set methods overwrite the
	/// temporary value.
	/// </summary>
	public void AddCoinScore(int score) {
		coinScore.Inc (score);
	}

	public void AddGemScore(int score) {
		gemScore.Inc (score);
	}

	public void SetEggScore(int score) {
		eggScore.SetTempScore (score);
	}

	public void AddEggScore(int score) {
		eggScore.Inc (score);
	}

	public void SetLifeScore(int score) {
		lifeScore.SetTempScore (score);
	}

	public void AddLifeScore(int score) {
		lifeScore.Inc (score);
	}

	public void DecLifeScore(int score) {
		lifeScore.Dec (score);
	}

	/// <summary>
	/// Returns true only when a shield handler exists and is not yet active, and then has the
	/// player activate the shield; otherwise nothing happens and it returns false.
	/// </summary>
	public bool OnUseShield() {
		bool canUse = false;

		if (gooseShield) {
			if (!gooseShield.IsActivated ()) {
				canUse = true;
				targetPlayer.ActivateSheild ();
			}
		}

		return canUse;
	}

	/// <summary>
	/// Same rule as OnUseShield, but here the radar handler is activated directly.
	/// </summary>
	public bool OnUseRadar() {
		bool canUse = false;

		if (eggGuideHandler) {
			if (!eggGuideHandler.IsActivated ()) {
				canUse = true;
				eggGuideHandler.Activate ();
			}
		}

		return canUse;
	}

	public bool IsShieldActive() {
		// A missing or destroyed handler converts to false, so the item reads as inactive.
		return gooseShield && gooseShield.IsActivated ();
	}

	public bool IsRadarActive() {
		return eggGuideHandler && eggGuideHandler.IsActivated ();
	}

	public void PlaySoundEffects(AudioClip clip, float volume) {

		// Sound requests are dropped until the UI handler has been found.
		if (gameUIHandler) {
			gameUIHandler.PlaySoundEffects (clip, volume);
		}
	}

	public void PlaySoundEffects(AudioClip clip) {
		// Plays at full volume.
		this.PlaySoundEffects (clip, 1f);
	}

	public void PlayHalkSoundFx() {
		
		if (gameUIHandler) {
			gameUIHandler.PlayHalkSoundFx ();
		}
	}

	public void PlayBearSoundFx() {

		if (gameUIHandler) {
			gameUIHandler.PlayBearSoundFx ();
		}
	}

	public void PlayMonkeySoundFx() {

		if (gameUIHandler) {
			gameUIHandler.PlayMonkeySoundFx ();
		}
	}

	public void OnTestTriggerComplete() {
		// Test shortcut: adds the full mission count of eggs, then runs the normal completion with
		// its star calculation.
		AddEggScore (GetLevelEggMissionCount ());
		TriggerLevelComplete ();
	}

	public void OnShowCredits() {
		if (creditInfos) {
			creditInfos.SetActive (true);
		}
	}

	public void OnHideCredits() {
		// The next level is only requested when a credits object exists; with none, hiding credits
		// does nothing.
		if (creditInfos) {
			creditInfos.SetActive (false);
			gameUIHandler.ContinueToNextLevel ();
		}
	}
}
