// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle, TextAnchor): nothing is drawn; GUI.labels keeps the
// labels' text drawn this frame, and a button is clicked by its label (GUILayout.clicked, which the host sets) for one frame's OnGUI.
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
        // The label of the button the user clicks this frame (cleared after the frame's OnGUI calls).
        public static string clicked;

        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static bool Button(string text, params GUILayoutOption[] options) { return text == clicked; }

        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }
}
