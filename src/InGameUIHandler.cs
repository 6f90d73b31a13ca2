using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

/// <summary>
/// The GameScreen's UI: the HUD scores, the level's menus and buttons, and the events through which
/// the level controller keeps its scores. Every link is optional, so the handler may be added bare.
/// </summary>
public class InGameUIHandler : MonoBehaviour {

	public delegate void InGameUIEvent ();
	public delegate int GetMissionInfo ();
	public delegate double GetScoreEvent ();
	public delegate void SetScoreEvent (int score);
	public delegate bool UseInventoryItemEvent ();

	public event InGameUIEvent OnTapPlay;
	public event InGameUIEvent OnStartGame;
	public event InGameUIEvent OnRetryGame;
	public event InGameUIEvent OnExitGame;
	public event InGameUIEvent OnShowCredits;
	public event InGameUIEvent OnTestTriggerComplete;
	public event InGameUIEvent OnInventoryUpdate;
	public event InGameUIEvent OnRemoveLimit;

	public event GetMissionInfo GetEggMissionCount;
	public event GetScoreEvent GetCoinScore;
	public event GetScoreEvent GetGemScore;
	public event GetScoreEvent GetEggScore;
	public event GetScoreEvent GetLifeScore;
	public event SetScoreEvent AddCoinScore;
	public event SetScoreEvent AddGemScore;
	public event SetScoreEvent SetEggScore;
	public event SetScoreEvent AddEggScore;
	public event SetScoreEvent SetTimeScore;
	public event SetScoreEvent SetLifeScore;
	public event SetScoreEvent AddLifeScore;
	public event SetScoreEvent DecLifeScore;
	public event UseInventoryItemEvent OnUseShield;
	public event UseInventoryItemEvent OnUseRadar;
	public event UseInventoryItemEvent IsShieldActive;
	public event UseInventoryItemEvent IsRadarActive;

	public MenuManager menuManager;
	public Menu startLevelMenu;
	public Menu levelRetryMenu;
	public Menu levelCompletedMenu;
	public Text coinText;
	public Text gemText;
	public Text eggText;
	public Text lifeText;
	public GameObject[] levelStars;
	public AudioClip halkSoundFx;
	public AudioClip bearSoundFx;
	public AudioClip monkeySoundFx;

	private const string PREF_REWARD_AMOUNT = "mommygoose.reward_amount";

	private bool isGameStarted;
	private bool isPlaying;
	private float playTime;
	private int levelCoins;

	void Start () {
		// The store's balance changes refresh the play tokens; the daily limit's purchase lifts them.
		AppStoreHandler storeHandler = GetComponent<AppStoreHandler> ();
		if (storeHandler != null) {
			storeHandler.OnAppStoreCurrencyBalanceChanged += OnStoreBalanceChanged;
			storeHandler.OnAppStoreGoodBalanceChanged += OnStoreBalanceChanged;
			storeHandler.OnAppStoreVirtualItemPurchaseSuccess += OnStoreItemPurchased;
		}
	}

	void Update () {
		// The elapsed seconds of flight are the level's time score, which the star rating divides by.
		if (isPlaying) {
			playTime += Time.deltaTime;
			Raise (SetTimeScore, (int)playTime);
		}
	}

	// Scores

	public void SetLife (int life) {
		Raise (SetLifeScore, life);
		ShowScores ();
	}

	public void SetEggs (int eggs) {
		Raise (SetEggScore, eggs);
		ShowScores ();
	}

	public void AddCoins (int amount) {
		levelCoins += amount;
		Raise (AddCoinScore, amount);
		ShowScores ();
	}

	public void AddGems (int amount) {
		Raise (AddGemScore, amount);
		ShowScores ();
	}

	public void AddEggs (int amount) {
		Raise (AddEggScore, amount);
		ShowScores ();
	}

	public void AddLife (int amount) {
		Raise (AddLifeScore, amount);
		ShowScores ();
	}

	/// <summary>
	/// Takes lives; when none is left the goose's game is over and the retry menu shows.
	/// </summary>
	public void DecLife (int amount) {
		Raise (DecLifeScore, amount);
		ShowScores ();

		if (GetLifeScore != null && GetLifeScore () <= 0) {
			StopPlaying ();
			GameObject player = GameObject.FindGameObjectWithTag ("Player");
			if (player != null) {
				player.GetComponent<PlayerControllerScript> ().SetGameStatus (InGameLevelController.StatusType_T.GAMEOVER);
			}
			ShowRetryLevel ();
		}
	}

	private void ShowScores () {
		SetText (coinText, Ask (GetCoinScore).ToString ());
		SetText (gemText, Ask (GetGemScore).ToString ());
		SetText (eggText, Ask (GetEggScore) + " / " + (GetEggMissionCount != null ? GetEggMissionCount () : 0));
		SetText (lifeText, Ask (GetLifeScore).ToString ());
	}

	// Menus

	public void ShowStartMenu () {
		ShowMenu (startLevelMenu);
	}

	public void ShowRetryLevel () {
		StopPlaying ();
		ShowMenu (levelRetryMenu);
	}

	/// <summary>
	/// Shows the completed menu with its stars; the coins of the level go into the store's balance
	/// and wait as the pending reward that the levels screen shows.
	/// </summary>
	public void TriggerLevelComplete (double stars) {
		StopPlaying ();

		if (levelCoins > 0) {
			StoreInventory.GiveItem (AppStoreAssets.VIRTUAL_CURRENCY_COIN, levelCoins);
			PlayerPrefs.SetInt (PREF_REWARD_AMOUNT, PlayerPrefs.GetInt (PREF_REWARD_AMOUNT) + levelCoins);
			levelCoins = 0;
		}

		if (levelStars != null) {
			for (int i = 0; i < levelStars.Length; i++) {
				levelStars[i].SetActive (i < stars);
			}
		}

		ShowMenu (levelCompletedMenu);
	}

	private void ShowMenu (Menu menu) {
		if (menuManager != null && menu != null) {
			menuManager.ShowMenu (menu);
		}
	}

	private void StopPlaying () {
		isPlaying = false;
		isGameStarted = false;
	}

	// Buttons

	/// <summary>
	/// Starts the level; refused while no play token is left and the daily limit is in force.
	/// </summary>
	public void StartGame () {
		bool isRemoveLimit = StoreInventory.GetItemBalance (AppStoreAssets.REMOVE_DAILY_LIMIT) > 0;
		if (!isRemoveLimit && StoreInventory.GetItemBalance (AppStoreAssets.GOOSE_GAME_TOKEN) <= 0) {
			DebugHelpers.Log ("No game token left");
			return;
		}

		isGameStarted = true;
		Raise (OnStartGame);

		if (menuManager != null) {
			menuManager.ExitMenu ();
		}
	}

	public void TapToPlay () {
		if (!isGameStarted || isPlaying) {
			return;
		}

		isPlaying = true;
		playTime = 0f;
		Raise (OnTapPlay);
	}

	public void RetryGame () {
		Raise (OnRetryGame);
		StartCoroutine (SceneManager.RetryLastGameLevel ());
	}

	public void ExitGame () {
		Raise (OnExitGame);
		StartCoroutine (SceneManager.LoadScene ("LevelScreen"));
	}

	/// <summary>
	/// Opens the next level, or the levels screen after the last one.
	/// </summary>
	public void ContinueToNextLevel () {
		InGameLevelController level = FindLevelController ();
		string nextLevel = level == null ? null : "Level" + (level.levelIndex + 1).ToString ("00");

		if (nextLevel == null || level.isFinalLevel || DownloadManagerBase.GetLevelBundleName (nextLevel) == null) {
			StartCoroutine (SceneManager.LoadScene ("LevelScreen"));
		} else {
			StartCoroutine (SceneManager.LoadLevel (nextLevel));
		}
	}

	/// <summary>
	/// Uses a shield held in the store; one is taken only when the level reports it used.
	/// </summary>
	public void UseShield () {
		if (StoreInventory.GetItemBalance (AppStoreAssets.GOOSE_SHIELD_UPGRADE) > 0 && Ask (OnUseShield)) {
			StoreInventory.TakeItem (AppStoreAssets.GOOSE_SHIELD_UPGRADE, 1);
		}
	}

	public void UseRadar () {
		if (StoreInventory.GetItemBalance (AppStoreAssets.GOOSE_RADAR_UPGRADE) > 0 && Ask (OnUseRadar)) {
			StoreInventory.TakeItem (AppStoreAssets.GOOSE_RADAR_UPGRADE, 1);
		}
	}

	public void ShowCredits () {
		InGameLevelController level = FindLevelController ();
		if (level != null && level.isFinalLevel) {
			Raise (OnShowCredits);
		}
	}

	public void TestTriggerComplete () {
		Raise (OnTestTriggerComplete);
	}

	// Sounds

	public void PlaySoundEffects (AudioClip clip, float volume) {
		SoundManager.PlaySoundEffects (clip, volume, 1f);
	}

	public void PlayHalkSoundFx () {
		PlaySoundEffects (halkSoundFx, 1f);
	}

	public void PlayBearSoundFx () {
		PlaySoundEffects (bearSoundFx, 1f);
	}

	public void PlayMonkeySoundFx () {
		PlaySoundEffects (monkeySoundFx, 1f);
	}

	// Store

	private void OnStoreBalanceChanged (string itemId) {
		Raise (OnInventoryUpdate);
	}

	private void OnStoreItemPurchased (string itemId) {
		if (itemId == AppStoreAssets.REMOVE_DAILY_LIMIT) {
			Raise (OnRemoveLimit);
		}
	}

	// Helpers

	private InGameLevelController FindLevelController () {
		GameObject controller = GameObject.Find ("InGameLevelController");
		return controller == null ? null : controller.GetComponent<InGameLevelController> ();
	}

	private static void SetText (Text text, string value) {
		if (text != null) {
			text.text = value;
		}
	}

	private static void Raise (InGameUIEvent uiEvent) {
		if (uiEvent != null) {
			uiEvent ();
		}
	}

	private static void Raise (SetScoreEvent scoreEvent, int score) {
		if (scoreEvent != null) {
			scoreEvent (score);
		}
	}

	private static double Ask (GetScoreEvent scoreEvent) {
		return scoreEvent != null ? scoreEvent () : 0;
	}

	private static bool Ask (UseInventoryItemEvent itemEvent) {
		return itemEvent != null && itemEvent ();
	}
}
