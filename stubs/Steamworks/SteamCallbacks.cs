// Stand-in for the Steam client (Steamworks.NET API): callback registration and the queue of results that SteamManager delivers.
using System;
using System.Collections.Generic;

public static class SteamCallbacks
{
    public static readonly CallbackList<Steamworks.UserStatsReceived_t> UserStatsReceived_t = new CallbackList<Steamworks.UserStatsReceived_t>();
    public static readonly CallbackList<Steamworks.UserStatsStored_t> UserStatsStored_t = new CallbackList<Steamworks.UserStatsStored_t>();
    public static readonly CallbackList<Steamworks.UserAchievementStored_t> UserAchievementStored_t = new CallbackList<Steamworks.UserAchievementStored_t>();

    private static readonly Queue<Action> queued = new Queue<Action>();

    public sealed class CallbackList<T>
    {
        private readonly List<Action<T>> handlers = new List<Action<T>>();

        public void RegisterCallback(Action<T> handler)
        {
            handlers.Add(handler);
        }

        public void UnregisterCallback(Action<T> handler)
        {
            handlers.Remove(handler);
        }

        internal void Invoke(T data)
        {
            foreach (Action<T> handler in handlers.ToArray())
            {
                handler(data);
            }
        }
    }

    internal static void Post<T>(CallbackList<T> list, T data)
    {
        queued.Enqueue(() => list.Invoke(data));
    }

    internal static void ClearQueue()
    {
        queued.Clear();
    }

    /// <summary>Delivers what was queued before this call; results queued meanwhile wait for the next one.</summary>
    internal static void RunQueued()
    {
        for (int count = queued.Count; count > 0; count--)
        {
            queued.Dequeue()();
        }
    }
}
