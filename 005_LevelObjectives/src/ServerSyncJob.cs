using System.Collections;
using System.Diagnostics;
using SelnoRelClient.Ribbit.LoadBalancing;
using System;
using System.Collections.Generic;
using SelnoRelClient;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Start-up coroutine that refreshes the static cache, falls back to fetching the server list, and
/// waits out maintenance or offline errors before reporting a result.
/// </summary>
public class ServerSyncJob
{
    public enum eResult
    {
        CompletedNoChanges,
        CompletedCacheChanged,
        Failed,
    }

    /// <summary>
    /// Localisation key of the message shown for each result.
    /// </summary>
    public static readonly Dictionary<eResult, string> eResultToLocalisationKey = new Dictionary<eResult, string>
    {
        { eResult.CompletedNoChanges, LocalisationEnum.Success.ToString() },
        { eResult.CompletedCacheChanged, LocalisationEnum.DownloadComplete.ToString() },
        { eResult.Failed, LocalisationEnum.Error_GenericServerError.ToString() },
    };

    /// <summary>
    /// progressCallback receives elapsed time as a fraction of the spool retry time, 0 to 1.
    /// </summary>
    public static IEnumerator Job(Action<float> progressCallback, Action<eResult> onResultCallback, bool debug = false)
    {
        if (debug)
            Debug.LogWarning("Performing sync manual download");

        var watchdog = new Stopwatch();
        watchdog.Start();

        // Functor for detecting timeout
        Func<bool> hasTimedOut = () =>
        {
            var elapsed = (float) watchdog.Elapsed.TotalSeconds;
            var retryTime = (float) SelnoRelWWWSpool.RetryTime;
            // For example 3 seconds into a 10 second retry time reports 0.3; the watchdog is
            // restarted before the server list wait, so that wait gets the full retry time.
            progressCallback(Mathf.Clamp01(elapsed / retryTime));
            return elapsed >= retryTime;
        };

        var hasPerformedValidation = false;
        SelnoRelError updateCacheError = null;
        var updateCacheForced = false;

        // A server error is kept like a timeout, and a changed cache is reported as such.
        UpdateCacheJob.Complete complete = (error, changesOccurred, results) =>
        {
            hasPerformedValidation = true;
            updateCacheError = error;
            updateCacheForced = changesOccurred;
        };
        SingletonMonoBehaviour<ValteriaStaticCacheMgr>.Instance.UpdateCache(complete);

        // Wait for the cache update to finish
        while (!hasPerformedValidation)
        {
            if (hasTimedOut())
            {
                Debug.LogError("Update Cache Forced : Performing Ribbit Stuff");
                // A timeout counts as an error too, so the server list fetch runs after a cache
                // error or a cache timeout.
                if (updateCacheError == null)
                {
                    updateCacheError = new SelnoRelError();
                    updateCacheError.message = "Request timed out";
                }
                break;
            }

            yield return null;
        }

        if (updateCacheError != null)
        {
            var hasReceivedServerList = false;
            watchdog.Reset();
            watchdog.Start();

            // Perform our Get Server List
            var getServerList = new GetServerList();
            getServerList.selnorelRequestCompleteCallback = 
                (_request) => { hasReceivedServerList = true; };
            ((BasicSelnoRelter) SelnoRelterManager.Instance.GetSelnoRelter(null)).Send(getServerList);

            // SelnoRel is now attempting to retrieve the server list. Keep the player waiting while we do this
            while (!hasReceivedServerList)
            {
                if (hasTimedOut())
                {
                    Debug.LogError("Update Cache Forced : Performing Ribbit Stuff");
                    if (updateCacheError == null)
                    {
                        updateCacheError = new SelnoRelError();
                        updateCacheError.message = "Request timed out";
                    }
                    break;
                }

                yield return null;
            }
        }

        // Check if the server is in maintenance. We'll wait until the server is finished 
        // performing maintenance in the background, detect this and resend this request
        if (SelnoRelWWWSpool.CurrentMaintenanceStatus == SelnoRelWWWSpool.eMaintenanceStatus.Maintenance)
        {
            // Our game server is in maintenance. We need to wait
            var retryJob = false;
            // Maintenance waits are capped at 30 seconds from this point.
            var startMaintenance = DateTime.UtcNow;

            UISingletonScreen<Message>.Instance.DisplaySimpleLabelButtonMessage(string.Empty,
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.MaintenanceActiveMessage),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Retry),
                () => { retryJob = true; },
                null,
                false
            );

            while (retryJob == false) {
                var timeDelta = DateTime.UtcNow - startMaintenance;

                var isTimeout = timeDelta.TotalSeconds > 30;
                // On timeout or when maintenance ends the message is dismissed as if tapped, which
                // sets retryJob and leaves the loop.
                if (isTimeout || SelnoRelWWWSpool.CurrentMaintenanceStatus != SelnoRelWWWSpool.eMaintenanceStatus.Maintenance)
                {
                    // This means we've successfully gotten the maintenance off. We can resend our job
                    UISingletonScreen<Message>.Instance.OnTickPressed();
                }

                yield return null;
            }

            // Retry and Cancel will re-enter the same state. 
            onResultCallback(eResult.Failed);
        }
        else
        {
            // In debug runs the error is only logged and the job goes on to report completion.
            if (debug && updateCacheError != null)
            {
                Debug.LogError("Error: " + updateCacheError.message);
            }
            else if (updateCacheError != null)
            {
                Debug.LogError(" Error - " + updateCacheError.message);

                var hasSystemMessageBeenDisplayed = false;
                UISingletonScreen<Message>.Instance.DisplaySimpleLabelButtonMessage(
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.OfflineMsgTitle), 
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.OfflineMsgBody), 
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Retry), 
                    () => { hasSystemMessageBeenDisplayed = true; },
                    null,
                    false
                );

                // Waits until the player taps Retry on the offline message before reporting
                // failure.
                while (!hasSystemMessageBeenDisplayed)
                    yield return null;

                onResultCallback(eResult.Failed);
                yield break;
            }

            // A cache update that changed data reports CompletedCacheChanged.
            onResultCallback(updateCacheForced ? eResult.CompletedCacheChanged : eResult.CompletedNoChanges);
        }
    }
}
