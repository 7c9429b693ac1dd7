// Stand-in for the Steamworks.NET wrapper (Steam store and sign-in service): SteamAPI start/stop, the callback
// queue (Callback<T>.Create, delivered on SteamAPI.RunCallbacks) and the callback structs the stats use.
// Nothing is sent anywhere; everything lives in memory for the session.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>True between Init and Shutdown.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Starts the (local) Steam session; always succeeds here.</summary>
        public static bool Init()
        {
            IsInitialized = true;
            return true;
        }

        /// <summary>Never asks for a relaunch through the Steam client.</summary>
        public static bool RestartAppIfNecessary(AppId_t ownAppId) { return false; }

        public static bool IsSteamRunning() { return IsInitialized; }

        /// <summary>Delivers every callback queued before this call to the registered Callback&lt;T&gt; handlers.</summary>
        public static void RunCallbacks()
        {
            int n;
            lock (pending) n = pending.Count;
            for (int i = 0; i < n; i++)
            {
                Action deliver;
                lock (pending)
                {
                    if (pending.Count == 0) break;
                    deliver = pending.Dequeue();
                }
                deliver();
            }
        }

        /// <summary>Ends the session; undelivered callbacks are dropped. Stats stay for the process.</summary>
        public static void Shutdown()
        {
            IsInitialized = false;
            lock (pending) pending.Clear();
        }

        /// <summary>Queues a callback result for the next RunCallbacks.</summary>
        internal static void Post<T>(T result)
        {
            lock (pending) pending.Enqueue(() => Callback<T>.Dispatch(result));
        }
    }

    /// <summary>A handler for one kind of Steam callback result, registered until Unregister/Dispose.</summary>
    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();

        private DispatchDelegate func;

        public Callback(DispatchDelegate func)
        {
            Register(func);
        }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

        public bool IsRegistered { get { lock (registered) return registered.Contains(this); } }

        public void Register(DispatchDelegate func)
        {
            if (func == null) throw new ArgumentNullException("func");
            this.func = func;
            lock (registered) if (!registered.Contains(this)) registered.Add(this);
        }

        public void Unregister()
        {
            lock (registered) registered.Remove(this);
        }

        public void Dispose() { Unregister(); }

        internal static void Dispatch(T result)
        {
            Callback<T>[] targets;
            lock (registered) targets = registered.ToArray();
            foreach (var cb in targets) cb.func(result);
        }
    }

    /// <summary>Result of SteamUserStats.RequestCurrentStats.</summary>
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    /// <summary>Result of SteamUserStats.StoreStats.</summary>
    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>Sent by StoreStats for each achievement unlocked since the last store (max progress 0 = unlock).</summary>
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}
