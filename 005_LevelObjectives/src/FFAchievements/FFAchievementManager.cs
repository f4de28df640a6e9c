/*
 * Tracks achievement progress locally and mirrors it to Unity's Social API through Google Play
 * Games, and it also posts leaderboard scores. SignIn checks Play Services availability through
 * Android Java calls, activates the Play Games platform and starts authentication. On success the
 * platform's achievement list is loaded, and OnLoadAC rebuilds runtime copies of every configured
 * achievement, converting the platform's percentages into step counts. IncrementProgress always
 * updates the local count but reports it only while authenticated. The m_IsAuthenticated flag also
 * gates the platform UI, score reports and progress queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using SelnoRelClient.MiderelTrollRace2;

namespace FFAchievements
{
    public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
    {
        [SerializeField]
        private bool m_GameCenterShowBanner = true;
        [UnityEngine.Serialization.FormerlySerializedAs("m_AchievementReferences")]
        [SerializeField]
        private FFAchievementData[] m_AchievementData;
        public System.Collections.Generic.IList<FFAchievementData> AchievementData { get { return m_AchievementData; } }
        public FLeaderboard[] m_Leaderboards;
        [SerializeField]
        [Tooltip("Unity Editor only, pause the editor on any achievement progress. Check the logs for details.")]
        bool m_DebugBreakOnProgress;
        public bool LoggedIn { get { return m_IsAuthenticated; } }
        public bool IsLoggingIn { get { return m_IsAuthenticationPending; } }
        /// <summary>
        /// Null until LoadAchievements first runs; the lookups return null until then.
        /// </summary>
        FFAchievementInstance[] m_AchievementInstance;
        [SerializeField]
        bool m_DebugFakeAchievementsInEditor;
        bool m_IsAuthenticated = false;
        bool m_IsAuthenticationPending = false;        
        
        /// <summary>
        /// Created on the first OnLoadLB call and keyed by leaderboard type name.
        /// </summary>
        Dictionary<string, UnityEngine.SocialPlatforms.IScore[]> m_Scores = null;

        public override void Awake()
        {
            base.Awake();
        }

        // Use this for initialization
        void Start()
        {
            // In the editor this path builds the achievement copies with zero progress without any
            // sign-in, by passing an empty platform list.
            if (Application.isEditor && m_DebugFakeAchievementsInEditor)
            {
                DebugLog("Editor fake achievements");
                this.OnLoadAC(new UnityEngine.SocialPlatforms.IAchievement[] { });
            }
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Replaces the instance array with fresh clones, each at zero progress and already
        /// activated. Cloning keeps the activation flag and the OnActivated side effects off the
        /// shared assets. The name is copied back because Instantiate appends "(Clone)" to it, and
        /// the logs print the name.
        /// </summary>
        private void LoadAchievements()
        {
            m_AchievementInstance = new FFAchievementInstance[m_AchievementData.Length];
            for (int i = 0; i < m_AchievementInstance.Length; i++)
            {
                FFAchievementData inst = UnityEngine.Object.Instantiate(m_AchievementData[i]) as FFAchievementData;
                inst.name = m_AchievementData[i].name;
                m_AchievementInstance[i] = new FFAchievementInstance()
                {
                    Data = inst,
                    ProgressSteps = 0
                };
                m_AchievementInstance[i].Data.Activate();
            }
        }

        /// <summary>
        /// Deactivates only the copies that are active, so it does not trigger DeActivate's
        /// "already deactivated" error.
        /// </summary>
        void UnloadAchievement()
        {
            if (m_AchievementInstance != null)
            {
                for (int i = 0; i < m_AchievementInstance.Length; i++)
                {
                    if (m_AchievementInstance[i].Data.IsActivated)
                        m_AchievementInstance[i].Data.DeActivate();
                }
            }
        }

        public delegate void AchievementCallback(bool success);
        AchievementCallback achievementCallback;
        /// <summary>
        /// Returns false without touching state when Play Services reports anything other than
        /// SUCCESS. Otherwise it stores the callback, starts authentication and returns true, which
        /// only means the attempt has begun. The result arrives later in OnAuthenticateComplete.
        /// </summary>
        public bool SignIn(AchievementCallback callback)
        {
            ServiceCode result = CanAuthenticate();
            DebugLog("CanAuthenticate : " + result);
            if (result == ServiceCode.SUCCESS)
            {
                PlayGamesPlatform.Activate();
            }
            else
            {
                return false;
            }

            achievementCallback = callback;
            Social.localUser.Authenticate(OnAuthenticateComplete);
            m_IsAuthenticationPending = true;
            return true;
        }

        public void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
            m_IsAuthenticated = m_IsAuthenticationPending = false;
            // Persists the logged-out state so that it is kept in the user's settings.
            User.Instance.SetSetting("GPS_LOGGEDIN", false);
        }

        /// <summary>
        /// Always clears the pending flag and stores the result in the user settings. The caller's
        /// callback runs once and is then dropped, so a later sign-in needs a new callback.
        /// </summary>
        void OnAuthenticateComplete(bool success)
        {
            DebugLog("OnAuthenticateComplete " + success);
            m_IsAuthenticationPending = false;
            User.Instance.SetSetting("GPS_LOGGEDIN", success);
            m_IsAuthenticated = success;

            //load values
            if (m_IsAuthenticated)
            {
                // Deactivates the current copies before the platform list arrives; OnLoadAC then
                // rebuilds them.
                UnloadAchievement();
                Social.LoadAchievements(OnLoadAC);
            }

            //callback
            if (achievementCallback != null)
            {
                achievementCallback(success);
                achievementCallback = null;
            }
            DebugLog(string.Format("Achievement Login Success: {0}", success.ToString()));
        }

        /// <summary>
        /// Rebuilds every copy at zero progress, then overwrites the steps of each one whose ID the
        /// platform returned. IDs the platform sends that are not configured are ignored.
        /// Configured achievements missing from the platform list stay at 0.
        /// </summary>
        public void OnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements)
        {
            if (m_AchievementInstance != null)
                UnloadAchievement();

            DebugLog("OnLoadAC");
            LoadAchievements();
            for (int i = 0; i < achievements.Length; i++)
            {
                // Reads the copies just built by LoadAchievements, not the assets.
                FFAchievementInstance f = GetAchievementInstance(achievements[i].id);
                if (f != null)
                {
                    f.ProgressSteps = ConvertToSteps(achievements[i].percentCompleted, f.Data.TotalSteps);
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("OnLoadAC {0} Count. ", achievements.Length.ToString());
            for (int i = 0; i < achievements.Length; i++)
            {
                // Used only to pick a readable name for the log, falling back to the raw ID.
                FFAchievementData inst = GetAchievementInstanceByDAta(achievements[i].id);
                string name = inst != null ? inst.name : achievements[i].id;
                sb.AppendFormat("  [{0}] {1} : {2}\n", i, achievements[i].percentCompleted, name);
            }
            DebugLog(sb.ToString());
        }

        public void OnLoadLB(UnityEngine.SocialPlatforms.IScore[] scores)
        {
            if (m_Scores == null)
            {
                m_Scores = new Dictionary<string, UnityEngine.SocialPlatforms.IScore[]>();
            }
            // The key always comes from the first configured leaderboard, whatever board the
            // scores belong to. Dictionary.Add throws if that key is already present, so a second
            // call on the same manager throws.
            m_Scores.Add(m_Leaderboards[0].m_Type.ToString(), scores);
        }

        /// <summary>
        /// Example: with 10 total steps and 47 percent, 10 × 47 / 100 = 4.7, which rounds to 5
        /// steps.
        /// </summary>
        public int ConvertToSteps(double k_PercentComplete, int k_TotalSteps)
        {
            return Mathf.RoundToInt((float)((k_TotalSteps * k_PercentComplete) / 100.0));
        }

        /// <summary>
        /// Example: 3 of 4 steps gives 0.75 × 100 = 75.
        /// </summary>
        public double ConvertToPercentage(int k_Steps, int k_TotalSteps)
        {
            return (((double)k_Steps / (double)k_TotalSteps) * 100.0);
        }

        /// <summary>
        /// The step count is capped at the total, so overshooting reports 100 percent. Example:
        /// with 5 total steps, 4 done and an amount of 3, the count becomes 7 and is capped to 5,
        /// giving 100 percent. The absolute percentage is reported, not the increment.
        /// </summary>
        public void IncrementProgress(string k_AchievementID, int k_Amount = 1)
        {
            FFAchievementInstance inst = GetAchievementInstance(k_AchievementID);
            if (inst == null)
            {
                DebugLogError("IncrementProgress : Not found - " + k_AchievementID);
                return;
            }
            inst.ProgressSteps += k_Amount;
            if (inst.ProgressSteps > inst.Data.TotalSteps)
                inst.ProgressSteps = inst.Data.TotalSteps;

            double finalPercentage = ConvertToPercentage(inst.ProgressSteps, inst.Data.TotalSteps);
            finalPercentage = Mathf.Clamp((float)finalPercentage, 0f, 100f);
            DebugLog(string.Format("{0} -> {1}/{2} + {3}", inst.Data.name, inst.ProgressSteps, inst.Data.TotalSteps, k_Amount));

            // The local count has already changed, so progress made while logged out stays in
            // memory but is not sent until a later call reports it.
            if (!LoggedIn)
            {
                DebugLog(string.Format("Please login first. {0}", inst.Data.name));
                return;
            }
            Social.ReportProgress(inst.Data.ID, finalPercentage, (bool success) =>
            {
                if (success)
                {
                    // Logs as an error so the editor can stop there when Error Pause is on.
                    if (m_DebugBreakOnProgress && Application.isEditor)
                    {
                        Debug.LogError("Debug Achievement break : " + inst.Data.name);
                    }
                }
            });
        }

        /// <summary>
        /// Reports false with 0 while not logged in, even if local steps exist.
        /// </summary>
        public bool TryGetProgress(string k_AchievementID, out int k_Amount)
        {
            if (!LoggedIn)
            {
                k_Amount = 0;
                return false;
            }
            else
            {
                FFAchievementInstance inst = GetAchievementInstance(k_AchievementID);
                if (inst == null)
                {
                    k_Amount = 0;
                    return false;
                }
                else
                {
                    k_Amount = inst.ProgressSteps;
                    return true;
                }
            }
        }
        /// <summary>
        /// A linear search that returns the first copy whose ID matches.
        /// </summary>
        FFAchievementInstance GetAchievementInstance(string k_ID)
        {
            if (m_AchievementInstance != null)
            {
                for (int i = 0; i < m_AchievementInstance.Length; i++)
                {
                    if (m_AchievementInstance[i].Data.ID == k_ID)
                    {
                        return m_AchievementInstance[i];
                    }
                }
            }
            return null;
        }
        FFAchievementData GetAchievementInstanceByDAta(string k_ID)
        {
            // Returns null until the instance array exists, then searches the template assets by
            // ID.
            if (m_AchievementInstance != null)
            {
                for (int i = 0; i < m_AchievementData.Length; i++)
                {
                    if (m_AchievementData[i].ID == k_ID)
                    {
                        return m_AchievementData[i];
                    }
                }
            }
            return null;
        }
        public void ShowAchievementsUI()
        {
            if (m_IsAuthenticated)
                Social.ShowAchievementsUI();
        }

        public void ShowLeaderboardsUI()
        {
            if (m_IsAuthenticated)
                Social.ShowLeaderboardUI();
        }

        /// <summary>
        /// Sends the score only while authenticated and only if a leaderboard of that type is
        /// configured; otherwise nothing is sent.
        /// </summary>
        public void UpdateLeaderboard(LeaderboardOverride.LeaderboardType leaderboardType, int score)
        {
            if (m_IsAuthenticated)
            {
                FLeaderboard feles = GetLeaderboard(leaderboardType);
                if (feles != null)
                {
                    Social.ReportScore(score, feles.m_ID, (bool success) =>
                    {
                        if(success)
                        {
                            DebugLog(string.Format("Leaderboard Sucess: {0} top {1}pts (will reset if new value)", leaderboardType, score));
                        }
                    });
                }
                else
                {
                    DebugLogError("UpdateLeaderboard Err: no leaderboardtype found. " + leaderboardType.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the first configured entry with a matching type, or null if there is none.
        /// </summary>
        FLeaderboard GetLeaderboard(LeaderboardOverride.LeaderboardType k_BoardType)
        {
            for (int i = 0; i < m_Leaderboards.Length; i++)
            {
                if (m_Leaderboards[i].m_Type == k_BoardType)
                    return m_Leaderboards[i];
            }
            return null;
        }

        public string GetName()
        {
            if (LoggedIn)
                return Social.localUser.userName;
            else
                return "Guest";
        }

        /// <summary>
        /// Same search as GetLeaderboard, but returns only the ID, and logs when nothing matches.
        /// </summary>
        public string GetLeaderboardId(LeaderboardOverride.LeaderboardType k_BoardType)
        {
            for (int i = 0; i < m_Leaderboards.Length; i++)
            {
                if (m_Leaderboards[i].m_Type == k_BoardType)
                    return m_Leaderboards[i].m_ID;
            }
            DebugLogError("GetLeaderboardId, no ids found " + k_BoardType.ToString() + ". SM may need updating");
            return null;
        }

        [System.Serializable]
        public class FFAchievementInstance
        {
            public FFAchievementData Data;
            public int ProgressSteps;
        }
        [System.Serializable]
        public class FLeaderboard
        {
            public string m_ID = string.Empty;
            public LeaderboardOverride.LeaderboardType m_Type;
        }
        /// <summary>
        /// The values are compared with the raw integer that CanAuthenticate casts from the
        /// availability check, so each member must keep its numeric value.
        /// </summary>
        enum ServiceCode
        {
            INVALID_PLATFORM = -1,
            SUCCESS = 0,
            SERVICE_MISSING = 1,
            SERVICE_UPDATE_REQUIRED = 2,
            SERVICE_DISABLED = 3,
            SERVICE_INVALID = 9,
            SERVICE_UPDATING = 18
            /*
            http://android.googlesource.com/platform/frameworks/base/+/1189be18c54c0cacd403d1f8038c51aa3b2b3f3d/core/java/com/google/android/gms/common/GoogleApiAvailability.java
            https://developers.google.com/android/reference/com/google/android/gms/common/GoogleApiAvailability#isGooglePlayServicesAvailable(android.content.Context)
            */
        }

        /// <summary>
        /// Returns at once on iPhone; on every other platform it only logs a warning.
        /// </summary>
        public void ResetGameCenterAchievements()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return;
            }
            Debug.LogWarning("If gamecenter, then reset achievements. no longer needed");
        }

        public void DebugLog(string k_Message)
        {
            MoonBugHelper.Log(string.Format("[FFAchievements] {0}", k_Message));
        }
        public void DebugLogError(string k_Message)
        {
            MoonBugHelper.Log(string.Format("[FFAchievements] {0}", k_Message));
        }
        /// <summary>
        /// Asks Play Services, through the Unity player's current Android activity, whether it can
        /// be used, and casts the returned integer to ServiceCode.
        /// </summary>
        private ServiceCode CanAuthenticate()
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass gpsInstance = new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil");
            int ver = gpsInstance.CallStatic<int>("isGooglePlayServicesAvailable", new object[] { (AndroidJavaObject)currentActivity });
            /*
            http://android.googlesource.com/platform/frameworks/base/+/1189be18c54c0cacd403d1f8038c51aa3b2b3f3d/core/java/com/google/android/gms/common/GoogleApiAvailability.java
            https://developers.google.com/android/reference/com/google/android/gms/common/GoogleApiAvailability#isGooglePlayServicesAvailable(android.content.Context)
            */
            return (ServiceCode)ver;
        }
    }
}
