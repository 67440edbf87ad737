// Stand-in for TMPro.TMP_Text, the base of the text components: keeps the text and its settings; nothing
// is laid out or drawn (rich-text tags such as <sprite=N> stay in the text).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, StandIn.IShown
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }

        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        string StandIn.IShown.Shown => Shown(text);
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
    }
}
