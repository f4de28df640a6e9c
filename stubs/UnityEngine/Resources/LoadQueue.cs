// Stand-in for the engine's loading thread: the loads and requests of this folder finish at the frame after they start.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class LoadQueue
    {
        static readonly List<KeyValuePair<int, Action>> s_Pending = new List<KeyValuePair<int, Action>>();

        static LoadQueue()
        {
            Engine.PostUpdate += Tick;
            Engine.OnReset += s_Pending.Clear;
        }

        internal static void Add(Action finish)
        {
            s_Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, finish));
        }

        static void Tick()
        {
            int frame = Time.frameCount;
            foreach (KeyValuePair<int, Action> pending in s_Pending.ToArray())
            {
                if (pending.Key < frame)
                {
                    s_Pending.Remove(pending);
                    try
                    {
                        pending.Value();
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }
            }
        }
    }
}
