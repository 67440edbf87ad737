// Stand-in for UnityEngine.Camera: the main camera (the first enabled camera on an active object tagged
// "MainCamera") and the conversions between world, screen and viewport points and rays, by a perspective
// (or orthographic) projection onto Screen.width x Screen.height. Nothing is rendered; `show` tells an
// orthographic camera's size and whether it is on.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Camera : Behaviour, StandIn.IShown
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public bool orthographic { get; set; }

        /// <summary>Half the view's height in world units, when orthographic.</summary>
        public float orthographicSize { get; set; } = 5f;

        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        string StandIn.IShown.Shown => orthographic
            ? "orthographic size " + orthographicSize.ToString("0.##", CultureInfo.InvariantCulture) + (enabled ? "" : ", off")
            : null;

        public static Camera main
        {
            get
            {
                foreach (var c in cameras)
                    if (!c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        internal override void OnAwakeInternal() { if (!cameras.Contains(this)) cameras.Add(this); }

        internal override void OnDestroyInternal() => cameras.Remove(this);

        /// <summary>The half sizes of the view at distance 1 (perspective) or at any distance (orthographic).</summary>
        Vector2 HalfView()
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfView();
            float depthScale = orthographic ? 1f : local.z;
            if (!orthographic && Mathf.Abs(depthScale) < 1e-6f) depthScale = 1e-6f;
            return new Vector3(0.5f + local.x / depthScale / half.x * 0.5f, 0.5f + local.y / depthScale / half.y * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfView();
            float scale = orthographic ? 1f : position.z;
            var local = new Vector3((position.x - 0.5f) * 2f * half.x * scale, (position.y - 0.5f) * 2f * half.y * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var onNear = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var direction = orthographic ? transform.forward : onNear - transform.position;
            return new Ray(onNear, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
    }
}
