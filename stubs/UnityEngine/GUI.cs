// Engine stand-in (not Unity): immediate-mode GUI that draws nothing. Read-back (the host's part,
// not Unity API): GUI.labels holds the labels drawn in this frame's OnGUI, each with GUI.color
// and GUI.depth as they were when it was drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    /// Read-back (not Unity): one label drawn in OnGUI.
    public class DrawnLabel
    {
        public Rect position;          // GUILayout places its own: left empty
        public string text;
        public Texture image;
        public GUIStyle style;
        public Color color;
        public int depth;
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static readonly List<DrawnLabel> labels = new List<DrawnLabel>();

        /// A new frame's GUI: the GUI state back to its defaults, no labels yet.
        internal static void Reset()
        {
            color = Color.white;
            depth = 0;
            labels.Clear();
        }

        internal static void Draw(DrawnLabel label)
        {
            label.color = color;
            label.depth = depth;
            labels.Add(label);
        }

        public static void Label(Rect position, Texture image, GUIStyle style) { Draw(new DrawnLabel { position = position, image = image, style = style }); }
    }

    public static class GUILayout
    {
        public static void Label(string text) { GUI.Draw(new DrawnLabel { text = text }); }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
