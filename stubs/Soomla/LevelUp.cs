// Stand-in written for this project: a small replacement for the Soomla levelup library (worlds,
// levels, scores, gates, missions, rewards that give store items). It is not the Soomla library
// itself. The player's progress is kept in memory, in static dictionaries keyed by id, so a tree
// built again with the same ids keeps it.

using System;
using System.Collections.Generic;
using Soomla.Profile;
using Soomla.Store;

namespace Soomla.Levelup
{
    // ---------------------------------------------------------------- progress

    /// <summary>
    /// The player's progress, keyed by id: score records, completed worlds, mission completions,
    /// opened gates.
    /// </summary>
    internal static class LevelUpProgress
    {
        internal static readonly Dictionary<string, (double Value, bool HigherBetter)> Records =
            new Dictionary<string, (double Value, bool HigherBetter)>();
        internal static readonly HashSet<string> CompletedWorlds = new HashSet<string>();
        internal static readonly Dictionary<string, int> MissionCompletions = new Dictionary<string, int>();
        internal static readonly HashSet<string> OpenedGates = new HashSet<string>();

        internal static bool HasRecordReached(string scoreId, double desired)
        {
            (double Value, bool HigherBetter) record;
            if (scoreId == null || !Records.TryGetValue(scoreId, out record))
            {
                return false;
            }
            return record.HigherBetter ? record.Value >= desired : record.Value <= desired;
        }

        internal static void Clear()
        {
            Records.Clear();
            CompletedWorlds.Clear();
            MissionCompletions.Clear();
            OpenedGates.Clear();
        }
    }

    // ---------------------------------------------------------------- entry point

    public static class SoomlaLevelUp
    {
        private static World initialWorld;

        /// <summary>
        /// Keeps the tree (built fully beforehand), opens any gate whose condition already holds,
        /// then raises OnLevelUpInitialized.
        /// </summary>
        public static void Initialize(World initialWorld)
        {
            SoomlaLevelUp.initialWorld = initialWorld;
            if (initialWorld != null)
            {
                initialWorld.CheckGates();
            }
            LevelUpEvents.RaiseLevelUpInitialized();
        }

        /// <summary>
        /// Any world or level of the tree by id; null when absent or before Initialize.
        /// </summary>
        public static World GetWorld(string worldId)
        {
            return initialWorld == null ? null : initialWorld.Find(worldId);
        }

        internal static void Clear()
        {
            initialWorld = null;
            LevelUpProgress.Clear();
            LevelUpEvents.ClearSubscribers();
        }
    }

    // ---------------------------------------------------------------- worlds and levels

    public class World : SoomlaEntity
    {
        private readonly List<World> innerWorlds = new List<World>();
        private readonly List<Mission> missions = new List<Mission>();
        private World parent;

        public Gate Gate { get; set; }

        /// <summary>
        /// Scores by id. Only ever added to, so they enumerate in the order they were added
        /// (callers take them by position with Scores.Values.ElementAt(i)).
        /// </summary>
        public Dictionary<string, Score> Scores { get; private set; }

        public World(string id) : this(id, null, null, null, null)
        {
        }

        public World(string id, Gate gate, Dictionary<string, World> innerWorlds, Dictionary<string, Score> scores, List<Mission> missions)
            : base(id, "", "")
        {
            Gate = gate;
            Scores = new Dictionary<string, Score>();
            if (innerWorlds != null)
            {
                foreach (World world in innerWorlds.Values)
                {
                    AddInnerWorld(world);
                }
            }
            if (scores != null)
            {
                foreach (Score score in scores.Values)
                {
                    Scores.Add(score.ID, score);
                }
            }
            if (missions != null)
            {
                foreach (Mission mission in missions)
                {
                    AddMission(mission);
                }
            }
        }

        public void AddInnerWorld(World world)
        {
            world.parent = this;
            innerWorlds.Add(world);
        }

        public World GetInnerWorldAt(int index)
        {
            return innerWorlds[index];
        }

        public void AddMission(Mission mission)
        {
            missions.Add(mission);
        }

        /// <summary>
        /// Adds count levels as inner worlds, each with its own copies of the score and mission
        /// templates (same order). Level id: world id + "_level" + n (from 1); score and mission
        /// ids: level id + "_" + template id.
        /// </summary>
        public void BatchAddLevelsWithTemplates(int count, Gate gate, List<Score> scoreTemplates, List<Mission> missionTemplates)
        {
            int first = innerWorlds.Count + 1;
            for (int n = first; n < first + count; n++)
            {
                string levelId = ID + "_level" + n;
                Dictionary<string, string> scoreIds = new Dictionary<string, string>();
                Dictionary<string, Score> scores = new Dictionary<string, Score>();
                if (scoreTemplates != null)
                {
                    foreach (Score template in scoreTemplates)
                    {
                        Score score = template.CopyWithId(levelId + "_" + template.ID);
                        scoreIds[template.ID] = score.ID;
                        scores.Add(score.ID, score);
                    }
                }
                List<Mission> missions = new List<Mission>();
                if (missionTemplates != null)
                {
                    foreach (Mission template in missionTemplates)
                    {
                        missions.Add(template.CopyWithId(levelId + "_" + template.ID, scoreIds));
                    }
                }
                AddInnerWorld(new Level(levelId, gate, scores, missions));
            }
        }

        /// <summary>
        /// Marks the world (or level) completed or not. Setting it raises OnWorldCompleted and
        /// opens the gates that were waiting for it.
        /// </summary>
        public void SetCompleted(bool completed)
        {
            if (!completed)
            {
                LevelUpProgress.CompletedWorlds.Remove(ID);
                return;
            }
            LevelUpProgress.CompletedWorlds.Add(ID);
            LevelUpEvents.RaiseWorldCompleted(this);
            Root.CheckGates();
        }

        public bool IsCompleted()
        {
            return LevelUpProgress.CompletedWorlds.Contains(ID);
        }

        /// <summary>
        /// True when there is no gate or the gate is open.
        /// </summary>
        public bool CanStart()
        {
            return Gate == null || Gate.IsOpen();
        }

        internal World Root
        {
            get
            {
                World world = this;
                while (world.parent != null)
                {
                    world = world.parent;
                }
                return world;
            }
        }

        internal World Find(string worldId)
        {
            if (ID == worldId)
            {
                return this;
            }
            foreach (World inner in innerWorlds)
            {
                World found = inner.Find(worldId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens every gate of this world and the worlds inside it whose condition now holds.
        /// </summary>
        internal void CheckGates()
        {
            if (Gate != null)
            {
                Gate.OpenIfReady();
            }
            foreach (World inner in innerWorlds)
            {
                inner.CheckGates();
            }
        }

        /// <summary>
        /// Lets every mission of this world and the worlds inside it react to the end of a level.
        /// A mission instance listed in two worlds is checked once.
        /// </summary>
        internal void CheckMissions(Level endedLevel, HashSet<Mission> checkedMissions)
        {
            foreach (Mission mission in missions)
            {
                if (checkedMissions.Add(mission))
                {
                    mission.CheckOnLevelEnd(endedLevel);
                }
            }
            foreach (World inner in innerWorlds)
            {
                inner.CheckMissions(endedLevel, checkedMissions);
            }
        }
    }

    public class Level : World
    {
        public enum LevelState
        {
            Idle,
            Running,
            Paused,
            Ended,
            Completed,
            // Same value as Running: a level that has started and not ended. LevelUpHandler
            // reads it as Started, InGameLevelController as Running.
            Started = Running,
        }

        public LevelState State { get; private set; }

        public Level(string id) : this(id, null, null, null)
        {
        }

        public Level(string id, Gate gate, Dictionary<string, Score> scores, List<Mission> missions)
            : base(id, gate, null, scores, missions)
        {
            State = LevelState.Idle;
        }

        /// <summary>
        /// Returns false when the level cannot start (gate shut); otherwise it is running.
        /// </summary>
        public bool Start()
        {
            if (!CanStart())
            {
                return false;
            }
            State = LevelState.Running;
            LevelUpEvents.RaiseLevelStarted(this);
            return true;
        }

        /// <summary>
        /// Each score keeps its best value as its record and goes back to 0; the level is marked
        /// completed when asked; missions and gates are checked; OnLevelEnded is raised.
        /// </summary>
        public void End(bool completed)
        {
            foreach (Score score in Scores.Values)
            {
                score.RecordAndReset();
            }
            State = completed ? LevelState.Completed : LevelState.Ended;

            World root = Root;
            root.CheckMissions(this, new HashSet<Mission>());
            if (completed)
            {
                // Also checks the gates.
                SetCompleted(true);
            }
            else
            {
                root.CheckGates();
            }

            LevelUpEvents.RaiseLevelEnded(this);
        }
    }

    // ---------------------------------------------------------------- scores

    public class Score : SoomlaEntity
    {
        private double tempScore;

        public bool HigherBetter { get; private set; }

        public Score(string id, string name, bool higherBetter) : base(id, name, "")
        {
            HigherBetter = higherBetter;
        }

        public void Inc(double amount)
        {
            tempScore += amount;
        }

        public void Dec(double amount)
        {
            tempScore -= amount;
        }

        public void SetTempScore(double score)
        {
            tempScore = score;
        }

        public double GetTempScore()
        {
            return tempScore;
        }

        /// <summary>
        /// Best value recorded at the end of a level; 0 while none was recorded.
        /// </summary>
        public double Record
        {
            get
            {
                (double Value, bool HigherBetter) record;
                return LevelUpProgress.Records.TryGetValue(ID, out record) ? record.Value : 0;
            }
        }

        /// <summary>
        /// True when a record was made that is at least as good as value.
        /// </summary>
        public bool HasRecordReached(double value)
        {
            return LevelUpProgress.HasRecordReached(ID, value);
        }

        internal void RecordAndReset()
        {
            (double Value, bool HigherBetter) record;
            bool hasRecord = LevelUpProgress.Records.TryGetValue(ID, out record);
            bool better = HigherBetter ? tempScore > record.Value : tempScore < record.Value;
            if (!hasRecord || better)
            {
                LevelUpProgress.Records[ID] = (tempScore, HigherBetter);
            }
            tempScore = 0;
        }

        internal Score CopyWithId(string id)
        {
            Score copy = (Score)MemberwiseClone();
            copy.ID = id;
            copy.tempScore = 0;
            return copy;
        }
    }

    // ---------------------------------------------------------------- gates

    public abstract class Gate : SoomlaEntity
    {
        protected Gate(string id) : base(id, "", "")
        {
        }

        /// <summary>
        /// Open once opened, or when its condition holds now.
        /// </summary>
        public bool IsOpen()
        {
            return LevelUpProgress.OpenedGates.Contains(ID) || CanOpen();
        }

        protected abstract bool CanOpen();

        /// <summary>
        /// Marks the gate opened and raises OnGateOpened the first time its condition holds.
        /// </summary>
        internal virtual void OpenIfReady()
        {
            if (!LevelUpProgress.OpenedGates.Contains(ID) && CanOpen())
            {
                LevelUpProgress.OpenedGates.Add(ID);
                LevelUpEvents.RaiseGateOpened(this);
            }
        }
    }

    /// <summary>
    /// Opens when the score's record reaches the desired value.
    /// </summary>
    public class RecordGate : Gate
    {
        public string AssociatedScoreId { get; private set; }
        public double DesiredRecord { get; private set; }

        public RecordGate(string id, string scoreId, double desiredRecord) : base(id)
        {
            AssociatedScoreId = scoreId;
            DesiredRecord = desiredRecord;
        }

        protected override bool CanOpen()
        {
            return LevelUpProgress.HasRecordReached(AssociatedScoreId, DesiredRecord);
        }
    }

    /// <summary>
    /// Opens when the world (or level) is completed.
    /// </summary>
    public class WorldCompletionGate : Gate
    {
        public string AssociatedWorldId { get; private set; }

        public WorldCompletionGate(string id, string worldId) : base(id)
        {
            AssociatedWorldId = worldId;
        }

        protected override bool CanOpen()
        {
            return AssociatedWorldId != null && LevelUpProgress.CompletedWorlds.Contains(AssociatedWorldId);
        }
    }

    /// <summary>
    /// Opens when all its gates are open.
    /// </summary>
    public class GatesListAND : Gate
    {
        private readonly List<Gate> gates;

        public GatesListAND(string id, List<Gate> gates) : base(id)
        {
            this.gates = gates ?? new List<Gate>();
        }

        protected override bool CanOpen()
        {
            foreach (Gate gate in gates)
            {
                if (!gate.IsOpen())
                {
                    return false;
                }
            }
            return true;
        }

        internal override void OpenIfReady()
        {
            foreach (Gate gate in gates)
            {
                gate.OpenIfReady();
            }
            base.OpenIfReady();
        }
    }

    // ---------------------------------------------------------------- missions

    public abstract class Mission : SoomlaEntity
    {
        public Schedule Schedule { get; set; }
        public List<Reward> Rewards { get; private set; }

        protected Mission(string id, string name, List<Reward> rewards) : base(id, name, "")
        {
            Rewards = rewards ?? new List<Reward>();
            Schedule = Schedule.AnyTimeOnce();
        }

        /// <summary>
        /// Called after a level ended (its records are saved).
        /// </summary>
        internal virtual void CheckOnLevelEnd(Level endedLevel)
        {
        }

        /// <summary>
        /// Completes the mission if its schedule allows: gives its rewards, then raises
        /// OnMissionCompleted.
        /// </summary>
        protected void Complete()
        {
            int times;
            LevelUpProgress.MissionCompletions.TryGetValue(ID, out times);
            if (Schedule != null && !Schedule.Approve(times))
            {
                return;
            }
            LevelUpProgress.MissionCompletions[ID] = times + 1;
            foreach (Reward reward in Rewards)
            {
                reward.Give();
            }
            LevelUpEvents.RaiseMissionCompleted(this);
        }

        internal virtual Mission CopyWithId(string id, Dictionary<string, string> scoreIds)
        {
            Mission copy = (Mission)MemberwiseClone();
            copy.ID = id;
            return copy;
        }
    }

    /// <summary>
    /// Completes when the level holding the score ends with the score's record at the desired
    /// value.
    /// </summary>
    public class RecordMission : Mission
    {
        public string AssociatedScoreId { get; private set; }
        public double DesiredRecord { get; private set; }

        public RecordMission(string id, string name, List<Reward> rewards, string scoreId, double desiredRecord)
            : base(id, name, rewards)
        {
            AssociatedScoreId = scoreId;
            DesiredRecord = desiredRecord;
        }

        internal override void CheckOnLevelEnd(Level endedLevel)
        {
            if (AssociatedScoreId != null && endedLevel.Scores.ContainsKey(AssociatedScoreId)
                && LevelUpProgress.HasRecordReached(AssociatedScoreId, DesiredRecord))
            {
                Complete();
            }
        }

        internal override Mission CopyWithId(string id, Dictionary<string, string> scoreIds)
        {
            RecordMission copy = (RecordMission)base.CopyWithId(id, scoreIds);
            string scoreId;
            if (AssociatedScoreId != null && scoreIds.TryGetValue(AssociatedScoreId, out scoreId))
            {
                copy.AssociatedScoreId = scoreId;
            }
            return copy;
        }
    }

    /// <summary>
    /// Completes on a "like" of a page on a social network, which never happens in this stand-in.
    /// </summary>
    public class SocialLikeMission : Mission
    {
        public SocialLikeMission(string id, string name, List<Reward> rewards, Provider provider, string pageName)
            : base(id, name, rewards)
        {
        }
    }

    /// <summary>
    /// Completes on a status update on a social network, which never happens in this stand-in.
    /// </summary>
    public class SocialStatusMission : Mission
    {
        public SocialStatusMission(string id, string name, List<Reward> rewards, Provider provider, string status)
            : base(id, name, rewards)
        {
        }
    }

    // ---------------------------------------------------------------- rewards

    /// <summary>
    /// Gives amount of a store item (a currency pack gives its currency).
    /// </summary>
    public class VirtualItemReward : Reward
    {
        public string AssociatedItemId { get; private set; }
        public int Amount { get; private set; }

        public VirtualItemReward(string id, string name, string associatedItemId, int amount)
            : base(id, name)
        {
            AssociatedItemId = associatedItemId;
            Amount = amount;
        }

        protected override void GiveInner()
        {
            StoreInventory.GiveItem(AssociatedItemId, Amount);
        }
    }

    // ---------------------------------------------------------------- events

    public static class LevelUpEvents
    {
        public static event Action OnLevelUpInitialized;
        public static event Action<World> OnWorldCompleted;
        public static event Action<Mission> OnMissionCompleted;
        public static event Action<Level> OnLevelStarted;
        public static event Action<Level> OnLevelEnded;
        public static event Action<Gate> OnGateOpened;

        internal static void RaiseLevelUpInitialized()
        {
            OnLevelUpInitialized?.Invoke();
        }

        internal static void RaiseWorldCompleted(World world)
        {
            OnWorldCompleted?.Invoke(world);
        }

        internal static void RaiseMissionCompleted(Mission mission)
        {
            OnMissionCompleted?.Invoke(mission);
        }

        internal static void RaiseLevelStarted(Level level)
        {
            OnLevelStarted?.Invoke(level);
        }

        internal static void RaiseLevelEnded(Level level)
        {
            OnLevelEnded?.Invoke(level);
        }

        internal static void RaiseGateOpened(Gate gate)
        {
            OnGateOpened?.Invoke(gate);
        }

        internal static void ClearSubscribers()
        {
            OnLevelUpInitialized = null;
            OnWorldCompleted = null;
            OnMissionCompleted = null;
            OnLevelStarted = null;
            OnLevelEnded = null;
            OnGateOpened = null;
        }
    }
}
