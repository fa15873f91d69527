// Stand-in for Steamworks.NET and Steam (a sign-in service and a game's server): user, stats, achievements, leaderboards, kept in this process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0u);
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static explicit operator uint(AppId_t that) { return that.m_AppId; }
        public static bool operator ==(AppId_t x, AppId_t y) { return x.m_AppId == y.m_AppId; }
        public static bool operator !=(AppId_t x, AppId_t y) { return x.m_AppId != y.m_AppId; }
        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object other) { return other is AppId_t && Equals((AppId_t)other); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    // A game id: for an app, the app id in the low 24 bits (type "app" and mod id 0 above).
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(ulong GameID)
        {
            m_GameID = GameID;
        }

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId & 0xFFFFFFul;
        }

        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
        public static explicit operator CGameID(ulong value) { return new CGameID(value); }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0ul);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall != y.m_SteamAPICall; }
        public override bool Equals(object other) { return other is SteamAPICall_t && ((SteamAPICall_t)other).m_SteamAPICall == m_SteamAPICall; }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }

        public override string ToString() { return m_SteamLeaderboard.ToString(); }
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultInvalidPassword = 5,
        k_EResultLoggedInElsewhere = 6,
        k_EResultInvalidProtocolVer = 7,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9,
        k_EResultBusy = 10,
        k_EResultInvalidState = 11,
        k_EResultAccessDenied = 15,
        k_EResultTimeout = 16
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
    }

    // A subscription to a callback type; RunCallbacks hands it every queued callback of that type.
    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        DispatchDelegate m_Func;

        public Callback(DispatchDelegate func)
        {
            Register(func);
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public void Register(DispatchDelegate func)
        {
            if (func == null)
                throw new ArgumentNullException("func");
            m_Func = func;
            if (!SteamAPI.callbacks.Contains(this))
                SteamAPI.callbacks.Add(this);
        }

        public void Unregister()
        {
            SteamAPI.callbacks.Remove(this);
        }

        public void Dispose()
        {
            Unregister();
        }

        internal static void Dispatch(T data)
        {
            foreach (object o in SteamAPI.callbacks.ToArray())
            {
                Callback<T> cb = o as Callback<T>;
                if (cb != null && SteamAPI.callbacks.Contains(cb))
                    cb.m_Func(data);
            }
        }
    }

    // Waits for the result of one call; RunCallbacks hands it the result once the call has completed.
    public sealed class CallResult<T> : IDisposable
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate m_Func;
        SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        public CallResult(APIDispatchDelegate func = null)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
                m_Func = func;
            if (m_Func == null)
                throw new Exception("CallResult function was null, you must either set it in the CallResult Constructor or in Set()");
            m_hAPICall = hAPICall;
            if (hAPICall == SteamAPICall_t.Invalid)
                SteamAPI.callResults.Remove(this);
            else if (!SteamAPI.callResults.Contains(this))
                SteamAPI.callResults.Add(this);
        }

        public void Cancel()
        {
            m_hAPICall = SteamAPICall_t.Invalid;
            SteamAPI.callResults.Remove(this);
        }

        public void Dispose()
        {
            Cancel();
        }

        internal static void Complete(SteamAPICall_t call, T data)
        {
            foreach (object o in SteamAPI.callResults.ToArray())
            {
                CallResult<T> r = o as CallResult<T>;
                if (r != null && r.m_hAPICall == call)
                {
                    r.Cancel();
                    // bIOFailure is always false here; Steam passes true when the call could not
                    // complete.
                    r.m_Func(data, false);
                }
            }
        }
    }

    public static class SteamAPI
    {
        internal static readonly List<object> callbacks = new List<object>();
        internal static readonly List<object> callResults = new List<object>();
        internal static readonly List<Action> queue = new List<Action>();
        internal static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        internal static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        internal static readonly List<string> achievementsToStore = new List<string>();
        internal static readonly Dictionary<string, ulong> leaderboards = new Dictionary<string, ulong>();
        internal static readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();
        internal static readonly HashSet<uint> dlcInstalled = new HashSet<uint>();
        internal static string persona;
        internal static bool statsReceived;
        static ulong lastCall;

        static SteamAPI()
        {
            ResetStandIn();
        }

        // On only when the setting STEAM_STANDIN_USER names a persona.
        internal static bool On { get { return !string.IsNullOrEmpty(persona); } }

        public static bool Init()
        {
            // Steam's Init needs a running Steam client; here it only checks the persona setting
            // and starts nothing.
            return On;
        }

        // Delivers the callbacks and call results queued so far; those queued meanwhile wait for the next call.
        public static void RunCallbacks()
        {
            Action[] batch = queue.ToArray();
            queue.Clear();
            foreach (Action deliver in batch)
                deliver();
        }

        public static void Post<T>(T data) // stand-in only
        {
            queue.Add(() => Callback<T>.Dispatch(data));
        }

        public static void ResetStandIn() // stand-in only
        {
            persona = Environment.GetEnvironmentVariable("STEAM_STANDIN_USER");
            callbacks.Clear();
            callResults.Clear();
            queue.Clear();
            stats.Clear();
            achievements.Clear();
            achievementsToStore.Clear();
            leaderboards.Clear();
            scores.Clear();
            dlcInstalled.Clear();
            statsReceived = false;
            SteamManager.ForgetInstance();
        }

        internal static SteamAPICall_t Call<T>(T result)
        {
            SteamAPICall_t call = new SteamAPICall_t(++lastCall);
            queue.Add(() => CallResult<T>.Complete(call, result));
            return call;
        }

        internal static ulong GameID
        {
            get { return (ulong)new CGameID(SteamUtils.GetAppID()); }
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return SteamAPI.On ? new AppId_t(480u) : AppId_t.Invalid;
        }
    }

    public static class SteamUser
    {
        public static bool BLoggedOn()
        {
            return SteamAPI.On;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamAPI.On ? SteamAPI.persona : string.Empty;
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            // Always "english" while on; Steam gives the language the user picked for the game.
            return SteamAPI.On ? "english" : string.Empty;
        }

        // Not installed unless a test's own call says so.
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return SteamAPI.On && SteamAPI.dlcInstalled.Contains(appID.m_AppId);
        }

        public static void SetDlcInstalled(AppId_t appID, bool installed) // stand-in only (tests)
        {
            if (installed)
                SteamAPI.dlcInstalled.Add(appID.m_AppId);
            else
                SteamAPI.dlcInstalled.Remove(appID.m_AppId);
        }
    }

    // Stats and achievements can be read and written once RequestCurrentStats' answer has been delivered.
    public static class SteamUserStats
    {
        static bool Ready(string name)
        {
            return SteamAPI.On && SteamAPI.statsReceived && !string.IsNullOrEmpty(name);
        }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.On)
                return false;
            UserStatsReceived_t received = new UserStatsReceived_t() { m_nGameID = SteamAPI.GameID, m_eResult = EResult.k_EResultOK };
            SteamAPI.queue.Add(() =>
            {
                SteamAPI.statsReceived = true;
                Callback<UserStatsReceived_t>.Dispatch(received);
            });
            return true;
        }

        public static bool GetStat(string pchName, ref int pData)
        {
            // Any non-empty name works here and a stat never set reads as 0; Steam gives false for
            // a name that is not a stat defined for the app.
            if (!Ready(pchName))
                return false;
            int value;
            pData = SteamAPI.stats.TryGetValue(pchName, out value) ? value : 0;
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!Ready(pchName))
                return false;
            SteamAPI.stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!Ready(pchName))
                return false;
            SteamAPI.achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            // As with stats, any name is accepted, where Steam gives false for an achievement the
            // app does not define.
            if (!Ready(pchName))
                return false;
            bool achieved;
            if (!SteamAPI.achievements.TryGetValue(pchName, out achieved) || !achieved)
            {
                SteamAPI.achievements[pchName] = true;
                if (!SteamAPI.achievementsToStore.Contains(pchName))
                    SteamAPI.achievementsToStore.Add(pchName);
            }
            return true;
        }

        // Queues UserStatsStored_t, then a UserAchievementStored_t for every achievement set since the last store.
        public static bool StoreStats()
        {
            if (!SteamAPI.On || !SteamAPI.statsReceived)
                return false;
            ulong game = SteamAPI.GameID;
            SteamAPI.Post(new UserStatsStored_t() { m_nGameID = game, m_eResult = EResult.k_EResultOK });
            foreach (string name in SteamAPI.achievementsToStore)
                SteamAPI.Post(new UserAchievementStored_t() { m_nGameID = game, m_rgchAchievementName = name });
            SteamAPI.achievementsToStore.Clear();
            return true;
        }

        // The board of that name (made on the first find), as a call result.
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (!SteamAPI.On || string.IsNullOrEmpty(pchLeaderboardName) || pchLeaderboardName.Length > 128)
                return SteamAPICall_t.Invalid;
            ulong handle;
            // Steam's FindLeaderboard answers with m_bLeaderboardFound 0 for a board that does not
            // exist, and only FindOrCreateLeaderboard makes one; here every valid name makes a
            // board and is found.
            if (!SteamAPI.leaderboards.TryGetValue(pchLeaderboardName, out handle))
            {
                handle = (ulong)SteamAPI.leaderboards.Count + 1;
                SteamAPI.leaderboards[pchLeaderboardName] = handle;
            }
            return SteamAPI.Call(new LeaderboardFindResult_t() { m_hSteamLeaderboard = new SteamLeaderboard_t(handle), m_bLeaderboardFound = 1 });
        }

        // Records the score (KeepBest keeps the larger one) and answers with a LeaderboardScoreUploaded_t call result.
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod,
            int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            // pScoreDetails and cScoreDetailsCount are ignored, one score is kept per board rather
            // than per user, and KeepBest always keeps the larger score, where Steam follows the
            // board's sort order.
            ulong board = hSteamLeaderboard.m_SteamLeaderboard;
            if (!SteamAPI.On || !SteamAPI.leaderboards.ContainsValue(board))
                return SteamAPICall_t.Invalid;
            int old;
            bool had = SteamAPI.scores.TryGetValue(board, out old);
            bool change = !had || (eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate ? nScore != old : nScore > old);
            if (change)
                SteamAPI.scores[board] = nScore;
            return SteamAPI.Call(new LeaderboardScoreUploaded_t()
            {
                m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore, m_bScoreChanged = (byte)(change ? 1 : 0)
            });
        }

        public static int? LeaderboardScore(string name) // stand-in only
        {
            ulong board;
            int score;
            if (name != null && SteamAPI.leaderboards.TryGetValue(name, out board) && SteamAPI.scores.TryGetValue(board, out score))
                return score;
            return null;
        }
    }
}
