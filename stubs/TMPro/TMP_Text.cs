// Stand-in for TMPro.TMP_Text and TMP_TextInfo (TextMesh Pro): a text's string, font, size, spacing, colour and how much of it shows.
// textInfo describes the text as laid out: rich-text tags such as <color=...> or </b> are not characters. Nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : Graphic
    {
        private static readonly Regex tag = new Regex(@"</?[A-Za-z#][^<>]*>");
        [System.NonSerialized] private readonly TMP_TextInfo info = new TMP_TextInfo();

        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float lineSpacing { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;

        // The colour's alpha.
        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                info.characterCount = string.IsNullOrEmpty(text) ? 0 : tag.Replace(text, "").Length;
                return info;
            }
        }
    }
}
