// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: the base of the UI's visible components. They
// keep their color and whether they catch raycasts; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>What `show` prints of a graphic: its values, marked when the component is disabled.</summary>
        internal string Shown(string values) =>
            string.IsNullOrEmpty(values) || enabled ? values : values + " (disabled)";
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
