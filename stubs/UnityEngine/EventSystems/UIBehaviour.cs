// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, a MonoBehaviour that
// tells whether it is active.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
