/*
 * Builds a Soomla LevelUp world tree once at startup and registers it with SoomlaLevelUp.
 * CreateGooseWorld makes the score templates and coin rewards, then a main world holding a forest
 * world of 7 levels and a winter world of 6 levels. It then attaches an egg RecordMission to each
 * level. Finally it chains gates so that each level opens only after the one before it is
 * completed and has reached its egg target. Start calls CreateGooseWorld and passes the resulting
 * root world to SoomlaLevelUp.Initialize, so everything here is built before the library is
 * initialized.
 */
using UnityEngine;
using Soomla;
using Soomla.Levelup;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Profile;
using System.Linq;


public class LevelUpInit : MonoBehaviour {

	// Achievemnet IDs
	public const string VISCORE_COIN = "mommygoose.virtual.iscore.coin";
	public const string VISCORE_GEM  = "mommygoose.virtual.iscore.gem";
	public const string VISCORE_EGG  = "mommygoose.virtual.iscore.egg";

	// Social reward IDs
	public const string LIKE_REWARD 	    = "mommygoose.reward.like";
	public const string SHARE_REWARD 	    			= "mommygoose.reward.share";
	/// <summary>
	/// LEVEL_COMPLETE_REWARD is also used as a prefix: each level reward ID appends ".levelNN" and
	/// the coin amount, so all thirteen level reward IDs stay distinct.
	/// </summary>
	public const string LEVEL_COMPLETE_REWARD		= "mommygoose.reward.level_complete";
	public const string WORLD_COMPLETE_REWARD		= "mommygoose.reward.world_complete";

	// Social mission IDs
	public const string EGG_MISSION						= "mommygoose.mission.egg";
	/// <summary>
	/// EGG_MISSION is used only as a prefix, with ".level01" to ".level13" appended, to give each
	/// level's egg mission its own ID.
	/// </summary>
	public const string LIKE_MISSION 	    = "mommygoose.mission.like";
	public const string SHARE_MISSION 	    			= "mommygoose.mission.share";
	public const string LEVEL_COMPLETE_MISSION			= "mommygoose.mission.level_complete";
	public const string WORLD_COMPLETE_MISSION			= "mommygoose.mission.world_complete";

	// Level desired eggs
	public const int LEVEL_01_DESIRED_EGGS = 1;
	/// <summary>
	/// Indexed by global level number across both worlds: 1 to 7 are forest levels and 8 to 13 are
	/// winter levels. Each value serves twice. It is the target of that level's egg RecordMission,
	/// and it is the egg record the next level's gate demands from this level. For example,
	/// LEVEL_04 = 4 pays level04Reward at 4 eggs, and level 5 stays closed until level 4 reaches 4
	/// eggs.
	/// </summary>
	public const int LEVEL_02_DESIRED_EGGS = 1;
	public const int LEVEL_03_DESIRED_EGGS = 2;
	public const int LEVEL_04_DESIRED_EGGS = 4;
	public const int LEVEL_05_DESIRED_EGGS = 6;
	public const int LEVEL_06_DESIRED_EGGS = 8;
	public const int LEVEL_07_DESIRED_EGGS = 10;
	public const int LEVEL_08_DESIRED_EGGS = 4;
	public const int LEVEL_09_DESIRED_EGGS = 5;
	public const int LEVEL_10_DESIRED_EGGS = 6;
	public const int LEVEL_11_DESIRED_EGGS = 7;
	public const int LEVEL_12_DESIRED_EGGS = 8;
	public const int LEVEL_13_DESIRED_EGGS = 10;

	// WORLDS
	public const string WINTER_WORLD_GATE      			= "goosegate.winter.world";
	/// <summary>
	/// MAIN_WORLD is the ID of the root world handed to SoomlaLevelUp. FOREST_WORLD and
	/// WINTER_WORLD are the IDs of its two inner worlds, and WINTER_WORLD_GATE is the ID of the
	/// gate that locks the winter world.
	/// </summary>
	public const string MAIN_WORLD             			= "mommygoose.main.world";
	public const string FOREST_WORLD          			= "mommygoose.forest.world";
	public const string FOREST_NIGHT_WORLD          		= "mommygoose.forestnight.world";
	public const string WINTER_WORLD          			= "mommygoose.fwinter.world";
	public const string WINTER_NIGHT_WORLD          		= "mommygoose.forestnight.world";

	/// <summary>
	/// Returns a new, fully wired tree on each call. The order of construction matters: levels must
	/// exist before their scores can be read, and each level's egg RecordGate must exist before the
	/// next level's AND gate can include it.
	/// </summary>
	public World CreateGooseWorld(){

		// SCORES
		Score coinScore = new Score("coinScore",  "Coin Score",  true);
		// These Score objects are templates handed to BatchAddLevelsWithTemplates. timeScore is
		// the only one built with false as its third argument.
		Score gemScore  = new Score("gemScore" ,  "Gem Score",   true);
		Score eggScore  = new Score("eggScore" ,  "Egg Score",   true);
		Score timeScore = new Score("timeScore",  "Time Score",  false);
		Score starScore = new Score("starScore",  "Star Score",  true);
		Score lifeScore = new Score("lifeScore",  "Lifer Score", true);
		
		// VIRTUAL REWARDS
		Reward iCoinReward200  = new VirtualItemReward("mommygoose.reward.like.200",   "200 Coin Reward",  "goosereward.200_gold_coins", 1);
		// Each VirtualItemReward grants one unit of the item whose ID is the third argument. The
		// like reward and the share reward differ only in that item.
		Reward iCoinReward500  = new VirtualItemReward("mommygoose.reward.like.500",   "500 Coins Reward", "goosereward.500_gold_coins", 1);
		
		// The coin amount in each level reward rises by 50 per level up to level 8 (250 to 600),
		// then to 700 at level 9, and is 800 for levels 10 to 13.
		Reward level01Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level01.250",          "250 Coins Reward", "goosereward.250_gold_coins", 1);
		Reward level02Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level02.300",          "300 Coins Reward", "goosereward.300_gold_coins", 1);
		Reward level03Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level03.350",          "350 Coins Reward", "goosereward.350_gold_coins", 1);
		Reward level04Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level04.400",          "400 Coins Reward", "goosereward.400_gold_coins", 1);
		Reward level05Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level05.450",          "450 Coins Reward", "goosereward.450_gold_coins", 1);
		Reward level06Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level06.500",          "500 Coins Reward", "goosereward.500_gold_coins", 1);
		Reward level07Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level07.550",          "550 Coins Reward", "goosereward.550_gold_coins", 1);
		Reward level08Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level08.600",          "600 Coins Reward", "goosereward.600_gold_coins", 1);
		Reward level09Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level09.700",          "700 Coins Reward", "goosereward.700_gold_coins", 1);
		Reward level10Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level10.800",          "800 Coins Reward", "goosereward.800_gold_coins", 1);
		Reward level11Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level11.800",          "800 Coins Reward", "goosereward.800_gold_coins", 1);
		Reward level12Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level12.800",          "800 Coins Reward", "goosereward.800_gold_coins", 1);
		Reward level13Reward  = new VirtualItemReward(LEVEL_COMPLETE_REWARD+".level13.800",          "800 Coins Reward", "goosereward.800_gold_coins", 1);

		// worldReward is given out through forestShareMission, which both the forest world and the
		// winter world carry.
		Reward worldReward  = new VirtualItemReward(WORLD_COMPLETE_REWARD,  		 "1000 Coin Reward", "goosereward.1000_gold_coins", 1);

		// Unlimited, so this reward can be granted again each time its mission completes.
		worldReward.Schedule = Schedule.AnyTimeUnLimited();

		// SOCIAL MISSIONS:
		Mission jungleLikeMission = new SocialLikeMission(
			LIKE_MISSION,
			"Like Mission",
			new List<Reward>() {iCoinReward200},
			Provider.FACEBOOK,
			"cynotra");

		// The like mission can be completed once only, so its 200-coin reward is given at most
		// once.
		jungleLikeMission.Schedule = Schedule.AnyTimeOnce();

		// jungleShareMission is passed later as the mission template for every level of both
		// worlds, while forestShareMission is attached at world level. Both reuse SHARE_MISSION as
		// their ID.
		Mission jungleShareMission= new SocialStatusMission(
			SHARE_MISSION,
			"SHARE MISSION",
			new List<Reward>() {iCoinReward500},
			Provider.FACEBOOK,
			"Level Completed");

		Mission forestShareMission= new SocialStatusMission(
			SHARE_MISSION,
			"SHARE MISSION",
			new List<Reward>() {worldReward},
			Provider.FACEBOOK,
			"Jungle Completed");

		// WORLDS
		World mainWorld = new World(MAIN_WORLD,
		                                null,
		                                null,
		                                null,
		                                new List<Mission> {jungleLikeMission});
		// The forest and winter worlds get no gate here. Their levels are added below, and the
		// winter world's gate is assigned after the forest levels exist.
		World forestWorld = new World(FOREST_WORLD,
		                                    null,
		                                    null,
		                                    null,
		                                    new List<Mission> {forestShareMission});
		World winterWorld = new World(WINTER_WORLD,
		                                    null,
		                                    null,
		                                    null,
		                                    new List<Mission> {forestShareMission});
		
		// Creates 7 levels in the forest world, each with the six score templates and the share
		// mission. The indices 0 to 6 used below must stay within this count.
		forestWorld.BatchAddLevelsWithTemplates(7,
		                                        null, // gate
		                                        new List<Score> {coinScore, eggScore, gemScore, timeScore, starScore, lifeScore}, //scores
		                                        new List<Mission> {jungleShareMission}); // missions for all levels
		
		// Creates 6 winter levels. Their inner indices 0 to 5 map to global levels 8 to 13 and to
		// LEVEL_08 through LEVEL_13.
		winterWorld.BatchAddLevelsWithTemplates(6,
		                                           null, // gate
		                                           new List<Score> {coinScore, eggScore, gemScore, timeScore, starScore, lifeScore}, //scores
		                                           new List<Mission> {jungleShareMission}); // missions for all levels
		
		
		
		// forest world:
		Level mommyWorld1 = (Level)forestWorld.GetInnerWorldAt(0);
		// The explicit casts throw InvalidCastException if an inner world is not a Level.
		Level mommyWorld2 = (Level)forestWorld.GetInnerWorldAt(1);
		Level mommyWorld3 = (Level)forestWorld.GetInnerWorldAt(2);
		Level mommyWorld4 = (Level)forestWorld.GetInnerWorldAt(3);
		Level mommyWorld5 = (Level)forestWorld.GetInnerWorldAt(4);
		Level mommyWorld6 = (Level)forestWorld.GetInnerWorldAt(5);
		Level mommyWorld7 = (Level)forestWorld.GetInnerWorldAt(6);
		
		
		// winter world
		Level mommyWorld8 = (Level)winterWorld.GetInnerWorldAt(0);
		// The winter levels are numbered on from the forest ones, so mommyWorld8 is winter index
		// 0.
		Level mommyWorld9 = (Level)winterWorld.GetInnerWorldAt(1);
		Level mommyWorld10 = (Level)winterWorld.GetInnerWorldAt(2);
		Level mommyWorld11 = (Level)winterWorld.GetInnerWorldAt(3);
		Level mommyWorld12 = (Level)winterWorld.GetInnerWorldAt(4);
		Level mommyWorld13 = (Level)winterWorld.GetInnerWorldAt(5);

		// EGG MISSIONS:
		// forest world:
		Mission mission01 = new RecordMission(EGG_MISSION+".level01", "Egg Mission", new List<Reward>() {level01Reward}, mommyWorld1.Scores.Values.ElementAt(1).ID, LEVEL_01_DESIRED_EGGS);
		// ElementAt(1) takes the second entry in the level's Scores enumeration. The template list
		// puts eggScore second, so that list's order and this index must stay in step for missions
		// and gates to track eggs.
		Mission mission02 = new RecordMission(EGG_MISSION+".level02", "Egg Mission", new List<Reward>() {level02Reward}, mommyWorld2.Scores.Values.ElementAt(1).ID, LEVEL_02_DESIRED_EGGS);
		Mission mission03 = new RecordMission(EGG_MISSION+".level03", "Egg Mission", new List<Reward>() {level03Reward}, mommyWorld3.Scores.Values.ElementAt(1).ID, LEVEL_03_DESIRED_EGGS);
		Mission mission04 = new RecordMission(EGG_MISSION+".level04", "Egg Mission", new List<Reward>() {level04Reward}, mommyWorld4.Scores.Values.ElementAt(1).ID, LEVEL_04_DESIRED_EGGS);
		Mission mission05 = new RecordMission(EGG_MISSION+".level05", "Egg Mission", new List<Reward>() {level05Reward}, mommyWorld5.Scores.Values.ElementAt(1).ID, LEVEL_05_DESIRED_EGGS);
		Mission mission06 = new RecordMission(EGG_MISSION+".level06", "Egg Mission", new List<Reward>() {level06Reward}, mommyWorld6.Scores.Values.ElementAt(1).ID, LEVEL_06_DESIRED_EGGS);
		Mission mission07 = new RecordMission(EGG_MISSION+".level07", "Egg Mission", new List<Reward>() {level07Reward}, mommyWorld7.Scores.Values.ElementAt(1).ID, LEVEL_07_DESIRED_EGGS);
		
		// winter world
		Mission mission08 = new RecordMission(EGG_MISSION+".level08", "Egg Mission", new List<Reward>() {level08Reward}, mommyWorld8.Scores.Values.ElementAt(1).ID, LEVEL_08_DESIRED_EGGS);
		// Each winter mission uses its own global-level constant and reward, for example mission08
		// pays level08Reward at 4 eggs.
		Mission mission09 = new RecordMission(EGG_MISSION+".level09", "Egg Mission", new List<Reward>() {level09Reward}, mommyWorld9.Scores.Values.ElementAt(1).ID, LEVEL_09_DESIRED_EGGS);
		Mission mission10 = new RecordMission(EGG_MISSION+".level10", "Egg Mission", new List<Reward>() {level10Reward}, mommyWorld10.Scores.Values.ElementAt(1).ID, LEVEL_10_DESIRED_EGGS);
		Mission mission11 = new RecordMission(EGG_MISSION+".level11", "Egg Mission", new List<Reward>() {level11Reward}, mommyWorld11.Scores.Values.ElementAt(1).ID, LEVEL_11_DESIRED_EGGS);
		Mission mission12 = new RecordMission(EGG_MISSION+".level12", "Egg Mission", new List<Reward>() {level12Reward}, mommyWorld12.Scores.Values.ElementAt(1).ID, LEVEL_12_DESIRED_EGGS);
		Mission mission13 = new RecordMission(EGG_MISSION+".level13", "Egg Mission", new List<Reward>() {level13Reward}, mommyWorld13.Scores.Values.ElementAt(1).ID, LEVEL_13_DESIRED_EGGS);
		
		// Each level receives exactly one egg mission, in addition to the share mission it got as
		// a template.
		mommyWorld1.AddMission(mission01);
		mommyWorld2.AddMission(mission02);
		mommyWorld3.AddMission(mission03);
		
		mommyWorld4.AddMission(mission04);
		mommyWorld5.AddMission(mission05);
		mommyWorld6.AddMission(mission06);
		mommyWorld7.AddMission(mission07);
		
		// These are the winter levels 8 to 13.
		mommyWorld8.AddMission(mission08);
		mommyWorld9.AddMission(mission09);
		mommyWorld10.AddMission(mission10);
		mommyWorld11.AddMission(mission11);
		mommyWorld12.AddMission(mission12);
		mommyWorld13.AddMission(mission13);
		
		// Gate the winter world after forest world completion:
		Gate winterWorldGate = new WorldCompletionGate(WINTER_WORLD_GATE, forestWorld.ID);
		// The same WorldCompletionGate object is also the sole member of level 8's gate below. The
		// winter world and its first level both stay locked until the forest world is completed.
		winterWorld.Gate = winterWorldGate;
		
		// add gates:
		// forest world:
		Gate mommyWorld1Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_1", mommyWorld1.Scores.Values.ElementAt(1).ID, LEVEL_01_DESIRED_EGGS);
		
		// Each level from 2 on is gated by an AND of two conditions: completion of the previous
		// level, and the previous level's egg record reaching that level's target. The egg
		// RecordGate for level n is built right after level n's gate, ready for level n+1. Level 1
		// has no gate of its own.
		Gate prevLevelCompletionGateMommyWorld2 = new WorldCompletionGate("prevLevelCompletionGate_"+forestWorld.ID+"_level_1", ((Level)forestWorld.GetInnerWorldAt(0)).ID);
		mommyWorld2.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_2", new List<Gate>() {prevLevelCompletionGateMommyWorld2, mommyWorld1Gate});
		Gate mommyWorld2Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_2", mommyWorld2.Scores.Values.ElementAt(1).ID, LEVEL_02_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld3 = new WorldCompletionGate("prevLevelCompletionGate_"+forestWorld.ID+"_level_2", ((Level)forestWorld.GetInnerWorldAt(1)).ID);
		mommyWorld3.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_3", new List<Gate>() {prevLevelCompletionGateMommyWorld3, mommyWorld2Gate});
		Gate mommyWorld3Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_3", mommyWorld3.Scores.Values.ElementAt(1).ID, LEVEL_03_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld4 = new WorldCompletionGate("prevLevelCompletionGate_"+forestWorld.ID+"_level_3", ((Level)forestWorld.GetInnerWorldAt(2)).ID);
		mommyWorld4.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_4", new List<Gate>() {prevLevelCompletionGateMommyWorld4, mommyWorld3Gate});
		Gate mommyWorld4Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_4", mommyWorld4.Scores.Values.ElementAt(1).ID, LEVEL_04_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld5 = new WorldCompletionGate("prevLevelCompletionGate_"+forestWorld.ID+"_level_4", ((Level)forestWorld.GetInnerWorldAt(3)).ID);
		mommyWorld5.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_5", new List<Gate>() {prevLevelCompletionGateMommyWorld5, mommyWorld4Gate});
		Gate mommyWorld5Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_5", mommyWorld5.Scores.Values.ElementAt(1).ID, LEVEL_05_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld6 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_5", ((Level)forestWorld.GetInnerWorldAt(4)).ID);
		mommyWorld6.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_6", new List<Gate>() {prevLevelCompletionGateMommyWorld6, mommyWorld5Gate});
		Gate mommyWorld6Gate = new RecordGate("eggGate_"+forestWorld.ID+"_level_6", mommyWorld6.Scores.Values.ElementAt(1).ID, LEVEL_06_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld7 = new WorldCompletionGate("prevLevelCompletionGate_"+forestWorld.ID+"_level_6", ((Level)forestWorld.GetInnerWorldAt(5)).ID);
		// Level 7 closes the forest chain, and no egg RecordGate is built on it.
		mommyWorld7.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_7", new List<Gate>() {prevLevelCompletionGateMommyWorld7, mommyWorld6Gate});
		
		

		


		// The first winter level depends only on forest world completion, with no egg condition
		// from a previous level.
		mommyWorld8.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_8", new List<Gate>() {winterWorldGate});
		Gate mommyWorld8Gate = new RecordGate("eggGate_"+winterWorld.ID+"_level_2", mommyWorld8.Scores.Values.ElementAt(1).ID, LEVEL_08_DESIRED_EGGS);
		
		// From level 9 on, the winter chain repeats the forest pattern. Level 9 needs level 8
		// completed and level 8's egg record at LEVEL_08_DESIRED_EGGS = 4.
		Gate prevLevelCompletionGateMommyWorld9 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_8", ((Level)winterWorld.GetInnerWorldAt(0)).ID);
		mommyWorld9.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_9", new List<Gate>() {prevLevelCompletionGateMommyWorld9, mommyWorld8Gate});
		Gate mommyWorld9Gate = new RecordGate("eggGate_"+winterWorld.ID+"_level_3", mommyWorld9.Scores.Values.ElementAt(1).ID, LEVEL_09_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld10 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_9", ((Level)winterWorld.GetInnerWorldAt(1)).ID);
		mommyWorld10.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_10", new List<Gate>() {prevLevelCompletionGateMommyWorld10, mommyWorld9Gate});
		Gate mommyWorld10Gate = new RecordGate("eggGate_"+winterWorld.ID+"_level_4", mommyWorld10.Scores.Values.ElementAt(1).ID, LEVEL_10_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld11 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_10", ((Level)winterWorld.GetInnerWorldAt(2)).ID);
		mommyWorld11.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_11", new List<Gate>() {prevLevelCompletionGateMommyWorld11, mommyWorld10Gate});
		Gate mommyWorld11Gate = new RecordGate("eggGate_"+winterWorld.ID+"_level_5", mommyWorld11.Scores.Values.ElementAt(1).ID, LEVEL_11_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld12 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_11", ((Level)winterWorld.GetInnerWorldAt(3)).ID);
		mommyWorld12.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_12", new List<Gate>() {prevLevelCompletionGateMommyWorld12, mommyWorld11Gate});
		Gate mommyWorld12Gate = new RecordGate("eggGate_"+winterWorld.ID+"_level_6", mommyWorld12.Scores.Values.ElementAt(1).ID, LEVEL_12_DESIRED_EGGS);
		
		Gate prevLevelCompletionGateMommyWorld13 = new WorldCompletionGate("prevLevelCompletionGate_"+winterWorld.ID+"_level_12", ((Level)winterWorld.GetInnerWorldAt(4)).ID);
		mommyWorld13.Gate = new GatesListAND("gate_"+forestWorld.ID+"_level_13", new List<Gate>() {prevLevelCompletionGateMommyWorld13, mommyWorld12Gate});

		// add inner worlds:
		mainWorld.AddInnerWorld(forestWorld);
		// The forest world is added first and the winter world second, so they sit at inner
		// indices 0 and 1 of the main world.
		mainWorld.AddInnerWorld(winterWorld);
				
		/*
		 * return main world:
		 */
		return mainWorld;
		
	}

	/// <summary>
	/// Unity calls Start once on an enabled MonoBehaviour before its first frame update. The whole
	/// tree is therefore built and registered at that point.
	/// </summary>
	void Start () {
		World gooseWorld = CreateGooseWorld();
		// SoomlaLevelUp receives the root world, with the forest and winter worlds, their levels,
		// missions and gates reachable beneath it.
		SoomlaLevelUp.Initialize(gooseWorld);
	}
}
