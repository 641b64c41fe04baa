// Stand-in for the Unity engine (not rebuilt): Input (one touch set by Host), Touch, KeyCode and Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1080 by 1920 in this stub, unlike Unity, which reports the real
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Input
    {
        internal static Touch s_touch;
        internal static bool s_hasTouch, s_escape, s_escapeQueued;
        // Set by the ad stand-in while a full-screen ad covers the app: no touch reaches the game.
        internal static bool s_fullScreenAd;
        static Vector3 s_mouse;
        static readonly Queue<KeyValuePair<TouchPhase, Vector2>> s_queue = new Queue<KeyValuePair<TouchPhase, Vector2>>();

        public static int touchCount { get { return s_hasTouch && !s_fullScreenAd ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (touchCount == 0 || index != 0) throw new ArgumentException("Index out of bounds.");
            return s_touch;
        }
        public static Vector3 mousePosition { get { return s_mouse; } }
        /// <summary>
        /// Mouse buttons always read false in this stub, even while a touch is held, unlike Unity,
        /// which reports the actual button state.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && s_escape; }
        /// <summary>
        /// Acceleration is always zero in this stub, unlike Unity, which reads the device
        /// accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }

        // One queued touch event is applied per frame; after the frame Began/Moved become Stationary and Ended ends the touch.
        static Vector2 s_lastQueued;
        internal static void Queue(TouchPhase phase, Vector2? pos)
        {
            s_lastQueued = pos ?? s_lastQueued;
            s_queue.Enqueue(new KeyValuePair<TouchPhase, Vector2>(phase, s_lastQueued));
        }

        internal static void BeginFrame()
        {
            if (s_queue.Count > 0)
            {
                var e = s_queue.Dequeue();
                s_touch = new Touch { position = e.Value, phase = e.Key };
                s_hasTouch = true;
                s_mouse = new Vector3(e.Value.x, e.Value.y, 0f);
            }
            if (s_escapeQueued) { s_escape = true; s_escapeQueued = false; }
        }

        internal static void EndFrame()
        {
            s_escape = false;
            if (!s_hasTouch) return;
            if (s_touch.phase == TouchPhase.Ended || s_touch.phase == TouchPhase.Canceled) s_hasTouch = false;
            else { var t = s_touch; t.phase = TouchPhase.Stationary; s_touch = t; }
        }

        internal static void ResetAll()
        {
            s_queue.Clear(); s_hasTouch = s_escape = s_escapeQueued = s_fullScreenAd = false;
            s_touch = default(Touch); s_mouse = Vector3.zero; s_lastQueued = Vector2.zero;
        }
    }
}
