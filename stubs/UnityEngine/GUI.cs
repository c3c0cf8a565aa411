// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle, TextAnchor): nothing is drawn and no button is ever
// clicked; GUI.labels keeps the labels' text drawn this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static bool Button(string text, params GUILayoutOption[] options) { return false; }

        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }
}
