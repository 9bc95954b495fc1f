// Stand-in for the Epic Online Services C# SDK (the property-style API before 1.15) as the scripts call it:
// platform, logging, auth, connect, stats and achievements.
// A plain stand-in of an online sign-in service, kept in memory: logins with a token succeed (an empty one is
// refused as invalid parameters), calls complete on a later PlatformInterface.Tick() like the real SDK, stats
// and unlocked achievements are kept per product user and readable host-side through PlatformInterface.Stats
// and PlatformInterface.UnlockedAchievements.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Epic.OnlineServices
{
    public enum Result { Success, InvalidUser, InvalidParameters }

    public enum ExternalCredentialType { Epic }

    public class EpicAccountId
    {
        internal readonly string id;
        internal EpicAccountId(string id) { this.id = id; }
        public override string ToString() { return id; }
    }

    public class ProductUserId
    {
        internal readonly string id;
        internal ProductUserId(string id) { this.id = id; }

        /// <summary>
        /// Here the incoming buffer length is ignored and the result is always Success. The real
        /// SDK reports LimitExceeded when the given buffer is too short for the id and its
        /// terminator.
        /// </summary>
        public Result ToString(StringBuilder outBuffer, ref int inOutBufferLength)
        {
            outBuffer.Clear().Append(id);
            inOutBufferLength = id.Length + 1;
            return Result.Success;
        }

        public override string ToString() { return id; }
    }

    internal static class Ids
    {
        // A stable 32-hex id for a key.
        public static string Hex(string key)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key))).ToLowerInvariant();
        }
    }
}

namespace Epic.OnlineServices.Logging
{
    public enum LogCategory { AllCategories }
    public enum LogLevel { Off = 0, Fatal = 100, Error = 200, Warning = 300, Info = 400, Verbose = 500, VeryVerbose = 600 }

    public class LogMessage
    {
        public string Category { get; set; }
        public string Message { get; set; }
        public LogLevel Level { get; set; }
    }

    public delegate void LogMessageFunc(LogMessage message);

    public static class LoggingInterface
    {
        static LogLevel level = LogLevel.Warning;
        static LogMessageFunc callback;
        static LoggingInterface() { Host.OnReset(() => { level = LogLevel.Warning; callback = null; }); }

        public static Result SetLogLevel(LogCategory logCategory, LogLevel logLevel) { level = logLevel; return Result.Success; }
        public static Result SetCallback(LogMessageFunc callback) { LoggingInterface.callback = callback; return Result.Success; }

        internal static void Log(LogLevel messageLevel, string message)
        {
            if (callback != null && messageLevel <= level) {
                callback(new LogMessage { Category = "LogEOS", Level = messageLevel, Message = message });
            }
        }
    }
}

namespace Epic.OnlineServices.Platform
{
    using Epic.OnlineServices.Achievements;
    using Epic.OnlineServices.Auth;
    using Epic.OnlineServices.Connect;
    using Epic.OnlineServices.Stats;

    [Flags]
    public enum PlatformFlags : ulong { None = 0, LoadingInEditor = 1 }

    public class InitializeOptions
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }

    public class ClientCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class Options
    {
        public string ProductId { get; set; }
        public string SandboxId { get; set; }
        public ClientCredentials ClientCredentials { get; set; }
        public bool IsServer { get; set; }
        public string DeploymentId { get; set; }
        public PlatformFlags Flags { get; set; }
    }

    public class PlatformInterface
    {
        // Host-side: per product user id, stat name -> last ingested amount, and the unlocked achievement ids.
        public static readonly Dictionary<string, Dictionary<string, int>> Stats = new Dictionary<string, Dictionary<string, int>>();
        public static readonly Dictionary<string, HashSet<string>> UnlockedAchievements = new Dictionary<string, HashSet<string>>();

        // The service's accounts: access token -> Epic account, external key -> product user.
        internal static readonly Dictionary<string, EpicAccountId> Tokens = new Dictionary<string, EpicAccountId>();
        internal static readonly Dictionary<string, ProductUserId> ProductUsers = new Dictionary<string, ProductUserId>();

        static PlatformInterface()
        {
            Host.OnReset(() => { Stats.Clear(); UnlockedAchievements.Clear(); Tokens.Clear(); ProductUsers.Clear(); });
        }

        readonly List<Action> pending = new List<Action>();
        readonly AuthInterface auth;
        readonly ConnectInterface connect;
        readonly StatsInterface stats;
        readonly AchievementsInterface achievements;

        PlatformInterface()
        {
            auth = new AuthInterface(this);
            connect = new ConnectInterface(this);
            stats = new StatsInterface(this);
            achievements = new AchievementsInterface(this);
        }

        /// <summary>
        /// Always returns Success in this stub, even when called again. The real SDK returns
        /// AlreadyConfigured on a second Initialize.
        /// </summary>
        public static Result Initialize(InitializeOptions options) { return Result.Success; }
        public static PlatformInterface Create(Options options) { return options == null ? null : new PlatformInterface(); }
        public static Result Shutdown() { return Result.Success; }

        public AuthInterface GetAuthInterface() { return auth; }
        public ConnectInterface GetConnectInterface() { return connect; }
        public StatsInterface GetStatsInterface() { return stats; }
        public AchievementsInterface GetAchievementsInterface() { return achievements; }

        // Runs the callbacks queued before this call; those they queue run on the next Tick.
        public void Tick()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action a in due) a();
        }

        public void Release() { pending.Clear(); }

        internal void Queue(Action callback) { pending.Add(callback); }

        internal static bool IsKnown(ProductUserId userId)
        {
            return userId != null && ProductUsers.ContainsValue(userId);
        }
    }
}

namespace Epic.OnlineServices.Auth
{
    using Epic.OnlineServices.Platform;

    public enum LoginCredentialType { Password, ExchangeCode, Developer }

    public class Credentials
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public LoginCredentialType Type { get; set; }
    }

    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
    }

    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public class CopyUserAuthTokenOptions { }

    public class Token
    {
        public string AccessToken { get; set; }
        public EpicAccountId AccountId { get; set; }
    }

    public class AuthInterface
    {
        readonly PlatformInterface platform;
        internal AuthInterface(PlatformInterface platform) { this.platform = platform; }

        /// <summary>
        /// Any non-empty token logs in, whatever the type or Id; the real service verifies the
        /// credentials. The account id is hashed from type, Id and token, so the same credentials
        /// always give the same account. Its "eat-" access token is recorded in Tokens, which is
        /// what Connect Login and CopyUserAuthToken later look up.
        /// </summary>
        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            Credentials c = options?.Credentials;
            EpicAccountId account = null;
            if (c != null && !string.IsNullOrEmpty(c.Token)) {
                account = new EpicAccountId(Ids.Hex("epic:" + c.Type + ":" + c.Id + ":" + c.Token));
                PlatformInterface.Tokens["eat-" + account.id] = account;
            }
            platform.Queue(() => completionDelegate(new LoginCallbackInfo {
                ResultCode = account != null ? Result.Success : Result.InvalidParameters,
                ClientData = clientData,
                LocalUserId = account
            }));
        }

        public Result CopyUserAuthToken(CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token outUserAuthToken)
        {
            outUserAuthToken = null;
            if (localUserId == null || !PlatformInterface.Tokens.ContainsKey("eat-" + localUserId.id)) return Result.InvalidUser;
            outUserAuthToken = new Token { AccessToken = "eat-" + localUserId.id, AccountId = localUserId };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Connect
{
    using Epic.OnlineServices.Logging;
    using Epic.OnlineServices.Platform;

    public class Credentials
    {
        public string Token { get; set; }
        public ExternalCredentialType Type { get; set; }
    }

    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
    }

    public class ContinuanceToken
    {
        internal readonly string key;
        internal ContinuanceToken(string key) { this.key = key; }
    }

    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public class CreateUserOptions
    {
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public class CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);

    public class ConnectInterface
    {
        readonly PlatformInterface platform;
        internal ConnectInterface(PlatformInterface platform) { this.platform = platform; }

        static ProductUserId UserFor(string key)
        {
            if (!PlatformInterface.ProductUsers.TryGetValue(key, out ProductUserId user)) {
                PlatformInterface.ProductUsers[key] = user = new ProductUserId(Ids.Hex("puid:" + key));
            }
            return user;
        }

        // An access token issued by the Auth login maps to a product user (made on first use); any other
        // external token is an unknown user and gets a continuance token for CreateUser.
        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            string token = options?.Credentials?.Token;
            LoginCallbackInfo info = new LoginCallbackInfo { ClientData = clientData };
            if (token != null && PlatformInterface.Tokens.TryGetValue(token, out EpicAccountId account)) {
                info.ResultCode = Result.Success;
                info.LocalUserId = UserFor(account.id);
            }
            else {
                info.ResultCode = Result.InvalidUser;
                info.ContinuanceToken = new ContinuanceToken("ext:" + token);
                LoggingInterface.Log(LogLevel.Warning, "Connect login: no product user for this external account");
            }
            platform.Queue(() => completionDelegate(info));
        }

        public void CreateUser(CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            ContinuanceToken t = options?.ContinuanceToken;
            ProductUserId user = t != null ? UserFor(t.key) : null;
            platform.Queue(() => completionDelegate(new CreateUserCallbackInfo {
                ResultCode = user != null ? Result.Success : Result.InvalidParameters,
                ClientData = clientData,
                LocalUserId = user
            }));
        }
    }
}

namespace Epic.OnlineServices.Stats
{
    using Epic.OnlineServices.Logging;
    using Epic.OnlineServices.Platform;

    public class IngestData
    {
        public string StatName { get; set; }
        public int IngestAmount { get; set; }
    }

    public class IngestStatOptions
    {
        public ProductUserId UserId { get; set; }
        public IngestData[] Stats { get; set; }
    }

    public class IngestStatCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId UserId { get; set; }
    }

    public delegate void OnIngestStatCompleteCallback(IngestStatCompleteCallbackInfo data);

    public class QueryStatsOptions
    {
        public ProductUserId UserId { get; set; }
        public long StartTime { get; set; } = -1;
        public long EndTime { get; set; } = -1;
        public string[] StatNames { get; set; }
    }

    public class OnQueryStatsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId UserId { get; set; }
    }

    public delegate void OnQueryStatsCompleteCallback(OnQueryStatsCompleteCallbackInfo data);

    public class StatsInterface
    {
        readonly PlatformInterface platform;
        internal StatsInterface(PlatformInterface platform) { this.platform = platform; }

        public void IngestStat(IngestStatOptions options, object clientData, OnIngestStatCompleteCallback completionDelegate)
        {
            ProductUserId user = options?.UserId;
            bool known = PlatformInterface.IsKnown(user);
            if (known) {
                if (!PlatformInterface.Stats.TryGetValue(user.id, out Dictionary<string, int> stats)) {
                    PlatformInterface.Stats[user.id] = stats = new Dictionary<string, int>();
                }
                // Each amount replaces the stored one, so ingesting 3 and then 5 leaves 5. The
                // real service combines ingests by the stat's aggregation type (sum, latest, min
                // or max).
                foreach (IngestData d in options.Stats ?? new IngestData[0]) stats[d.StatName] = d.IngestAmount;
            }
            else LoggingInterface.Log(LogLevel.Warning, "IngestStat: invalid user");
            platform.Queue(() => completionDelegate(new IngestStatCompleteCallbackInfo {
                ResultCode = known ? Result.Success : Result.InvalidUser, ClientData = clientData, UserId = user
            }));
        }

        /// <summary>
        /// Only reports whether the user is known; nothing is fetched or cached here. The real SDK
        /// downloads the user's stats into a local cache on query.
        /// </summary>
        public void QueryStats(QueryStatsOptions options, object clientData, OnQueryStatsCompleteCallback completionDelegate)
        {
            ProductUserId user = options?.UserId;
            bool known = PlatformInterface.IsKnown(user);
            if (!known) LoggingInterface.Log(LogLevel.Warning, "QueryStats: invalid user");
            platform.Queue(() => completionDelegate(new OnQueryStatsCompleteCallbackInfo {
                ResultCode = known ? Result.Success : Result.InvalidUser, ClientData = clientData, UserId = user
            }));
        }
    }
}

namespace Epic.OnlineServices.Achievements
{
    using Epic.OnlineServices.Logging;
    using Epic.OnlineServices.Platform;

    public class UnlockAchievementsOptions
    {
        public ProductUserId UserId { get; set; }
        public string[] AchievementIds { get; set; }
    }

    public class OnUnlockAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId UserId { get; set; }
        public uint AchievementsCount { get; set; }
    }

    public delegate void OnUnlockAchievementsCompleteCallback(OnUnlockAchievementsCompleteCallbackInfo data);

    public class GetUnlockedAchievementCountOptions
    {
        public ProductUserId UserId { get; set; }
    }

    public class AchievementsInterface
    {
        readonly PlatformInterface platform;
        internal AchievementsInterface(PlatformInterface platform) { this.platform = platform; }

        public void UnlockAchievements(UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            ProductUserId user = options?.UserId;
            bool known = PlatformInterface.IsKnown(user);
            uint count = 0;
            if (known) {
                if (!PlatformInterface.UnlockedAchievements.TryGetValue(user.id, out HashSet<string> set)) {
                    PlatformInterface.UnlockedAchievements[user.id] = set = new HashSet<string>();
                }
                foreach (string id in options.AchievementIds ?? new string[0]) {
                    set.Add(id);
                    count++;
                }
            }
            else LoggingInterface.Log(LogLevel.Warning, "UnlockAchievements: invalid user");
            platform.Queue(() => completionDelegate(new OnUnlockAchievementsCompleteCallbackInfo {
                ResultCode = known ? Result.Success : Result.InvalidUser, ClientData = clientData, UserId = user, AchievementsCount = count
            }));
        }

        public uint GetUnlockedAchievementCount(GetUnlockedAchievementCountOptions options)
        {
            ProductUserId user = options?.UserId;
            return PlatformInterface.IsKnown(user) && PlatformInterface.UnlockedAchievements.TryGetValue(user.id, out HashSet<string> set)
                ? (uint)set.Count : 0u;
        }
    }
}
