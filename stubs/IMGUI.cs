// Stand-in for Unity (IMGUI): it records what each frame draws so that the host can print it; GUI.Button answers the
// host's click.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter, MiddleCenter }
    public enum FontStyle { Normal, Bold }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
        }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState hover { get; } = new GUIStyleState();
        public GUIStyleState active { get; } = new GUIStyleState();

        /// <summary>A plain estimate: 0.6 of the font size a character, 1.4 of it a line.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 12;
            string[] lines = (content.text ?? "").Split('\n');
            return new Vector2(lines.Max(l => l.Length) * size * 0.6f, lines.Length * size * 1.4f);
        }
    }

    public class GUIContent
    {
        public GUIContent(string text) => this.text = text;
        public string text { get; }
    }

    public class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
    }

    /// <summary>One thing IMGUI drew: a "label", "button" or "texture".</summary>
    public readonly struct GUIDrawn
    {
        public GUIDrawn(string kind, Rect rect, string text, Color color) { this.kind = kind; this.rect = rect; this.text = text; this.color = color; }
        public string kind { get; }
        public Rect rect { get; }
        public string text { get; }
        public Color color { get; }
    }

    public static class GUI
    {
        internal static readonly List<GUIDrawn> drawn = new List<GUIDrawn>();
        internal static Vector2? pendingClick;

        public static GUISkin skin { get; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>What IMGUI drew in the last frame.</summary>
        public static IReadOnlyList<GUIDrawn> Drawn => drawn;

        /// <summary>The host clicks at a point (GUI coordinates, origin top-left); GUI.Button answers it in the next frame.</summary>
        public static void Click(Vector2 point) => pendingClick = point;

        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(new GUIDrawn("label", position, text, color));

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            drawn.Add(new GUIDrawn("button", position, text, color));
            return pendingClick.HasValue && position.Contains(pendingClick.Value);
        }

        public static void DrawTexture(Rect position, Texture image) => drawn.Add(new GUIDrawn("texture", position, null, color));
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            var pivot = new System.Numerics.Vector3(pivotPoint.x, pivotPoint.y, 0);
            GUI.matrix = new Matrix4x4
            {
                m = System.Numerics.Matrix4x4.CreateRotationZ(angle * System.MathF.PI / 180f, pivot) * GUI.matrix.m
            };
        }
    }

    public class Event
    {
        public static Event current { get; } = new Event();

        /// <summary>The pointer in GUI coordinates (origin top-left).</summary>
        public Vector2 mousePosition
        {
            get
            {
                Vector2 p = InputSystem.Mouse.current.position.ReadValue();
                return new Vector2(p.x, Screen.height - p.y);
            }
        }
    }
}
