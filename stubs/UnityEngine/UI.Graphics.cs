// Stand-in for the engine's UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image, RawImage,
// Mask, the Shadow and Outline effects, GraphicRaycaster and LayoutRebuilder. They hold their state
// (nothing is drawn); Text estimates its preferred size from its font size and characters.
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        static readonly Regex richTextTag = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>");
        string content = "";

        public string text { get { return content; } set { content = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        /// <summary>Estimated width of a character: full-width (CJK, kana, full-width forms) one em, others half.</summary>
        float CharWidth(char c)
        {
            bool wide = c >= '\u1100' && (c <= '\u115F' || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
                || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60') || (c >= '\uFFE0' && c <= '\uFFE6'));
            return wide ? fontSize : fontSize * 0.5f;
        }

        string[] Lines()
        {
            return richTextTag.Replace(content, "").Replace("\r\n", "\n").Split('\n');
        }

        float LineWidth(string line) { float w = 0f; foreach (char c in line) w += CharWidth(c); return w; }

        /// <summary>The width of the widest line, unwrapped.</summary>
        public float preferredWidth
        {
            get { float w = 0f; foreach (string line in Lines()) w = Math.Max(w, LineWidth(line)); return w; }
        }

        /// <summary>Lines times the line height (the font size), lines wrapping at the rect's width.</summary>
        public float preferredHeight
        {
            get
            {
                if (content.Length == 0) return 0f;
                float limit = rectTransform != null ? rectTransform.rect.width : 0f;
                int count = 0;
                foreach (string line in Lines())
                {
                    count++;
                    float w = 0f;
                    foreach (char c in line)
                    {
                        float cw = CharWidth(c);
                        if (limit > 0f && w > 0f && w + cw > limit) { count++; w = 0f; }
                        w += cw;
                    }
                }
                return count * fontSize;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        Sprite overrideSpriteValue;
        public Sprite sprite { get; set; }
        /// <summary>The sprite shown: the override when one is set, else sprite.</summary>
        public Sprite overrideSprite { get { return overrideSpriteValue != null ? overrideSpriteValue : sprite; } set { overrideSpriteValue = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : BaseRaycaster { }

    public static class LayoutRebuilder
    {
        /// <summary>No layout groups or size fitters exist in this stand-in, so a rebuild leaves every rect as set.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
