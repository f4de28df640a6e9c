// Stand-in for the studio's game server: a small in-memory server that works out each request the client sends, with its clock and settings.
using System;
using System.Globalization;
using SelnoRelClient.AdPriority.AdPriority;
using SelnoRelClient.Bulletin.Core;
using SelnoRelClient.Facebook.SignIn;
using SelnoRelClient.MiderelTrollRace2.Login;
using SelnoRelClient.Ribbit.LoadBalancing;
using SelnoRelClient.Server;
using SelnoRelClient.SimpleIAP.SimpleVerification;
using SelnoRelClient.StaticDataAPI.BundleBridge;
using SelnoRelClient.StaticDataAPI.StaticDataCacheManager;
using SelnoRelClient.Store.Core;
using SelnoRelClient.User.Requests;
using SelnoRelClient.Valteria.Leaderboard;
using SelnoRelClient.Valteria.LeaderboardTools;
using UnityEngine;

namespace SelnoRelClient
{
    public static class SelnoRelServer
    {
        const string kOfflineSetting = "SELNOREL_OFFLINE";
        const string kMaintenanceSetting = "SELNOREL_MAINTENANCE";
        const string kClockSetting = "SELNOREL_CLOCK";

        static readonly DateTime s_ProcessStart = ProcessStartUtc();

        static DateTime s_ClockStart;
        static int s_Generation;
        static AccountService s_Accounts;
        static LeaderboardService s_Leaderboards;

        static SelnoRelServer()
        {
            ResetServer();
            Engine.PostUpdate += SelnoRelWWWSpool.Tick;
            Engine.OnReset += Reset;
        }

        /// <summary>Makes sure the server runs: its frame hook and reset hook are in place.</summary>
        internal static void Ensure()
        {
        }

        /// <summary>A fresh server and client: no accounts, scores, sessions, fetched documents or requests in flight; the clock starts again.</summary>
        public static void Reset()
        {
            ResetServer();
            SelnoRelWWWSpool.ResetState();
            ConnectivityMonitor.ResetState();
            SelnoRelterManager.ResetState();
            StaticDataCacheManager.ResetState();
            StaticDataBundle.ResetState();
            StoreDataEncrypter.ResetState();
        }

        static void ResetServer()
        {
            s_ClockStart = ReadClockStart();
            s_Generation++;
            ClientSynced = false;
            s_Accounts = new AccountService();
            s_Leaderboards = new LeaderboardService(s_Accounts);
        }

        /// <summary>Starts at the wall clock's UTC time when the process started (or at SELNOREL_CLOCK) and runs with the engine's unscaled time.</summary>
        public static DateTime UtcNow
        {
            get
            {
                Ensure();
                return s_ClockStart.AddTicks((long)((double)Time.realtimeSinceStartup * TimeSpan.TicksPerSecond));
            }
        }

        internal static long UtcNowMillis
        {
            get { return SelnoRelTime.DateTimeToEpoch(UtcNow, false); }
        }

        /// <summary>SELNOREL_OFFLINE=1, or a device without network: the server can't be reached.</summary>
        internal static bool Offline
        {
            get { return Environment.GetEnvironmentVariable(kOfflineSetting) == "1" || Application.internetReachability == NetworkReachability.NotReachable; }
        }

        /// <summary>Whether the client has synced since the server asked it for ForceSync.</summary>
        internal static bool ClientSynced { get; set; }

        /// <summary>SELNOREL_MAINTENANCE: pending, active or forcesync (asked for until the client has synced).</summary>
        internal static SelnoRelWWWSpool.eMaintenanceStatus Maintenance
        {
            get
            {
                string value = Environment.GetEnvironmentVariable(kMaintenanceSetting);
                switch (value == null ? string.Empty : value.Trim().ToLowerInvariant())
                {
                    case "pending":
                        return SelnoRelWWWSpool.eMaintenanceStatus.MaintenancePending;
                    case "active":
                        return SelnoRelWWWSpool.eMaintenanceStatus.Maintenance;
                    case "forcesync":
                        return ClientSynced ? SelnoRelWWWSpool.eMaintenanceStatus.None : SelnoRelWWWSpool.eMaintenanceStatus.ForceSync;
                    default:
                        return SelnoRelWWWSpool.eMaintenanceStatus.None;
                }
            }
        }

        /// <summary>Works out the answer to one request; a refused request throws a ServerException that carries the error.</summary>
        internal static SelnoRelResponse Process(SelnoRelRequest request, string sessionToken)
        {
            Ensure();
            if (request is CreateAnonymousUser)
            {
                return s_Accounts.CreateAnonymousUser();
            }
            if (request is SessionLogin)
            {
                return s_Accounts.Login(((SessionLogin)request).AnonymousIdentifier);
            }
            if (request is GetServerList)
            {
                return new GetServerListResponse { Servers = new string[] { string.Format(CultureInfo.InvariantCulture, "inmemory://selnorel/{0}", s_Generation) } };
            }
            if (request is GetSectorDocument)
            {
                GetSectorDocument get = (GetSectorDocument)request;
                return StaticDataService.GetSector(get.SectorName, get.KnownVersion);
            }
            if (request is GetAdPriority)
            {
                return AdPriorityService.GetAdPriority(((GetAdPriority)request).ListName);
            }
            if (request is GetDebugBulletins)
            {
                return BulletinService.GetBulletins(((GetDebugBulletins)request).DebugDocumentName);
            }
            string identifier = s_Accounts.IdentifierOf(sessionToken);
            if (request is ConnectFacebook)
            {
                ConnectFacebook connect = (ConnectFacebook)request;
                return s_Accounts.ConnectFacebook(identifier, connect.UserId, connect.AccessToken);
            }
            if (request is DisconnectFacebook)
            {
                return s_Accounts.DisconnectFacebook(identifier, ((DisconnectFacebook)request).UserId);
            }
            if (request is GetLeaderboard)
            {
                return s_Leaderboards.GetLeaderboard(identifier, ((GetLeaderboard)request).CompetitionIdentifier);
            }
            if (request is SubmitScore)
            {
                SubmitScore submit = (SubmitScore)request;
                return s_Leaderboards.SubmitScore(identifier, submit.CompetitionIdentifier, submit.Score, submit.Expiry);
            }
            if (request is CollectReward)
            {
                return s_Leaderboards.CollectReward(identifier, ((CollectReward)request).CompetitionIdentifier);
            }
            if (request is CollectionQuickCheck)
            {
                return s_Leaderboards.CollectionQuickCheck(identifier, ((CollectionQuickCheck)request).CompetitionIdentifiers);
            }
            if (request is PopulateLeaderboard)
            {
                PopulateLeaderboard populate = (PopulateLeaderboard)request;
                return s_Leaderboards.Populate(populate.CompetitionIdentifier, populate.MinScore, populate.MaxScore);
            }
            if (request is VerifyGooglePlayReceipt)
            {
                // Billing stays unpaid: no receipt is ever accepted.
                throw new ServerException(SelnoRelError.kRefused, "The receipt could not be verified.");
            }
            throw new ServerException(SelnoRelError.kBadRequest, "The server does not know the request " + request.GetType().Name + ".");
        }

        static DateTime ReadClockStart()
        {
            string setting = Environment.GetEnvironmentVariable(kClockSetting);
            DateTime start;
            if (!string.IsNullOrEmpty(setting) && DateTime.TryParse(setting, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out start))
            {
                return DateTime.SpecifyKind(start, DateTimeKind.Utc);
            }
            if (!string.IsNullOrEmpty(setting))
            {
                UnityEngine.Debug.LogWarning("SelnoRel: " + kClockSetting + " is not a date and time: " + setting);
            }
            return s_ProcessStart;
        }

        static DateTime ProcessStartUtc()
        {
            DateTime start;
            try
            {
                start = System.Diagnostics.Process.GetCurrentProcess().StartTime.ToUniversalTime();
            }
            catch (Exception)
            {
                start = DateTime.UtcNow;
            }
            return new DateTime(start.Ticks - start.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        }
    }
}
