// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI and TextMeshPro hold their text and settings; nothing is drawn.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
    }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    public class TMP_Asset : ScriptableObject { }
    public class TMP_FontAsset : TMP_Asset { }
    public class TMP_SpriteAsset : TMP_Asset { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public bool isRightToLeftText { get; set; }
        public bool enableKerning { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color outlineColor { get; set; } = Color.black;
        public float outlineWidth { get; set; }
        public float alpha { get { return color.a; } set { var c = color; color = new Color(c.r, c.g, c.b, value); } }
        public bool havePropertiesChanged { get; set; }

        public void SetText(string text) { this.text = text; }
        public void SetText(string text, float arg0) { this.text = Format(text, arg0, 0, 0); }
        public void SetText(string text, float arg0, float arg1) { this.text = Format(text, arg0, arg1, 0); }
        public void SetText(string text, float arg0, float arg1, float arg2) { this.text = Format(text, arg0, arg1, arg2); }
        // "{0}" or "{0:2}" (two decimals), as TextMesh Pro's SetText reads them.
        static string Format(string f, float a0, float a1, float a2)
        {
            var args = new[] { a0, a1, a2 };
            return Regex.Replace(f ?? "", @"\{([0-2])(?::(\d+))?\}", m =>
            {
                float v = args[m.Groups[1].Value[0] - '0'];
                return m.Groups[2].Success ? v.ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture) : v.ToString(CultureInfo.InvariantCulture);
            });
        }
        /// <summary>
        /// Every angle-bracket span is stripped here, while TextMesh Pro removes only the tags it
        /// recognizes and leaves others as text.
        /// </summary>
        public string GetParsedText() { return richText ? Regex.Replace(m_text, "<[^>]*>", "") : m_text; }
        /// <summary>
        /// TextMesh Pro rebuilds the text mesh in these calls; in this stub all three do nothing.
        /// </summary>
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActiveState) { }
        public void UpdateMeshPadding() { }
        /// <summary>
        /// A rough estimate in place of TextMesh Pro's glyph measuring from the font asset: half
        /// the font size per character of the longest line, so "abcd" at size 36 gives 4 * 36 * 0.5
        /// = 72.
        /// </summary>
        public virtual float preferredWidth { get { return GetParsedText().Split('\n').Select(l => l.Length).DefaultIfEmpty(0).Max() * fontSize * 0.5f; } }
        /// <summary>
        /// Line count times 1.2 times the font size, so two lines at size 36 give 86.4, where
        /// TextMesh Pro measures the laid-out text.
        /// </summary>
        public virtual float preferredHeight { get { return GetParsedText().Split('\n').Length * fontSize * 1.2f; } }
        public Vector2 GetPreferredValues() { return new Vector2(preferredWidth, preferredHeight); }
        public Vector2 GetPreferredValues(string text) { var old = m_text; m_text = text ?? ""; var v = GetPreferredValues(); m_text = old; return v; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }
}
