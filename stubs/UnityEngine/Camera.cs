// Stand-in for the Unity engine (UnityEngine.Camera): screen/viewport/world conversions from the camera's transform, size and viewport rect (nothing is rendered).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        /// <summary>
        /// A new camera in this stub starts orthographic, while a Camera component added in Unity
        /// starts with a perspective projection.
        /// </summary>
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] DepthTextureMode m_DepthTextureMode;
        float m_Aspect = -1f;   // < 0: from the pixel rect

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }

        /// <summary>Viewport rectangle in normalized screen coordinates (0..1).</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
                float x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
                m_Rect = new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0));
            }
        }

        /// <summary>Viewport rectangle in screen pixels.</summary>
        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth { get { return (int)Math.Round(pixelRect.width); } }
        public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }

        /// <summary>Width over height; follows the pixel rect until set, ResetAspect returns to that.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        // ---------------- finding cameras ----------------

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Enabled())
                {
                    if (c.gameObject.tag == "MainCamera") return c;
                    // Unity's Camera.main gives null when no enabled camera is tagged MainCamera.
                    // This stub instead falls back to the first enabled camera it finds.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>The last camera rendered; here the main camera.</summary>
        public static Camera current { get { return main; } }

        public static Camera[] allCameras { get { return Enabled().ToArray(); } }
        public static int allCamerasCount { get { return Enabled().Count; } }

        static List<Camera> Enabled()
        {
            var list = new List<Camera>();
            foreach (var c in EngineLoop.SceneCameras())
                if (c.gameObject.activeInHierarchy && c.enabled) list.Add(c);
            return list;
        }

        // ---------------- conversions ----------------
        // Camera space: right, up and forward of the transform; the camera looks along +forward.
        // Viewport: (0,0) bottom-left, (1,1) top-right of the camera rect; z = distance along forward.

        Vector3 Right() { return transform.rotation * Vector3.right; }
        Vector3 Up() { return transform.rotation * Vector3.up; }
        Vector3 Forward() { return transform.rotation * Vector3.forward; }

        // Half extents of the view at distance z in front of the camera.
        void HalfExtents(float z, out float halfW, out float halfH)
        {
            halfH = m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0);
            halfW = halfH * aspect;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfExtents(position.z, out halfW, out halfH);
            float lx = (position.x - 0.5f) * 2f * halfW;
            float ly = (position.y - 0.5f) * 2f * halfH;
            return transform.position + Right() * lx + Up() * ly + Forward() * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float lx = Vector3.Dot(d, Right()), ly = Vector3.Dot(d, Up()), lz = Vector3.Dot(d, Forward());
            float halfW, halfH;
            HalfExtents(lz, out halfW, out halfH);
            float vx = halfW != 0f ? lx / (2f * halfW) + 0.5f : 0.5f;
            float vy = halfH != 0f ? ly / (2f * halfH) + 0.5f : 0.5f;
            return new Vector3(vx, vy, lz);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>Starts on the near plane; orthographic rays run along forward, perspective ones away from the camera.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 dir = m_Orthographic ? Forward() : (near - transform.position).normalized;
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
