// Stand-in for the game-server client's connectivity monitor: asks the load balancer every few seconds and tells when the connection comes up or goes down.
using System;
using SelnoRelClient.Ribbit.LoadBalancing;
using UnityEngine;

namespace SelnoRelClient
{
    public class ConnectivityMonitor
    {
        const float kCheckSeconds = 2f;

        static ConnectivityMonitor s_Primary;

        readonly BasicSelnoRelter m_SelnoRelter;
        bool m_Known;
        bool m_Online;
        bool m_Checking;
        float m_NextCheck;

        public event Action<BasicSelnoRelter> OnConnectionUp;

        public event Action<BasicSelnoRelter> OnConnectionDown;

        ConnectivityMonitor(BasicSelnoRelter selnoRelter)
        {
            m_SelnoRelter = selnoRelter;
            m_NextCheck = Time.realtimeSinceStartup;
        }

        /// <summary>The monitor of the default connection.</summary>
        public static ConnectivityMonitor Primary
        {
            get
            {
                if (s_Primary == null)
                {
                    s_Primary = new ConnectivityMonitor(SelnoRelterManager.Instance.GetSelnoRelter(null));
                }
                return s_Primary;
            }
        }

        /// <summary>False until the first answer (or failure) has come back.</summary>
        public bool CurrentlyOnline
        {
            get { return m_Online; }
        }

        /// <summary>Called by the spool each frame: sends a check when one is due.</summary>
        internal static void Tick()
        {
            if (s_Primary != null)
            {
                s_Primary.Check();
            }
        }

        void Check()
        {
            if (m_Checking || Time.realtimeSinceStartup < m_NextCheck)
            {
                return;
            }
            m_Checking = true;
            GetServerList request = new GetServerList();
            request.selnorelRequestCompleteCallback = delegate (SelnoRelRequest completed)
            {
                m_Checking = false;
                m_NextCheck = Time.realtimeSinceStartup + kCheckSeconds;
            };
            BasicSelnoRelter.Options options = new BasicSelnoRelter.Options();
            options.networkErrorAsSelnoRelError = true;
            m_SelnoRelter.Send(request, options);
        }

        /// <summary>What the spool saw when it tried to reach the server.</summary>
        internal static void Report(BasicSelnoRelter selnoRelter, bool reachable)
        {
            if (s_Primary != null)
            {
                s_Primary.SetOnline(reachable);
            }
        }

        void SetOnline(bool online)
        {
            if (m_Known && m_Online == online)
            {
                return;
            }
            m_Known = true;
            m_Online = online;
            Action<BasicSelnoRelter> handlers = online ? OnConnectionUp : OnConnectionDown;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<BasicSelnoRelter> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(m_SelnoRelter);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }

        internal static void ResetState()
        {
            s_Primary = null;
        }
    }
}
