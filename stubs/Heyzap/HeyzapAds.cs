// Stand-in for Heyzap's HeyzapAds: starts the ad stand-in and runs its listeners' reports later in the frame; prints each call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public class HeyzapAds
    {
        static readonly List<Action> s_Pending = new List<Action>();
        static bool s_Started;

        static HeyzapAds()
        {
            Engine.PostUpdate += RunPending;
            Engine.OnReset += () =>
            {
                s_Pending.Clear();
                s_Started = false;
            };
        }

        public static void Start(string publisherId, int options)
        {
            Print("start " + publisherId + " options " + options);
            s_Started = true;
        }

        public static void ShowMediationTestSuite()
        {
            Print("mediation test suite: nothing to show");
        }

        internal static bool Started
        {
            get { return s_Started; }
        }

        /// <summary>Runs the action after the current call returns, later in the frame, as the SDK reports from its own thread.</summary>
        internal static void Later(Action action)
        {
            s_Pending.Add(action);
        }

        internal static void Print(string message)
        {
            Console.WriteLine("[Heyzap] " + message);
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
    }
}
