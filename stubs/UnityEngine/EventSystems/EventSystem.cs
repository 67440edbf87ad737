// Stand-in for UnityEngine.EventSystems.EventSystem: the current system (the first one enabled) and its
// raycast, which returns the UI object the input script hovers and its ancestors that catch raycasts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        protected virtual void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }

        /// <summary>The objects under the pointer, topmost first (the engine's raycasters are not modelled:
        /// the pointer is over the object the input script hovers).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(PointerInput.Raycast(StandIn.Pointer.Hovered));
        }
    }
}
