// Stand-in for UnityEngine.UI.Selectable: interactable (also off under a CanvasGroup that is not
// interactable), and the pointer and selection state it keeps as the events reach it. No transitions are
// drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Tracks pointer and selection flags only; unlike Unity, a pointer press does not select it,
    /// and every ancestor CanvasGroup counts, with no ignoreParentGroups stop.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler, StandIn.IShown
    {
        [SerializeField] bool m_Interactable = true;

        internal bool isPointerInside, isPointerDown, hasSelection;

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                    if (group.isActiveAndEnabled && !group.interactable) return false;
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;

        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;

        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;

        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;

        string StandIn.IShown.Shown => IsInteractable() ? null : "not interactable";
    }
}
