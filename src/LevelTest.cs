/*
 * Test component for the first forest level. Start takes that level's six scores by position, and
 * FixedUpdate looks for an object named MainUIHandler until it can hook part of the UI's score and
 * item events to the methods here. Update only logs presses, and the shield and radar handlers
 * always report success without activating anything.
 */
using System.Linq;
using UnityEngine;
using Soomla.Levelup;

public class LevelTest : MonoBehaviour {

	private World levelWorld;
	private Level levelLevel;
	private Score coinScore;
	private Score gemScore;
	private Score eggScore;
	private Score timeScore;
	private Score starScore;
	private Score lifeScore;
	private bool isGameUIHandlerInit;
	private InGameUIHandler gameUIHandler;

	private void FindAndSetGameUIHandler() {
		if (isGameUIHandlerInit) {
			return;
		}

		// Looks for MainUIHandler rather than InGameUIHandler and wires fewer events; nothing here
		// removes them.
		GameObject menuHandler = GameObject.Find ("MainUIHandler");

		if (menuHandler != null) {
			gameUIHandler = menuHandler.GetComponent<InGameUIHandler> ();
			gameUIHandler.GetCoinScore += new InGameUIHandler.GetScoreEvent (this.GetCoinScore);
			gameUIHandler.GetGemScore += new InGameUIHandler.GetScoreEvent (this.GetGemScore);
			gameUIHandler.GetEggScore += new InGameUIHandler.GetScoreEvent (this.GetEggScore);
			gameUIHandler.AddCoinScore += new InGameUIHandler.SetScoreEvent (this.AddCoinScore);
			gameUIHandler.AddGemScore += new InGameUIHandler.SetScoreEvent (this.AddGemScore);
			gameUIHandler.SetEggScore += new InGameUIHandler.SetScoreEvent (this.SetEggScore);
			gameUIHandler.SetTimeScore += new InGameUIHandler.SetScoreEvent (this.SetTimeScore);
			gameUIHandler.OnUseShield += new InGameUIHandler.UseInventoryItemEvent (this.OnUseShield);
			gameUIHandler.OnUseRadar += new InGameUIHandler.UseInventoryItemEvent (this.OnUseRadar);

			// Set only after a handler is found, so the search repeats each physics step until
			// then.
			isGameUIHandlerInit = true;
		}
	}

	// Use this for initialization
	void Start () {

		levelWorld = SoomlaLevelUp.GetWorld ("mommygoose.forest.world");
		levelLevel = (Level)levelWorld.GetInnerWorldAt (0);

		// Same positional order as the level controller: coin, egg, gem, time, star, life.
		coinScore = levelLevel.Scores.Values.ElementAt (0);
		eggScore = levelLevel.Scores.Values.ElementAt (1);
		gemScore = levelLevel.Scores.Values.ElementAt (2);
		timeScore = levelLevel.Scores.Values.ElementAt (3);
		starScore = levelLevel.Scores.Values.ElementAt (4);
		lifeScore = levelLevel.Scores.Values.ElementAt (5);
	}
	
	// Update is called once per frame
	void Update () {
	
		// A press counts from either the jump button or the left mouse button, in the frame it
		// goes down.
		bool isActionPressed = Input.GetButtonDown ("Jump");

		if (!isActionPressed) {
			isActionPressed = Input.GetMouseButtonDown (0);
		}

		if (isActionPressed) {
			DebugHelpers.Log ("Pressing down");
		}
	}

	void FixedUpdate()
	{
		FindAndSetGameUIHandler ();
	}

	public double GetCoinScore() {
		return coinScore.GetTempScore ();
	}

	public double GetGemScore() {
		return gemScore.GetTempScore ();
	}

	public double GetEggScore() {
		return eggScore.GetTempScore ();
	}

	public void SetTimeScore(int score) {
		timeScore.SetTempScore (score);
	}

	public void AddCoinScore(int score) {
		coinScore.Inc (score);
	}

	public void AddGemScore(int score) {
		gemScore.Inc (score);
	}

	/// <summary>
	/// Passes the value to Inc, adding it to the egg score.
	/// </summary>
	public void SetEggScore(int score) {
		eggScore.Inc (score);
	}

	public bool OnUseShield() {
		return true;
	}

	public bool OnUseRadar() {
		return true;
	}
}
