// Stand-in for the engine's renderers: Renderer (enabled, materials, shadow casting),
// MeshRenderer, SkinnedMeshRenderer (mesh and blend shape weights), MeshFilter, LineRenderer (its points
// and widths) and TrailRenderer. They keep their values; nothing is drawn (`show` prints a line's count of points).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool rendererEnabled = true;
        Material[] slots = new Material[0];
        bool[] ownCopy = new bool[0];
        ShadowCastingMode castMode = ShadowCastingMode.On;

        public bool enabled { get => rendererEnabled; set => rendererEnabled = value; }

        public ShadowCastingMode shadowCastingMode { get => castMode; set => castMode = value; }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set
            {
                slots = value == null ? new Material[0] : (Material[])value.Clone();
                ownCopy = new bool[slots.Length];
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh mesh;
        List<float> blendShapeWeights = new List<float>();

        public Mesh sharedMesh { get => mesh; set => mesh = value; }

        /// <summary>
        /// The stub grows its list of weights for any index from zero up, whatever the mesh holds,
        /// and silently drops a negative one; Unity checks the index against the mesh's blend
        /// shapes instead.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) return;
            while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }
    }

    public class MeshFilter : Component
    {
        Mesh mesh;

        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class LineRenderer : Renderer, StandIn.IShown
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        float widthAtStart = 1f, widthAtEnd = 1f;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }

        string StandIn.IShown.Shown => points.Length + " points";

        public float startWidth { get => widthAtStart; set => widthAtStart = value; }

        public float endWidth { get => widthAtEnd; set => widthAtEnd = value; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return points[index];
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Removes the trail's points; there are none kept here, as nothing is drawn.</summary>
        public void Clear() { }
    }
}
