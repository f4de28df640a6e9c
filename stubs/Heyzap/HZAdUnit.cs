// Stand-in for one kind of Heyzap ad: a fetched tag is available after the call returns; a shown ad is reported finished.
using System;
using System.Collections.Generic;

namespace Heyzap
{
    internal sealed class HZAdUnit
    {
        internal const string kDefaultTag = "default";

        readonly string m_Kind;
        readonly bool m_Incentivized;
        readonly HashSet<string> m_Available = new HashSet<string>();
        Action<string, string> m_Listener;

        internal HZAdUnit(string kind, bool incentivized)
        {
            m_Kind = kind;
            m_Incentivized = incentivized;
            UnityEngine.Engine.OnReset += () =>
            {
                m_Available.Clear();
                m_Listener = null;
            };
        }

        internal void SetDisplayListener(Action<string, string> listener)
        {
            m_Listener = listener;
        }

        internal void Fetch(string tag)
        {
            tag = Tag(tag);
            HeyzapAds.Print(m_Kind + " fetch " + tag);
            HeyzapAds.Later(() =>
            {
                if (!HeyzapAds.Started)
                {
                    Report(HZDisplayStates.FetchFailed, tag);
                    return;
                }
                m_Available.Add(tag);
                Report(HZDisplayStates.Available, tag);
            });
        }

        internal bool IsAvailable(string tag)
        {
            return m_Available.Contains(Tag(tag));
        }

        /// <summary>Plays the fetched ad to its end: shown, for a rewarded ad completed, then hidden; the tag must be fetched again.</summary>
        internal void Show(HZShowOptions options)
        {
            string tag = Tag(options != null ? options.Tag : null);
            HeyzapAds.Print(m_Kind + " show " + tag);
            if (!m_Available.Remove(tag))
            {
                HeyzapAds.Later(() => Report(HZDisplayStates.Failed, tag));
                return;
            }
            HeyzapAds.Later(() =>
            {
                Report(HZDisplayStates.Show, tag);
                if (m_Incentivized)
                {
                    Report(HZDisplayStates.IncentivizedResultComplete, tag);
                }
                Report(HZDisplayStates.Hide, tag);
            });
        }

        void Report(string state, string tag)
        {
            HeyzapAds.Print(m_Kind + " " + tag + ": " + state);
            if (m_Listener != null)
            {
                m_Listener(state, tag);
            }
        }

        static string Tag(string tag)
        {
            return string.IsNullOrEmpty(tag) ? kDefaultTag : tag;
        }
    }
}
