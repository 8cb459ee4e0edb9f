// Stand-in for TextMesh Pro (TMPro): text components that keep their text and settings; nothing is drawn.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, TopGeoAligned, MidlineRight }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public TMP_FontAsset font { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public int maxVisibleCharacters { get; set; } = 99999;

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        // Estimated from the text without its rich-text tags: half an em per character of the longest line, 1.2 em per line.
        public float preferredWidth => Lines().Max(l => l.Length) * fontSize * 0.5f;
        public float preferredHeight => Lines().Length * fontSize * 1.2f;

        string[] Lines() => Regex.Replace(text, "<[^>]*>", "").Split('\n');

        // There is no mesh to rebuild: text and settings are read directly from the properties.
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public bool enableCulling { get; set; }
    }
}
