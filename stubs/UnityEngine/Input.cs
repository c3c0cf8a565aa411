// Stand-in for UnityEngine.Input and KeyCode (Unity engine): the legacy keyboard and mouse. Nothing is pressed unless the host says so:
//   Input.SetKey(KeyCode, bool down) / Input.SetMouseButton(int, bool down) hold or release a key or button, and
//   Input.TypeText(string) types characters. Each takes effect from the next frame PlayerLoop runs (Time.frameCount + 1), where
//   GetKeyDown is true for that one frame and inputString holds the typed text for that one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        // The frame from which each held key counts as down.
        private static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        private static string typed = "";
        private static int typedFrame = -1;

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) held.Remove(key);
            else if (!held.ContainsKey(key)) held[key] = Time.frameCount + 1;
        }

        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

        public static void TypeText(string text)
        {
            typed = text ?? "";
            typedFrame = Time.frameCount + 1;
        }

        public static bool GetKey(KeyCode key) { return held.TryGetValue(key, out int from) && Time.frameCount >= from; }

        public static bool GetKeyDown(KeyCode key) { return held.TryGetValue(key, out int from) && Time.frameCount == from; }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static string inputString { get { return Time.frameCount == typedFrame ? typed : ""; } }
    }
}
