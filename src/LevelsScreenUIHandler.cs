using UnityEngine;
using UnityEngine.UI;
using Soomla.Levelup;

/// <summary>
/// The levels screen: choosing a level, gated by the level's progress and the play tokens, and the
/// window that shows the coins that finished levels brought.
/// </summary>
public class LevelsScreenUIHandler : MonoBehaviour {

	public delegate void LevelsScreenEvent ();
	public event LevelsScreenEvent OnHideRewardsWindow;

	public InGameLimitHandler limitHandler;
	public GameObject rewardsWindow;
	public Text rewardAmountText;

	private const string PREF_REWARD_AMOUNT = "mommygoose.reward_amount";

	void Start () {
		int rewardAmount = PlayerPrefs.GetInt (PREF_REWARD_AMOUNT);

		if (rewardsWindow != null) {
			rewardsWindow.SetActive (rewardAmount > 0);
		}
		if (rewardAmountText != null && rewardAmount > 0) {
			rewardAmountText.text = rewardAmount.ToString ();
		}
	}

	/// <summary>
	/// The rewards window's close button: the pending amount is cleared, then listeners refresh.
	/// </summary>
	public void HideRewardsWindow () {
		PlayerPrefs.SetInt (PREF_REWARD_AMOUNT, 0);

		if (rewardsWindow != null) {
			rewardsWindow.SetActive (false);
		}
		if (OnHideRewardsWindow != null) {
			OnHideRewardsWindow ();
		}
	}

	/// <summary>
	/// A level button (1 to 13): opens the level when its gate lets it start and a play token is
	/// left, spending the token.
	/// </summary>
	public void SelectLevel (int levelIndex) {
		World world = SoomlaLevelUp.GetWorld (levelIndex <= 7 ? LevelUpInit.FOREST_WORLD : LevelUpInit.WINTER_WORLD);
		Level level = (Level)world.GetInnerWorldAt (levelIndex <= 7 ? levelIndex - 1 : levelIndex - 8);

		if (!level.CanStart ()) {
			DebugHelpers.Log ("Level " + levelIndex + " is locked");
			return;
		}

		bool isRemoveLimit = PlayerPrefs.GetInt ("mommygoose.remove_limit") == 1;
		if (!isRemoveLimit && InGameLimitHandler.GetCreditToken () <= 0) {
			DebugHelpers.Log ("No play token left");
			return;
		}

		if (limitHandler != null) {
			limitHandler.OnStartGame ();
		}
		StartCoroutine (SceneManager.LoadLevel ("Level" + levelIndex.ToString ("00")));
	}
}
