// Stand-in for UnityEngine.UI.Text, the legacy UI text: keeps its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, StandIn.IShown
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        string StandIn.IShown.Shown => Shown(text);
    }
}
