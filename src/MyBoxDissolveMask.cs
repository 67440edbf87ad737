/*
 * Drives a box-shaped dissolve mask on a list of materials, in edit mode as well as play mode.
 * Start switches each listed material to the box mask variant with no extra mask count. After
 * that, every Update pushes the mesh bounds and the object's placement to them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MyBoxDissolveMask : MonoBehaviour
{
    [Header("Target Materials")]
    public Material[] materials;

    Bounds bounds;
    Vector3 boundMin, boundMax;
    Matrix4x4 trs;

    void Start()
    {
        UpdateMaskKeyword();
        UpdateMaskCountKeyword();
    }
    void Update() => UpdateShaderData();

    void UpdateShaderData()
    {
        bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;
        // Scale is applied to the bounds rather than the matrix, so the inverse TRS only undoes
        // position and rotation; a 2×2×2 centred mesh with localScale 3 sends bounds from -3 to 3
        // on each axis.
        boundMin = Vector3.Scale(bounds.min, gameObject.transform.localScale);
        boundMax = Vector3.Scale(bounds.max, gameObject.transform.localScale);
        trs = Matrix4x4.TRS(gameObject.transform.position, gameObject.transform.rotation, Vector3.one).inverse;

        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] == null) continue;
            
            materials[i].SetVector("_DissolveMaskBoundsMin", boundMin);
            materials[i].SetVector("_DissolveMaskBoundsMax", boundMax);
            materials[i].SetMatrix("_DissolveMaskTRS", trs);
        }
    }

    public void UpdateMaskKeyword()
    {
        if (materials == null) return;

        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] == null) continue;

            // The other shape keywords are turned off before the box keyword is enabled, so only
            // one mask variant stays active.
            materials[i].DisableKeyword("_DISSOLVEMASK_XYZ_AXIS");
            materials[i].DisableKeyword("_DISSOLVEMASK_PLANE");
            materials[i].DisableKeyword("_DISSOLVEMASK_SPHERE");
            materials[i].DisableKeyword("_DISSOLVEMASK_CYLINDER");
            materials[i].DisableKeyword("_DISSOLVEMASK_CONE");
            materials[i].EnableKeyword("_DISSOLVEMASK_BOX");

            materials[i].SetFloat("_DissolveMask", 4);
        }
    }

    public void UpdateMaskCountKeyword()
    {
        if (materials == null) return;

        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] == null) continue;

            materials[i].DisableKeyword("_DISSOLVEMASKCOUNT_FOUR");
            materials[i].DisableKeyword("_DISSOLVEMASKCOUNT_THREE");
            materials[i].DisableKeyword("_DISSOLVEMASKCOUNT_TWO");

            materials[i].SetFloat("_DissolveMaskCount", 0f);
        }
    }
}
