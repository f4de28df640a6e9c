// Stand-in for the engine's Input: keys, mouse, touches and acceleration fed by the host, taking effect at the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> s_PendingKeys = new List<KeyValuePair<KeyCode, bool>>();
        private static readonly Queue<Touch[]> s_PendingTouches = new Queue<Touch[]>();
        private static Touch[] s_Touches = new Touch[0];
        private static Vector3 s_MousePosition;
        private static Vector3 s_PendingMousePosition;
        private static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);
        private static Vector3 s_PendingAcceleration = new Vector3(0f, 0f, -1f);
        private static bool s_MouseFromTouch;

        public static bool multiTouchEnabled = true;

        public static bool simulateMouseWithTouches = true;

        public static bool touchSupported
        {
            get { return true; }
        }

        public static bool mousePresent
        {
            get { return !Application.isMobilePlatform; }
        }

        public static int touchCount
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Touches.Length;
                }
            }
        }

        public static Touch[] touches
        {
            get
            {
                lock (s_Lock)
                {
                    return (Touch[])s_Touches.Clone();
                }
            }
        }

        public static Vector3 mousePosition
        {
            get
            {
                lock (s_Lock)
                {
                    return s_MousePosition;
                }
            }
        }

        public static Vector3 acceleration
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Acceleration;
                }
            }
        }

        public static DeviceOrientation deviceOrientation
        {
            get
            {
                int orientation = (int)Screen.orientation;
                return orientation >= 1 && orientation <= 4 ? (DeviceOrientation)orientation : DeviceOrientation.Unknown;
            }
        }

        public static bool anyKey
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Held.Count > 0;
                }
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Down.Count > 0;
                }
            }
        }

        public static Touch GetTouch(int index)
        {
            lock (s_Lock)
            {
                return s_Touches[index];
            }
        }

        public static bool GetKey(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Held.Contains(key);
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Down.Contains(key);
            }
        }

        public static bool GetKeyUp(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Up.Contains(key);
            }
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(MouseKey(button));
        }

        // Only the keyboard axes; there is no smoothing.
        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return KeyAxis(KeyCode.RightArrow, KeyCode.D) - KeyAxis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return KeyAxis(KeyCode.UpArrow, KeyCode.W) - KeyAxis(KeyCode.DownArrow, KeyCode.S);
                default:
                    return 0f;
            }
        }

        // Forgets every held key, button and touch, and whatever the host has fed but not yet delivered.
        public static void ResetInputAxes()
        {
            lock (s_Lock)
            {
                s_Held.Clear();
                s_Down.Clear();
                s_Up.Clear();
                s_PendingKeys.Clear();
                s_PendingTouches.Clear();
                s_Touches = new Touch[0];
                s_MouseFromTouch = false;
            }
        }

        public static void HostKeyDown(KeyCode key)
        {
            lock (s_Lock)
            {
                s_PendingKeys.Add(new KeyValuePair<KeyCode, bool>(key, true));
            }
        }

        public static void HostKeyUp(KeyCode key)
        {
            lock (s_Lock)
            {
                s_PendingKeys.Add(new KeyValuePair<KeyCode, bool>(key, false));
            }
        }

        // Moves the mouse and presses or releases a button; a button below 0 only moves it.
        public static void HostMouse(Vector3 position, int button, bool pressed)
        {
            lock (s_Lock)
            {
                s_PendingMousePosition = position;
                if (button >= 0)
                {
                    s_PendingKeys.Add(new KeyValuePair<KeyCode, bool>(MouseKey(button), pressed));
                }
            }
        }

        // One call is one frame's touches; calls made between two frames are delivered a frame each.
        public static void HostTouches(params Touch[] touches)
        {
            lock (s_Lock)
            {
                s_PendingTouches.Enqueue(touches == null ? new Touch[0] : (Touch[])touches.Clone());
            }
        }

        public static void HostAcceleration(Vector3 acceleration)
        {
            lock (s_Lock)
            {
                s_PendingAcceleration = acceleration;
            }
        }

        // Called by the frame loop at the start of every frame.
        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Down.Clear();
                s_Up.Clear();
                foreach (KeyValuePair<KeyCode, bool> pending in s_PendingKeys)
                {
                    Apply(pending.Key, pending.Value);
                }
                s_PendingKeys.Clear();
                s_MousePosition = s_PendingMousePosition;
                s_Acceleration = s_PendingAcceleration;
                s_Touches = s_PendingTouches.Count > 0 ? TakeFedTouches(s_PendingTouches.Dequeue()) : AgeTouches();
                if (simulateMouseWithTouches)
                {
                    SimulateMouse();
                }
            }
        }

        private static void Apply(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                if (s_Held.Add(key))
                {
                    s_Down.Add(key);
                }
            }
            else if (s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        private static Touch[] TakeFedTouches(Touch[] fed)
        {
            if (!multiTouchEnabled && fed.Length > 1)
            {
                fed = new Touch[] { fed[0] };
            }
            for (int i = 0; i < fed.Length; i++)
            {
                Touch touch = fed[i];
                if (touch.deltaPosition.x == 0f && touch.deltaPosition.y == 0f && touch.phase == TouchPhase.Moved)
                {
                    foreach (Touch previous in s_Touches)
                    {
                        if (previous.fingerId == touch.fingerId)
                        {
                            touch.deltaPosition = new Vector2(touch.position.x - previous.position.x, touch.position.y - previous.position.y);
                        }
                    }
                }
                if (touch.rawPosition.x == 0f && touch.rawPosition.y == 0f)
                {
                    touch.rawPosition = touch.position;
                }
                if (touch.deltaTime == 0f)
                {
                    touch.deltaTime = Time.deltaTime;
                }
                if (touch.tapCount == 0)
                {
                    touch.tapCount = 1;
                }
                if (touch.maximumPossiblePressure == 0f)
                {
                    touch.pressure = 1f;
                    touch.maximumPossiblePressure = 1f;
                }
                fed[i] = touch;
            }
            return fed;
        }

        // Without new touches from the host, a finger still down stays where it was.
        private static Touch[] AgeTouches()
        {
            List<Touch> kept = new List<Touch>();
            foreach (Touch previous in s_Touches)
            {
                if (previous.phase == TouchPhase.Ended || previous.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch touch = previous;
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = new Vector2(0f, 0f);
                touch.deltaTime = Time.deltaTime;
                kept.Add(touch);
            }
            return kept.ToArray();
        }

        // The first touch drives the mouse position and button 0, as on a device.
        private static void SimulateMouse()
        {
            if (s_Touches.Length == 0)
            {
                if (s_MouseFromTouch)
                {
                    Apply(KeyCode.Mouse0, false);
                    s_MouseFromTouch = false;
                }
                return;
            }
            Touch first = s_Touches[0];
            s_MousePosition = new Vector3(first.position.x, first.position.y, 0f);
            s_PendingMousePosition = s_MousePosition;
            if (first.phase == TouchPhase.Began)
            {
                Apply(KeyCode.Mouse0, true);
                s_MouseFromTouch = true;
            }
            else if ((first.phase == TouchPhase.Ended || first.phase == TouchPhase.Canceled) && s_MouseFromTouch)
            {
                Apply(KeyCode.Mouse0, false);
                s_MouseFromTouch = false;
            }
        }

        private static KeyCode MouseKey(int button)
        {
            return button >= 0 && button <= 6 ? (KeyCode)((int)KeyCode.Mouse0 + button) : KeyCode.None;
        }

        private static float KeyAxis(KeyCode arrow, KeyCode letter)
        {
            return GetKey(arrow) || GetKey(letter) ? 1f : 0f;
        }
    }
}
