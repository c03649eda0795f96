// Stand-in for TextMesh Pro's UI text (TMP_Text, TextMeshProUGUI): keeps the text, colour, alignment and outline colour for a run to read.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only nine members here, numbered 0 to 8; TextMesh Pro's enum has more, with values built
    /// from horizontal and vertical flags.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] private Color m_outlineColor = Color.black;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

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

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        public Color outlineColor
        {
            get { return m_outlineColor; }
            set { m_outlineColor = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
