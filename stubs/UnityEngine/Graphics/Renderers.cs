// Stand-in for the engine's renderers: Renderer (enabled, materials, shadow casting, world bounds),
// MeshRenderer, SkinnedMeshRenderer (mesh and blend shape weights), MeshFilter, LineRenderer (its points
// and widths) and TrailRenderer. They keep their values; nothing is drawn.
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

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set
            {
                if (slots.Length == 0) Resize(1);
                slots[0] = value;
                ownCopy[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set
            {
                slots = value == null ? new Material[0] : (Material[])value.Clone();
                ownCopy = new bool[slots.Length];
            }
        }

        /// <summary>The renderer's own copy of its first material, made from the shared one on first use.</summary>
        public Material material
        {
            get => slots.Length > 0 ? OwnCopy(0) : null;
            set => sharedMaterial = value;
        }

        /// <summary>The renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++) OwnCopy(i);
                return (Material[])slots.Clone();
            }
            set => sharedMaterials = value;
        }

        /// <summary>The world box around the mesh (or around the point where the renderer is, without one).</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds();
                var t = transform;
                var box = new Bounds(t.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y,
                                             (i & 4) == 0 ? local.min.z : local.max.z);
                    box.Encapsulate(t.TransformPoint(corner));
                }
                return box;
            }
        }

        internal virtual Bounds LocalBounds()
        {
            var filter = gameObject.GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }

        void Resize(int count)
        {
            Array.Resize(ref slots, count);
            Array.Resize(ref ownCopy, count);
        }

        Material OwnCopy(int i)
        {
            if (!ownCopy[i] && slots[i] != null)
            {
                var source = slots[i];
                slots[i] = new Material(source) { name = source.name + " (Instance)" };
            }
            ownCopy[i] = true;
            return slots[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh mesh;
        List<float> blendShapeWeights = new List<float>();

        public Mesh sharedMesh { get => mesh; set => mesh = value; }

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) return;
            while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index) => index >= 0 && index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f;

        internal override Bounds LocalBounds() => mesh != null ? mesh.bounds : base.LocalBounds();
    }

    public class MeshFilter : Component
    {
        Mesh mesh;

        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        float widthAtStart = 1f, widthAtEnd = 1f;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }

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
