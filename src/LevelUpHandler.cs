/*
 * A Unity component that logs level-progression and reward events to an on-screen Text and drives
 * one forest world through paired start and complete methods. Start attaches handlers to static
 * core and level-up events, and each handler writes the ID of the object it receives. Each
 * StartLevelNN/CompleteLevelNN pair looks up the same world by ID, takes the inner world at
 * zero-based index NN-1 and casts it to Level. Completing only acts on a level in the Started
 * state, so the matching start method must succeed first. The buy methods purchase upgrades and
 * report the coin balance when funds fall short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Soomla;
using Soomla.Levelup;
using Soomla.Store;

public class LevelUpHandler : MonoBehaviour {
	/// <summary>
	/// UI target for every log call in this class except the raw exception messages in the buy
	/// methods.
	/// </summary>
	public Text	outText;
	
	void Start() {
		// Subscribing here means only events raised after this component's Start runs are logged;
		// an initialization event fired earlier is missed.
		CoreEvents.OnRewardGiven += onRewardGiven;
		LevelUpEvents.OnLevelUpInitialized += onLevelUpInitialized;
		LevelUpEvents.OnWorldCompleted += onWorldCompleted;
		LevelUpEvents.OnMissionCompleted += onMissionCompleted;
		LevelUpEvents.OnLevelStarted += onLevelStarted;
		LevelUpEvents.OnLevelEnded += onLevelEnded;
		LevelUpEvents.OnGateOpened += onGateOpened;
	}

	public void onLevelUpInitialized() {
		DebugHelpers.Log("Level up initialized", outText);
	}
	/// <summary>
	/// The argument is typed World, but levels here are fetched as worlds and cast to Level, so the
	/// label covers both.
	/// </summary>
	public void onWorldCompleted(World world) {
		DebugHelpers.Log("World/Level completed: " + world.ID, outText);
	}
	public void onMissionCompleted(Mission mission) {
		DebugHelpers.Log("Mission completed: " + mission.ID, outText);
	}
	public void onRewardGiven(Reward reward) {
		DebugHelpers.Log("Give reward: " + reward.ID, outText);
	}
	public void onLevelStarted(Level level) {
		DebugHelpers.Log("Level started: " + level.ID, outText);
	}
	public void onLevelEnded(Level level) {
		DebugHelpers.Log("Level ended: " + level.ID, outText);
	}
	public void onGateOpened(Gate gate) {
		DebugHelpers.Log("Gate opened: " + gate.ID, outText);
	}

	public void StartLevel01() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		// The explicit cast throws InvalidCastException if the inner world at index 0 is not a
		// Level.
		Level level = (Level)forestWorld.GetInnerWorldAt(0);
		DebugHelpers.Log(level.ID + " can start: " + level.CanStart(), outText);
		// A level starts only if it is allowed to and not already running; a running level logs
		// instead, and a blocked, unstarted level gets only the "can start: False" line above.
		if(level.CanStart() && level.State != Level.LevelState.Started) {
			level.Start();
		} else if(level.State == Level.LevelState.Started) {
			DebugHelpers.Log(level.ID + " already started", outText);
		}
	}
	public void CompleteLevel01() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(0);
		// The branches are ordered so that a completed level reports "already completed", and only
		// a level that is neither completed nor started falls through to "not yet started".
		if(!level.IsCompleted() && level.State == Level.LevelState.Started) {
			// ElementAt(1) takes the second value in the Scores enumeration and throws
			// ArgumentOutOfRangeException if the level has fewer than two scores.
			Score score = level.Scores.Values.ElementAt(1);
			// The score is raised before End(true), so the increase is in place when the level
			// ends as successful.
			score.Inc(1.0);
			level.End(true);
			DebugHelpers.Log(level.ID + " was marked as completed", outText);
		} else if(level.IsCompleted()) {
			DebugHelpers.Log(level.ID + " was already marked as completed", outText);
		} else {
			DebugHelpers.Log(level.ID + " is not yet started", outText);
		}
	}
	
	public void StartLevel02() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(1);
		DebugHelpers.Log(level.ID + " can start: " + level.CanStart(), outText);
		if(level.CanStart() && level.State != Level.LevelState.Started) {
			level.Start();
		} else if(level.State == Level.LevelState.Started) {
			DebugHelpers.Log(level.ID + " already started", outText);
		}
	}
	public void CompleteLevel02() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(1);
		if(!level.IsCompleted() && level.State == Level.LevelState.Started) {
			Score score = level.Scores.Values.ElementAt(1);
			score.Inc(1.0);
			level.End(true);
			DebugHelpers.Log(level.ID + " was marked as completed", outText);
		} else if(level.IsCompleted()) {
			DebugHelpers.Log(level.ID + " was already marked as completed", outText);
		} else {
			DebugHelpers.Log(level.ID + " is not yet started", outText);
		}
	}

	public void StartLevel03() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(2);
		DebugHelpers.Log(level.ID + " can start: " + level.CanStart(), outText);
		if(level.CanStart() && level.State != Level.LevelState.Started) {
			level.Start();
		} else if(level.State == Level.LevelState.Started) {
			DebugHelpers.Log(level.ID + " already started", outText);
		}
	}
	public void CompleteLevel03() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(2);
		if(!level.IsCompleted() && level.State == Level.LevelState.Started) {
			Score score = level.Scores.Values.ElementAt(1);
			// The increments differ per level: 1.0 for levels 1 and 2, 2.0 here, and 4.0 for
			// levels 4 and 5.
			score.Inc(2.0);
			level.End(true);
			DebugHelpers.Log(level.ID + " was marked as completed", outText);
		} else if(level.IsCompleted()) {
			DebugHelpers.Log(level.ID + " was already marked as completed", outText);
		} else {
			DebugHelpers.Log(level.ID + " is not yet started", outText);
		}
	}

	public void StartLevel04() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(3);
		DebugHelpers.Log(level.ID + " can start: " + level.CanStart(), outText);
		if(level.CanStart() && level.State != Level.LevelState.Started) {
			level.Start();
		} else if(level.State == Level.LevelState.Started) {
			DebugHelpers.Log(level.ID + " already started", outText);
		}
	}
	public void CompleteLevel04() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(3);
		if(!level.IsCompleted() && level.State == Level.LevelState.Started) {
			Score score = level.Scores.Values.ElementAt(1);
			score.Inc(4.0);
			level.End(true);
			DebugHelpers.Log(level.ID + " was marked as completed", outText);
		} else if(level.IsCompleted()) {
			DebugHelpers.Log(level.ID + " was already marked as completed", outText);
		} else {
			DebugHelpers.Log(level.ID + " is not yet started", outText);
		}
	}

	public void StartLevel05() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(4);
		DebugHelpers.Log(level.ID + " can start: " + level.CanStart(), outText);
		if(level.CanStart() && level.State != Level.LevelState.Started) {
			level.Start();
		} else if(level.State == Level.LevelState.Started) {
			DebugHelpers.Log(level.ID + " already started", outText);
		}
	}
	public void CompleteLevel05() {
		World forestWorld = SoomlaLevelUp.GetWorld("mommygoose.forest.world");
		Level level = (Level)forestWorld.GetInnerWorldAt(4);
		if(!level.IsCompleted() && level.State == Level.LevelState.Started) {
			Score score = level.Scores.Values.ElementAt(1);
			score.Inc(4.0);
			level.End(true);
			DebugHelpers.Log(level.ID + " was marked as completed", outText);
		} else if(level.IsCompleted()) {
			DebugHelpers.Log(level.ID + " was already marked as completed", outText);
		} else {
			DebugHelpers.Log(level.ID + " is not yet started", outText);
		}
	}

	public void BuyShield() {
		try {
			// Only InsufficientFundsException is caught; any other exception from the purchase
			// propagates to the caller.
			StoreInventory.BuyItem("mommygoose.upgrade.shield");
		} catch (InsufficientFundsException ex) {
			// The one-argument overload leaves out outText, so the exception text is not sent to
			// the Text, while the two lines after it are.
			DebugHelpers.Log(ex.Message);
			DebugHelpers.Log("Insufficient gold coins", outText);
			// The balance is read after the failed purchase, showing how many coins the player
			// holds against the shield's price.
			DebugHelpers.Log("Gold coins balance: " + StoreInventory.GetItemBalance("mommygoose.currency.coin"), outText);
		}
	}
	public void BuyRadar() {
		try {
			// Same pattern as BuyShield, for the radar item with the same currency check.
			StoreInventory.BuyItem("mommygoose.upgrade.radar");
		} catch (InsufficientFundsException ex) {
			DebugHelpers.Log(ex.Message);
			DebugHelpers.Log("Insufficient gold coins", outText);
			DebugHelpers.Log("Gold coins balance: " + StoreInventory.GetItemBalance("mommygoose.currency.coin"), outText);
		}
	}
}
