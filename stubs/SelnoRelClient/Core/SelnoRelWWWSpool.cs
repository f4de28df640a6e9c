// Stand-in for the game-server client's HTTP spool: holds sent requests and answers them from the in-memory server on a later frame; keeps the maintenance state.
using System;
using System.Collections.Generic;
using SelnoRelClient.Server;
using SelnoRelClient.StaticDataAPI.StaticDataCacheManager;
using UnityEngine;

namespace SelnoRelClient
{
    public static class SelnoRelWWWSpool
    {
        public enum eMaintenanceStatus
        {
            None,
            MaintenancePending,
            Maintenance,
            ForceSync,
        }

        class Batch
        {
            public BasicSelnoRelter selnoRelter;
            public SelnoRelRequest[] requests;
            public BasicSelnoRelter.Options options;
            public int frame;
            public bool shownWaiting;
            public bool afterForceSync;
        }

        public static string MaintenancePendingMessage = "The server goes into maintenance soon.";

        public static string MaintenanceActiveMessage = "The server is in maintenance.";

        /// <summary>Seconds a caller waits on the server before it gives up and tries again.</summary>
        public static float RetryTime = 10f;

        static eMaintenanceStatus s_MaintenanceStatus;

        static readonly List<Batch> s_Pending = new List<Batch>();

        public static eMaintenanceStatus CurrentMaintenanceStatus
        {
            get { return s_MaintenanceStatus; }
        }

        internal static void Enqueue(BasicSelnoRelter selnoRelter, SelnoRelRequest[] requests, BasicSelnoRelter.Options options)
        {
            SelnoRelServer.Ensure();
            s_Pending.Add(new Batch { selnoRelter = selnoRelter, requests = requests, options = options, frame = Time.frameCount, afterForceSync = s_MaintenanceStatus == eMaintenanceStatus.ForceSync });
        }

        /// <summary>Each frame: answers the requests sent on earlier frames, or keeps them while there is no connection or the server is in maintenance.</summary>
        internal static void Tick()
        {
            ConnectivityMonitor.Tick();
            if (s_MaintenanceStatus != eMaintenanceStatus.None)
            {
                UpdateMaintenanceStatus();
            }
            foreach (Batch batch in s_Pending.ToArray())
            {
                if (batch.frame >= Time.frameCount)
                {
                    continue;
                }
                if (SelnoRelServer.Offline)
                {
                    ConnectivityMonitor.Report(batch.selnoRelter, false);
                    if (batch.options.networkErrorAsSelnoRelError)
                    {
                        Finish(batch, new SelnoRelError(SelnoRelError.kNetworkError, "No connection to the server."));
                    }
                    else
                    {
                        ShowWaiting(batch, "No connection to the server; the request is sent again once it is back.");
                    }
                    continue;
                }
                ConnectivityMonitor.Report(batch.selnoRelter, true);
                UpdateMaintenanceStatus();
                if (s_MaintenanceStatus == eMaintenanceStatus.Maintenance)
                {
                    if (batch.options.errorMode == BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect)
                    {
                        ShowWaiting(batch, MaintenanceActiveMessage);
                    }
                    else
                    {
                        Finish(batch, new SelnoRelError(SelnoRelError.kMaintenance, MaintenanceActiveMessage));
                    }
                    continue;
                }
                s_Pending.Remove(batch);
                foreach (SelnoRelRequest request in batch.requests)
                {
                    SelnoRelError error;
                    SelnoRelResponse response = Deliver(batch.selnoRelter, request, out error);
                    // Static data fetched once the server asked for ForceSync is the client's sync.
                    if (batch.afterForceSync && request is GetSectorDocument && response != null)
                    {
                        SelnoRelServer.ClientSynced = true;
                    }
                    if (error != null && batch.options.errorMode == BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect)
                    {
                        Debug.LogWarning("SelnoRel: " + error.message);
                    }
                    Complete(request, response, error);
                }
            }
        }

        /// <summary>The server's maintenance state, as it reports it with each answer (and while in maintenance, each frame).</summary>
        static void UpdateMaintenanceStatus()
        {
            eMaintenanceStatus status = SelnoRelServer.Maintenance;
            if (status != s_MaintenanceStatus && status == eMaintenanceStatus.MaintenancePending)
            {
                Debug.LogWarning("SelnoRel: " + MaintenancePendingMessage);
            }
            s_MaintenanceStatus = status;
        }

        static SelnoRelResponse Deliver(BasicSelnoRelter selnoRelter, SelnoRelRequest request, out SelnoRelError error)
        {
            for (int attempt = 0; ; attempt++)
            {
                error = selnoRelter.OpenSession();
                if (error != null)
                {
                    return null;
                }
                try
                {
                    return SelnoRelServer.Process(request, selnoRelter.SessionToken);
                }
                catch (ServerException e)
                {
                    error = e.Error;
                    if (e.Error.code != SelnoRelError.kSessionExpired || attempt > 0)
                    {
                        return null;
                    }
                    selnoRelter.DropSession();
                }
            }
        }

        static void ShowWaiting(Batch batch, string message)
        {
            if (!batch.shownWaiting)
            {
                batch.shownWaiting = true;
                Debug.LogWarning("SelnoRel: " + message);
            }
        }

        static void Finish(Batch batch, SelnoRelError error)
        {
            s_Pending.Remove(batch);
            foreach (SelnoRelRequest request in batch.requests)
            {
                Complete(request, null, error);
            }
        }

        static void Complete(SelnoRelRequest request, SelnoRelResponse response, SelnoRelError error)
        {
            try
            {
                request.Complete(response, error);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        internal static void ResetState()
        {
            s_Pending.Clear();
            s_MaintenanceStatus = eMaintenanceStatus.None;
        }
    }
}
