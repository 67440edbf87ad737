/*
 * Drives up to nine blend-shape weights on a list of skinned mesh renderers from inspector values
 * every frame. Update calls Refresh, which writes each switched-on key to every renderer in the
 * list, so any weight set elsewhere on those indices is overwritten on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlendShapeController : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] List<SkinnedMeshRenderer> skinnedMeshRenderers;

    [Header("Key 0")]
    [SerializeField] string key0_name;
    /// <summary>
    /// Weights are limited to 0 to 100 in the inspector and are passed unchanged to
    /// SetBlendShapeWeight.
    /// </summary>
    [SerializeField] [Range(0, 100)] int key0_value;

    [Header("Key 1")]
    [SerializeField] string key1_name;
    [SerializeField][Range(0, 100)] int key1_value;

    [Header("Key 2")]
    [SerializeField] string key2_name;
    [SerializeField][Range(0, 100)] int key2_value;

    [Header("Key 3")]
    [SerializeField] string key3_name;
    [SerializeField][Range(0, 100)] int key3_value;

    [Header("Key 4")]
    [SerializeField] string key4_name;
    [SerializeField][Range(0, 100)] int key4_value;

    [Header("Key 5")]
    [SerializeField] string key5_name;
    [SerializeField][Range(0, 100)] int key5_value;

    [Header("Key 6")]
    [SerializeField] string key6_name;
    [SerializeField][Range(0, 100)] int key6_value;

    [Header("Key 7")]
    [SerializeField] string key7_name;
    [SerializeField][Range(0, 100)] int key7_value;

    [Header("Key 8")]
    [SerializeField] string key8_name;
    [SerializeField][Range(0, 100)] int key8_value;

    private void Update()
    {
        Refresh();
    }
    void Refresh()
    {
        // Each key's slot number, not its name, is the blend-shape index, so key3 always writes
        // index 3 on every renderer.
        for(int i = 0; i < skinnedMeshRenderers.Count; i++)
        {
            // A key is written only when its name field differs from the empty string. The name is
            // read nowhere else, so it acts only as the on switch for that slot.
            if (key0_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(0, key0_value);
            if (key1_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(1, key1_value);
            if (key2_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(2, key2_value);
            if (key3_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(3, key3_value);
            if (key4_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(4, key4_value);
            if (key5_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(5, key5_value);
            if (key6_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(6, key6_value);
            if (key7_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(7, key7_value);
            if (key8_name != "") skinnedMeshRenderers[i].SetBlendShapeWeight(8, key8_value);
        }
    }
}
