// Stand-in for TextMeshPro (TMPro): the abstract TMP_Text the game names, a concrete TextMeshProUGUI for
// the host to add, the font asset and the alignment values used. No text is laid out or drawn;
// preferredHeight is an estimate from the text (see below).
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101,
        MidlineLeft = 0x1001,
        MidlineRight = 0x1004,
    }

    public class TMP_FontAsset : UnityEngine.Object
    {
        // Host API.
        public TMP_FontAsset(string name) { this.name = name; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_tags = new Regex("<[^>]*>");

        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public virtual TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }

        // Estimate: rich-text tags removed (<br> is a line break), a character is fontSize/2 wide, lines
        // wrap at the RectTransform's width (sizeDelta.x, if positive), a line is 1.2 * fontSize high.
        public virtual float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return 0f;
                var plain = s_tags.Replace(m_text.Replace("<br>", "\n"), "");
                float width = transform is RectTransform rt ? rt.sizeDelta.x : 0f;
                float charWidth = m_fontSize / 2f;
                int lines = 0;
                foreach (var paragraph in plain.Split('\n'))
                {
                    if (width <= 0f || charWidth <= 0f) { lines++; continue; }
                    lines += Math.Max(1, (int)Math.Ceiling(paragraph.Length * charWidth / width));
                }
                return lines * m_fontSize * 1.2f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
