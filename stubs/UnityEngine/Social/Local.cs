// Stand-in for the engine's local social platform: signs in one user named by SOCIAL_USER and keeps achievements and scores in memory, printing each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        const string kUserVariable = "SOCIAL_USER";
        const string kDefaultUser = "Local Player";

        static readonly List<Action> s_Pending = new List<Action>();

        readonly LocalUser m_LocalUser;
        readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();
        readonly Dictionary<string, List<Score>> m_Scores = new Dictionary<string, List<Score>>();

        static Local()
        {
            Engine.PostUpdate += RunPending;
            Engine.OnReset += s_Pending.Clear;
        }

        public Local()
        {
            m_LocalUser = new LocalUser(this);
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        /// <summary>
        /// Signs in the user named by SOCIAL_USER ("Local Player" when unset; an empty name fails).
        /// The callback runs later in the frame, as a platform answers after the call returns.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            string name = Environment.GetEnvironmentVariable(kUserVariable) ?? kDefaultUser;
            bool success = name.Length > 0;
            if (success)
            {
                m_LocalUser.SignIn(name, UserIdFor(name));
                Print("signed in as " + name + " (" + m_LocalUser.id + ")");
            }
            else
            {
                Print("sign-in failed: no user");
            }
            if (callback != null)
            {
                s_Pending.Add(() => callback(success));
            }
        }

        /// <summary>Records the achievement's progress (it never goes down); needs a signed-in user.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool success = m_LocalUser.authenticated && !string.IsNullOrEmpty(achievementID);
            if (success)
            {
                Achievement achievement;
                if (!m_Achievements.TryGetValue(achievementID, out achievement))
                {
                    achievement = new Achievement(achievementID);
                    m_Achievements.Add(achievementID, achievement);
                }
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, Math.Min(progress, 100.0));
                Print("achievement " + achievementID + " " + Percent(achievement.percentCompleted));
            }
            else
            {
                Print("achievement " + achievementID + " not reported: not signed in");
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = m_LocalUser.authenticated && !string.IsNullOrEmpty(board);
            if (success)
            {
                List<Score> scores;
                if (!m_Scores.TryGetValue(board, out scores))
                {
                    scores = new List<Score>();
                    m_Scores.Add(board, scores);
                }
                scores.Add(new Score(board, score));
                Print("score " + score + " on " + board);
            }
            else
            {
                Print("score " + score + " on " + board + " not reported: not signed in");
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        /// <summary>The achievements reported so far; none while nobody is signed in.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] achievements = m_LocalUser.authenticated ? m_Achievements.Values.ToArray<IAchievement>() : new IAchievement[0];
            if (callback != null)
            {
                callback(achievements);
            }
        }

        public void ShowAchievementsUI()
        {
            StringBuilder text = new StringBuilder("achievements:");
            foreach (Achievement achievement in m_Achievements.Values)
            {
                text.Append(' ').Append(achievement.id).Append(' ').Append(Percent(achievement.percentCompleted)).Append(';');
            }
            Print(m_Achievements.Count == 0 ? "achievements: none" : text.ToString().TrimEnd(';'));
        }

        public void ShowLeaderboardUI()
        {
            StringBuilder text = new StringBuilder("leaderboards:");
            foreach (KeyValuePair<string, List<Score>> board in m_Scores)
            {
                text.Append(' ').Append(board.Key).Append(" best ").Append(board.Value.Max(s => s.value)).Append(';');
            }
            Print(m_Scores.Count == 0 ? "leaderboards: none" : text.ToString().TrimEnd(';'));
        }

        internal void SignOutUser()
        {
            if (m_LocalUser.authenticated)
            {
                Print("signed out " + m_LocalUser.userName);
            }
            m_LocalUser.SignOut();
        }

        static string UserIdFor(string name)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                hash = (hash ^ b) * 1099511628211UL;
            }
            return "g" + (hash % 100000000000000000UL).ToString("D17");
        }

        static string Percent(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture) + "%";
        }

        static void RunPending()
        {
            if (s_Pending.Count == 0)
            {
                return;
            }
            Action[] pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Action action in pending)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }

        static void Print(string message)
        {
            Console.WriteLine("[Social] " + message);
        }
    }
}
