/*
 * Hides the assigned mesh renderer each time this component is enabled.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class DisableMeshRendererOnRuntime : MonoBehaviour
{
    [SerializeField] private MeshRenderer render;

    private void OnEnable ()
    {
        render.enabled = false;
    }
}
