using UnityEngine;

[ExecuteInEditMode]
public class MoveWithSceneViewCam : MonoBehaviour
{
    [SerializeField] private bool syncWithSceneView;

    private Vector3 originalCamPos;
    private Quaternion originalCamRot;

    private bool testOnEditorPrev;

    private void OnEnable()
    {
        // Sync always starts off whenever the component is enabled, edit mode included.
        syncWithSceneView = false;
    }
}
