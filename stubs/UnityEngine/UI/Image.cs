// Stand-in for UnityEngine.UI.Image: keeps its sprite, type and fill amount; nothing is drawn.
using System.Globalization;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, StandIn.IShown
    {
        public enum Type { Simple, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public Type type { get => m_Type; set => m_Type = value; }

        /// <summary>How much of a filled image shows, clamped to 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        string StandIn.IShown.Shown
        {
            get
            {
                var parts = new System.Collections.Generic.List<string>();
                if (type == Type.Filled) parts.Add("fill " + fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
                if (sprite != null && sprite.name != "") parts.Add("sprite " + sprite.name);
                return Shown(string.Join(", ", parts));
            }
        }
    }
}
