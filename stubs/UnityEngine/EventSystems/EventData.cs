// Stand-in for UnityEngine.EventSystems' event data: BaseEventData, PointerEventData (the pointer's
// position, button and the objects it is over and pressed) and RaycastResult.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left is defined in this stub, unlike Unity, whose InputButton also has Right and
        /// Middle.
        /// </summary>
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int index;

        public override string ToString() => "Name: " + (gameObject != null ? gameObject.name : "none") + ", index: " + index + ", depth: " + depth;
    }
}
