// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: reports nothing unless a test sets keys, mouse, touches or tilt.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only a few keys are defined here, with the same numbers as in Unity's KeyCode, which also
    /// lists every other key, the mouse buttons and the joystick buttons.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Space = 32, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // A key or button set during a frame counts as "down" in that frame; set between frames, in the next one.
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        static bool mouseHeld;
        static int mouseDownFrame = -1, mouseUpFrame = -1, mouseMoveFrame = -1;
        static Vector3 mouseDelta;
        static Touch[] touchList = new Touch[0];

        static int ThisOrNextFrame => Engine.InFrame ? Time.frameCount : Time.frameCount + 1;
        static bool Current(int frame) => frame >= 0 && Time.frameCount <= frame && frame - Time.frameCount <= 1;

        // ---- test setters (stand-in only) ----
        public static void SetKeyDown(KeyCode key) { held.Add(key); downFrame[key] = ThisOrNextFrame; upFrame.Remove(key); }
        public static void SetKeyUp(KeyCode key) { if (held.Remove(key)) upFrame[key] = ThisOrNextFrame; downFrame.Remove(key); }
        public static void SetMouse(Vector3 position, bool down)
        {
            mouseDelta = position - mousePosition;
            mouseMoveFrame = ThisOrNextFrame;
            mousePosition = position;
            if (down && !mouseHeld) mouseDownFrame = ThisOrNextFrame;
            if (!down && mouseHeld) mouseUpFrame = ThisOrNextFrame;
            mouseHeld = down;
        }
        public static void SetAcceleration(Vector3 value) => acceleration = value;
        public static void SetTouches(params Touch[] value) => touchList = value;

        internal static void Clear()
        {
            held.Clear(); downFrame.Clear(); upFrame.Clear();
            mouseHeld = false; mouseDownFrame = mouseUpFrame = mouseMoveFrame = -1;
            mouseDelta = Vector3.zero; mousePosition = Vector3.zero;
            touchList = new Touch[0];
            acceleration = Vector3.zero;
        }

        // ---- Unity API ----
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int f) && Current(f);
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out int f) && Current(f);
        public static bool anyKeyDown => downFrame.Values.Any(Current) || Current(mouseDownFrame);

        // Text typed this frame: letters (lower case) and spaces of the keys that went down.
        public static string inputString =>
            new string(downFrame.Where(kv => Current(kv.Value)).Select(kv => kv.Key)
                .Where(k => (k >= KeyCode.A && k <= KeyCode.Z) || k == KeyCode.Space)
                .Select(k => (char)(int)k).ToArray());

        // Only the left button (0) is simulated.
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && Current(mouseDownFrame);
        public static bool GetMouseButtonUp(int button) => button == 0 && Current(mouseUpFrame);

        // Mouse axes are the pointer's movement this frame, scaled by Unity's default sensitivity 0.1.
        public static float GetAxis(string axisName)
        {
            if (!Current(mouseMoveFrame)) return 0f;
            if (axisName == "Mouse X") return mouseDelta.x * 0.1f;
            if (axisName == "Mouse Y") return mouseDelta.y * 0.1f;
            // Every other axis reads 0 in this stub, including Unity's default Horizontal and
            // Vertical axes, which Unity reads from the arrow and WASD keys; Unity throws an
            // ArgumentException for an axis name that is not set up in its Input Manager.
            return 0f;
        }
    }
}
