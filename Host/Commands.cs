using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Host's commands: each feeds the engine stand-in's input or time and runs frames.
    /// </summary>
    public class Commands
    {
        private SceneBuilder m_Scene;
        private TextWriter m_Out;

        public Commands(SceneBuilder scene, TextWriter output)
        {
            m_Scene = scene;
            m_Out = output;
        }

        /// <summary>
        /// Runs one command line; false once the host should stop.
        /// </summary>
        public bool Run(string line)
        {
            // Splits into at most two parts, so everything after the command word stays one
            // argument. A line that is empty or only spaces gives no parts, so callers must pass a
            // non-blank line.
            string[] parts = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // Trim removes spaces that the split can leave at the start of the argument, for
            // example "swipe   up".
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            // The exception count before the command, so the loop at the end prints only
            // exceptions raised by this command.
            int errors = Engine.Exceptions.Count;
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(Seconds(arg, 1f));
                    // Invariant culture keeps the decimal point, "1.50", whatever the machine's
                    // locale.
                    m_Out.WriteLine("waited, t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s frame " + Time.frameCount);
                    break;
                case "tap":
                    Tap();
                    m_Out.WriteLine("tapped");
                    break;
                case "doubletap":
                    Tap();
                    // Two frames on top of Tap's three, so the second tap starts five frames after
                    // the first one ends.
                    Engine.Frames(2);
                    Tap();
                    m_Out.WriteLine("double-tapped");
                    break;
                case "swipe":
                    Swipe(arg);
                    m_Out.WriteLine("swiped " + arg);
                    break;
                case "hold":
                    Hold(Seconds(arg, 1f));
                    m_Out.WriteLine("held " + arg + "s");
                    break;
                case "key":
                    KeyCode key;
                    // The match ignores case. Enum.TryParse also accepts a number and gives the
                    // KeyCode with that value.
                    if (!Enum.TryParse(arg, true, out key))
                    {
                        m_Out.WriteLine("no such key: " + arg);
                        break;
                    }
                    // Down and up fall in separate frames, so a per-frame key check sees exactly
                    // one frame with the key held.
                    Input.HostKeyDown(key);
                    Engine.Frame();
                    Input.HostKeyUp(key);
                    Engine.Frames(2);
                    m_Out.WriteLine("pressed " + key);
                    break;
                case "click":
                    m_Out.WriteLine(m_Scene.Click(arg));
                    Engine.Frames(2);
                    break;
                case "screen":
                    m_Out.Write(m_Scene.DescribeScreen());
                    break;
                case "state":
                    m_Out.Write(m_Scene.DescribeState());
                    break;
                case "background":
                    Engine.Background(Seconds(arg, 1f), true);
                    Engine.Frames(2);
                    m_Out.WriteLine("back from " + arg + "s in the background");
                    break;
                case "quit":
                    m_Out.WriteLine("bye");
                    return false;
                default:
                    m_Out.WriteLine("unknown command: " + parts[0] + " (wait, tap, doubletap, swipe, hold, key, click, screen, state, background, quit)");
                    break;
            }
            // Lists every exception the engine recorded while this command ran, in order.
            for (int i = errors; i < Engine.Exceptions.Count; i++)
            {
                m_Out.WriteLine("exception: " + Engine.Exceptions[i].GetType().Name + ": " + Engine.Exceptions[i].Message);
            }
            return true;
        }

        /// <summary>
        /// Uses the invariant culture, so "0.5" means half a second on any locale. Empty or
        /// unparsable text returns the fallback.
        /// </summary>
        private static float Seconds(string arg, float fallback)
        {
            float value;
            return float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        /// <summary>
        /// Screen centre in pixels; a 1920x1080 screen gives (960, 540).
        /// </summary>
        private static Vector2 Centre
        {
            get { return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f); }
        }

        private static Touch MakeTouch(Vector2 position, TouchPhase phase)
        {
            Touch touch = new Touch();
            touch.fingerId = 0;
            touch.position = position;
            touch.phase = phase;
            // Every touch uses finger 0, so began, moved and ended all read as one finger.
            touch.tapCount = 1;
            return touch;
        }

        private static void Tap()
        {
            Input.HostTouches(MakeTouch(Centre, TouchPhase.Began));
            Input.HostTouches(MakeTouch(Centre, TouchPhase.Ended));
            Engine.Frames(3);
        }

        private static void Hold(float seconds)
        {
            Input.HostTouches(MakeTouch(Centre, TouchPhase.Began));
            Engine.Run(seconds);
            Input.HostTouches(MakeTouch(Centre, TouchPhase.Ended));
            Engine.Frames(2);
        }

        private static void Swipe(string direction)
        {
            Vector2 step;
            switch (direction)
            {
                case "up": step = new Vector2(0f, 1f); break;
                case "down": step = new Vector2(0f, -1f); break;
                case "left": step = new Vector2(-1f, 0f); break;
                // Anything other than up, down or left, including an empty argument, swipes right.
                default: step = new Vector2(1f, 0f); break;
            }
            // Each step is a tenth of the screen height on either axis. On a 1080-pixel-high
            // screen that is 108 px per step and 324 px over the three moves.
            step *= Screen.height * 0.1f;
            Vector2 position = Centre;
            Input.HostTouches(MakeTouch(position, TouchPhase.Began));
            for (int i = 0; i < 3; i++)
            {
                position += step;
                Input.HostTouches(MakeTouch(position, TouchPhase.Moved));
            }
            Input.HostTouches(MakeTouch(position, TouchPhase.Ended));
            // Six frames let the ended phase and anything it starts play out before the command
            // reports.
            Engine.Frames(6);
        }
    }
}
