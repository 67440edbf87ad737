// Stand-in for UnityEngine.CanvasGroup: the alpha, interactable and blocksRaycasts of a UI branch. The
// UI stand-ins read interactable (Selectable) and blocksRaycasts (the pointer's raycast); alpha is kept.
using System.Globalization;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour, StandIn.IShown
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        string StandIn.IShown.Shown => alpha != 1f ? "alpha " + alpha.ToString("0.###", CultureInfo.InvariantCulture) : null;
    }
}
