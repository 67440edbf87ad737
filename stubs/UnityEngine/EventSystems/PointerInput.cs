// What the engine's input module and ExecuteEvents do with the pointer, as the input script drives it:
// the raycast under the hovered object, pointer exit and enter up the hierarchy when the object under the
// pointer changes (checked before each frame), and `click PATH` as pointer down, up and click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class PointerInput
    {
        /// <summary>The object the pointer entered last (the engine's pointerEnter).</summary>
        static GameObject entered;

        // Runs when the stand-in's assembly loads, so the script's clicks and hovers work in any scene,
        // with or without an EventSystem, and no core file has to know about the UI.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            Pointer.Click = Click;
            Host.BeforeFrame += () => Hover(NewEventData());
        }

        static PointerEventData NewEventData() =>
            new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerEnter = entered };

        /// <summary>The hovered object and its ancestors that a UI raycast hits, topmost first: an object
        /// hits when it is active, not under a CanvasGroup that blocks raycasts, and has an enabled Graphic
        /// that is a raycast target (the hovered object itself also hits when it has no Graphic at all).</summary>
        internal static List<RaycastResult> Raycast(GameObject hovered)
        {
            var results = new List<RaycastResult>();
            if (hovered == null || !hovered.activeInHierarchy || Blocked(hovered)) return results;
            for (var t = hovered.transform; t != null; t = t.parent)
            {
                var go = t.gameObject;
                var graphics = go.GetComponents<Graphic>();
                bool hit = graphics.Any(g => g.isActiveAndEnabled && g.raycastTarget) || (go == hovered && graphics.Length == 0);
                if (hit)
                    results.Add(new RaycastResult { gameObject = go, index = results.Count, depth = Depth(go) });
            }
            return results;
        }

        static int Depth(GameObject go)
        {
            int depth = 0;
            for (var t = go.transform.parent; t != null; t = t.parent) depth++;
            return depth;
        }

        static bool Blocked(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                    if (group.isActiveAndEnabled && !group.blocksRaycasts) return true;
            return false;
        }

        static GameObject Under(PointerEventData data)
        {
            var hits = Raycast(Pointer.Hovered);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        /// <summary>Sends pointer exit to the objects the pointer left and enter to those it entered, up
        /// the hierarchy to their common ancestor.</summary>
        static void Hover(PointerEventData data)
        {
            var target = Under(data);
            if (entered == target) return;
            var common = CommonRoot(entered, target);
            if (entered != null)
                for (var t = entered.transform; t != null && t.gameObject != common; t = t.parent)
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            entered = target;
            data.pointerEnter = target;
            if (target != null)
                for (var t = target.transform; t != null && t.gameObject != common; t = t.parent)
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
        }

        static GameObject CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            var above = new HashSet<GameObject>();
            for (var t = a.transform; t != null; t = t.parent) above.Add(t.gameObject);
            for (var t = b.transform; t != null; t = t.parent)
                if (above.Contains(t.gameObject)) return t.gameObject;
            return null;
        }

        /// <summary>A left-button click on the object under the pointer: down to the first object up the
        /// hierarchy that handles it, up to that object, and click when it is also the first click handler.</summary>
        static void Click(GameObject target)
        {
            var data = NewEventData();
            Hover(data);
            var under = Under(data);
            if (under == null) return;
            var press = ExecuteHierarchy<IPointerDownHandler>(under, h => h.OnPointerDown(data)) ?? HandlerOf<IPointerClickHandler>(under);
            data.pointerPress = press;
            if (press == null) return;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (HandlerOf<IPointerClickHandler>(under) == press)
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
        }

        static IEnumerable<T> Handlers<T>(GameObject go) where T : class =>
            go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>();

        static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static bool Execute<T>(GameObject go, Action<T> send) where T : class
        {
            bool any = false;
            foreach (var handler in Handlers<T>(go).ToList())
            {
                any = true;
                try { send(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> send) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, send)) return t.gameObject;
            return null;
        }
    }
}
