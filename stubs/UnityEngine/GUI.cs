// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle), TextAnchor and Font.
// No window is drawn, so no GUI button is ever clicked; a font holds the glyphs of the printable
// characters of the basic plane (no control, unassigned, private-use or surrogate characters).
using System.Globalization;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Font : Object
    {
        public bool HasCharacter(char c)
        {
            switch (CharUnicodeInfo.GetUnicodeCategory(c))
            {
                case UnicodeCategory.Control:
                case UnicodeCategory.OtherNotAssigned:
                case UnicodeCategory.PrivateUse:
                case UnicodeCategory.Surrogate:
                    return false;
                default:
                    return true;
            }
        }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();

        /// <summary>Nothing is drawn, so the button is never clicked.</summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class GUILayout
    {
        /// <summary>Nothing is drawn.</summary>
        public static void Label(string text, GUIStyle style) { }
    }
}
