// Stand-in for the engine's Input, Touch, TouchPhase, KeyCode and TouchScreenKeyboardType. Nothing is
// pressed unless a host program (the Player, a test) presses a key or queues a touch for coming frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, RightAlt = 307, LeftAlt = 308 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum TouchScreenKeyboardType { Default = 0, NumberPad = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        static readonly List<KeyValuePair<int, Touch>> queuedTouches = new List<KeyValuePair<int, Touch>>();

        /// <summary>Host: the key goes down (and is held) in the next frame and comes up in the frame after.</summary>
        public static void PressKey(KeyCode key) { keyDownFrame[key] = Time.frameCount + 1; }

        /// <summary>Host: finger 0 touches the screen point in the next frame and lifts in the frame after.</summary>
        public static void Tap(Vector2 position)
        {
            QueueTouch(1, 0, position, TouchPhase.Began);
            QueueTouch(2, 0, position, TouchPhase.Ended);
        }

        /// <summary>Host: one touch state for the frame framesAhead frames from now (1 = the next frame).</summary>
        public static void QueueTouch(int framesAhead, int fingerId, Vector2 position, TouchPhase phase)
        {
            queuedTouches.RemoveAll(p => p.Key < Time.frameCount);
            queuedTouches.Add(new KeyValuePair<int, Touch>(Time.frameCount + framesAhead,
                new Touch { fingerId = fingerId, position = position, phase = phase, tapCount = 1 }));
        }

        static Touch[] CurrentTouches()
        {
            return queuedTouches.Where(p => p.Key == Time.frameCount)
                .Select(p => { Touch t = p.Value; t.deltaTime = Time.deltaTime; return t; }).ToArray();
        }

        public static int touchCount { get { return CurrentTouches().Length; } }
        public static Touch GetTouch(int index) { return CurrentTouches()[index]; }

        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyDown(KeyCode key) { return keyDownFrame.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return keyDownFrame.TryGetValue(key, out int f) && f + 1 == Time.frameCount; }

        /// <summary>Touches stand in for mouse button 0, as on a device.</summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && CurrentTouches().Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
        }

        public static bool anyKeyDown
        {
            get { return keyDownFrame.Values.Contains(Time.frameCount) || CurrentTouches().Any(t => t.phase == TouchPhase.Began); }
        }

        /// <summary>No axis device (wheel, stick) is attached: every axis is at rest.</summary>
        public static float GetAxis(string axisName) { return 0f; }
    }
}
