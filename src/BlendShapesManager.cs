/*
 * Writes seven fixed blend-shape weights to every listed skinned mesh renderer each frame through
 * Update and Refresh, so the inspector sliders fully own indices 0 to 6 on those meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlendShapesManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] List<SkinnedMeshRenderer> skinnedMeshRenderers;

    [Header("Settings")]
    [SerializeField][Range(0, 100)] int A_E_I = 0;
    [SerializeField][Range(0, 100)] int A_H = 0;
    [SerializeField][Range(0, 100)] int O = 0;
    [SerializeField][Range(0, 100)] int R_SH_K = 0;
    [SerializeField][Range(0, 100)] int TH = 0;
    [SerializeField][Range(0, 100)] int U = 0;
    [SerializeField][Range(0, 100)] int EyeBlinking = 0;

    private void Update()
    {
        Refresh();
    }
    void Refresh()
    {
        // All seven indices are written with no condition, so the shape order on each mesh has to
        // match: A_E_I is index 0, through to EyeBlinking at index 6.
        for (int i = 0; i < skinnedMeshRenderers.Count; i++)
        {
            skinnedMeshRenderers[i].SetBlendShapeWeight(0, A_E_I);
            skinnedMeshRenderers[i].SetBlendShapeWeight(1, A_H);
            skinnedMeshRenderers[i].SetBlendShapeWeight(2, O);
            skinnedMeshRenderers[i].SetBlendShapeWeight(3, R_SH_K);
            skinnedMeshRenderers[i].SetBlendShapeWeight(4, TH);
            skinnedMeshRenderers[i].SetBlendShapeWeight(5, U);
            skinnedMeshRenderers[i].SetBlendShapeWeight(6, EyeBlinking);
        }
    }
}
