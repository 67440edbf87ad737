// Stand-in for the ocean asset: OceanRenderer (the scene's ocean: its sea level is its transform's world
// height), SampleHeightHelper (the water height at a point: the sea level, as there are no waves) and
// ShapeFFT (the wave shape's weight, kept).
using UnityEngine;

namespace Crest
{
    public class OceanRenderer : MonoBehaviour
    {
        static OceanRenderer instance;

        /// <summary>The scene's ocean: the first to wake while no other is alive.</summary>
        public static OceanRenderer Instance => instance != null ? instance : null;

        public float SeaLevel => transform.position.y;

        public Material OceanMaterial { get; set; }

        internal override void OnAwakeInternal()
        {
            if (instance == null) instance = this;
        }

        internal override void OnDestroyInternal()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }
    }

    public class SampleHeightHelper
    {
        Vector3 queryPosition;

        /// <summary>Sets the point to sample.</summary>
        public void Init(Vector3 i_queryPos, float i_minLength = 0f, bool allowMultipleCallsPerFrame = false, Object i_context = null)
        {
            queryPosition = i_queryPos;
        }

        /// <summary>The water height at the point: the sea level (0 without an ocean).</summary>
        public float GetSampleHeight() => OceanRenderer.Instance != null ? OceanRenderer.Instance.SeaLevel : 0f;
    }

    public class ShapeFFT : MonoBehaviour
    {
        public float _weight = 1f;
    }
}
