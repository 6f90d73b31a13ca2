// Stand-in written for this project: a small replacement for the core part of the Soomla
// store / levelup / profile library (entities, rewards, schedules, core events). It is not the
// Soomla library itself; it only offers what the game's scripts in src/ call, kept in memory.

using System;
using System.Collections.Generic;

namespace Soomla
{
    /// <summary>
    /// Base of everything that has an id: store items, rewards, worlds, scores, gates, missions.
    /// </summary>
    public abstract class SoomlaEntity
    {
        public string ID { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }

        protected SoomlaEntity(string id, string name, string description)
        {
            ID = id;
            Name = name ?? "";
            Description = description ?? "";
        }
    }

    /// <summary>
    /// How many times a reward may be given or a mission completed.
    /// </summary>
    public class Schedule
    {
        // 0 means no limit.
        private readonly int limit;

        private Schedule(int limit)
        {
            this.limit = limit;
        }

        public static Schedule AnyTimeOnce()
        {
            return new Schedule(1);
        }

        public static Schedule AnyTimeUnLimited()
        {
            return new Schedule(0);
        }

        internal bool Approve(int timesDone)
        {
            return limit == 0 || timesDone < limit;
        }
    }

    /// <summary>
    /// Something given to the player. Given at most as often as its Schedule allows (once by default);
    /// the count of times given is kept per reward id.
    /// </summary>
    public abstract class Reward : SoomlaEntity
    {
        private static readonly Dictionary<string, int> timesGiven = new Dictionary<string, int>();

        public Schedule Schedule { get; set; }

        protected Reward(string id, string name) : base(id, name, "")
        {
            Schedule = Schedule.AnyTimeOnce();
        }

        /// <summary>
        /// Gives the reward if its schedule allows it. Returns true when it was given.
        /// </summary>
        public bool Give()
        {
            int times;
            timesGiven.TryGetValue(ID, out times);
            if (Schedule != null && !Schedule.Approve(times))
            {
                return false;
            }
            GiveInner();
            timesGiven[ID] = times + 1;
            CoreEvents.RaiseRewardGiven(this);
            return true;
        }

        protected abstract void GiveInner();

        internal static void ClearGiven()
        {
            timesGiven.Clear();
        }
    }

    public static class CoreEvents
    {
        public static event Action<Reward> OnRewardGiven;

        internal static void RaiseRewardGiven(Reward reward)
        {
            OnRewardGiven?.Invoke(reward);
        }

        internal static void ClearSubscribers()
        {
            OnRewardGiven = null;
        }
    }

    /// <summary>
    /// For tests only: clears all the stand-in's static state (store catalogue, balances,
    /// initialized flag, paid-billing switch, levelup tree and progress, rewards given, and every
    /// event's subscribers).
    /// </summary>
    internal static class SoomlaStandIn
    {
        internal static void Reset()
        {
            Soomla.Store.SoomlaStore.Clear();
            Soomla.Levelup.SoomlaLevelUp.Clear();
            Reward.ClearGiven();
            CoreEvents.ClearSubscribers();
            Soomla.Profile.ProfileEvents.ClearSubscribers();
        }
    }
}
