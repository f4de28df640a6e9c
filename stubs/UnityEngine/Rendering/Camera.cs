// Stand-in for the engine's Camera: settings and real projection maths (view space looks down -Z); Render only raises the render callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        static readonly List<Camera> s_Cameras = new List<Camera>();
        static Camera s_Current;

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] float[] m_LayerCullDistances = new float[32];
        [SerializeField] bool m_LayerCullSpherical;
        [SerializeField] DepthTextureMode m_DepthTextureMode;
        [SerializeField] bool m_UseOcclusionCulling = true;
        [SerializeField] bool m_AllowHDR;
        [NonSerialized] float m_Aspect = -1f;
        [NonSerialized] bool m_CustomProjection;
        [NonSerialized] Matrix4x4 m_ProjectionMatrix;
        [NonSerialized] bool m_CustomWorldToCamera;
        [NonSerialized] Matrix4x4 m_WorldToCameraMatrix;

        static Camera()
        {
            Engine.OnReset += Reset;
        }

        public Camera()
        {
            s_Cameras.Add(this);
        }

        // The callbacks stay: static code (RuntimeInitializeOnLoadMethod) subscribes once per process.
        static void Reset()
        {
            s_Cameras.Clear();
            s_Current = null;
        }

        // ---- finding cameras ----

        static bool IsLive(Camera c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.m_GameObject != null && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy;
        }

        static List<Camera> Enabled()
        {
            s_Cameras.RemoveAll(c => c.m_Destroyed);
            return s_Cameras.FindAll(IsLive);
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Cameras)
                {
                    if (IsLive(c) && c.m_GameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>The camera whose Render is running, else null.</summary>
        public static Camera current
        {
            get { return s_Current; }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get { return Enabled().ToArray(); }
        }

        public static int allCamerasCount
        {
            get { return Enabled().Count; }
        }

        // ---- settings ----

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        public float[] layerCullDistances
        {
            get { return (float[])m_LayerCullDistances.Clone(); }
            set
            {
                if (value == null || value.Length != 32)
                {
                    throw new ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
                }
                m_LayerCullDistances = (float[])value.Clone();
            }
        }

        public bool layerCullSpherical
        {
            get { return m_LayerCullSpherical; }
            set { m_LayerCullSpherical = value; }
        }

        public DepthTextureMode depthTextureMode
        {
            get { return m_DepthTextureMode; }
            set { m_DepthTextureMode = value; }
        }

        public bool useOcclusionCulling
        {
            get { return m_UseOcclusionCulling; }
            set { m_UseOcclusionCulling = value; }
        }

        public bool allowHDR
        {
            get { return m_AllowHDR; }
            set { m_AllowHDR = value; }
        }

        // ---- viewport ----

        /// <summary>The normalised viewport rectangle within the screen or target texture.</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        Vector2 TargetSize()
        {
            if (m_TargetTexture != null)
            {
                return new Vector2(m_TargetTexture.width, m_TargetTexture.height);
            }
            return new Vector2(Screen.width, Screen.height);
        }

        public Rect pixelRect
        {
            get
            {
                Vector2 size = TargetSize();
                float xMin = Mathf.Clamp01(m_Rect.xMin);
                float yMin = Mathf.Clamp01(m_Rect.yMin);
                float xMax = Mathf.Clamp01(m_Rect.xMax);
                float yMax = Mathf.Clamp01(m_Rect.yMax);
                return new Rect(xMin * size.x, yMin * size.y, (xMax - xMin) * size.x, (yMax - yMin) * size.y);
            }
            set
            {
                Vector2 size = TargetSize();
                m_Rect = new Rect(value.x / size.x, value.y / size.y, value.width / size.x, value.height / size.y);
            }
        }

        public int pixelWidth
        {
            get { return Mathf.RoundToInt(pixelRect.width); }
        }

        public int pixelHeight
        {
            get { return Mathf.RoundToInt(pixelRect.height); }
        }

        /// <summary>Width over height of the viewport until a script sets it.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void ResetAspect()
        {
            m_Aspect = -1f;
        }

        // ---- matrices ----

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_CustomProjection)
                {
                    return m_ProjectionMatrix;
                }
                if (m_Orthographic)
                {
                    float h = m_OrthographicSize;
                    float w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set
            {
                m_ProjectionMatrix = value;
                m_CustomProjection = true;
            }
        }

        public void ResetProjectionMatrix()
        {
            m_CustomProjection = false;
        }

        /// <summary>World to view space: the transform's position and rotation (not scale) inverted, with Z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_CustomWorldToCamera)
                {
                    return m_WorldToCameraMatrix;
                }
                Matrix4x4 view = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                view.m20 = -view.m20;
                view.m21 = -view.m21;
                view.m22 = -view.m22;
                view.m23 = -view.m23;
                return view;
            }
            set
            {
                m_WorldToCameraMatrix = value;
                m_CustomWorldToCamera = true;
            }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        public void ResetWorldToCameraMatrix()
        {
            m_CustomWorldToCamera = false;
        }

        // ---- conversions ----

        /// <summary>x and y from 0 to 1 across the viewport; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w != 0f ? clip.w : 1e-7f;
            return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        // The view-space points on the near and far planes under a viewport point.
        void NearFar(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inverse = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f;
            float y = viewport.y * 2f - 1f;
            Vector4 a = inverse * new Vector4(x, y, -1f, 1f);
            Vector4 b = inverse * new Vector4(x, y, 1f, 1f);
            near = new Vector3(a.x, a.y, a.z) / a.w;
            far = new Vector3(b.x, b.y, b.z) / b.w;
        }

        /// <summary>The world point under a viewport point at z world units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 near, far;
            NearFar(position, out near, out far);
            float t = far.z != near.z ? (-position.z - near.z) / (far.z - near.z) : 0f;
            return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near, far;
            NearFar(position, out near, out far);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 origin = toWorld.MultiplyPoint3x4(near);
            return new Ray(origin, toWorld.MultiplyPoint3x4(far) - origin);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // ---- rendering ----

        /// <summary>Raises the render callbacks for this camera; its target texture takes the clear colour.</summary>
        public void Render()
        {
            Camera previous = s_Current;
            s_Current = this;
            try
            {
                Raise(onPreCull);
                SendToScripts("OnPreCull");
                Raise(onPreRender);
                SendToScripts("OnPreRender");
                // A Skybox clear fills the texture with the background colour here, whereas Unity
                // draws the skybox.
                if (m_TargetTexture != null && (m_ClearFlags == CameraClearFlags.SolidColor || m_ClearFlags == CameraClearFlags.Skybox))
                {
                    m_TargetTexture.m_Contents = m_BackgroundColor;
                }
                SendToScripts("OnPostRender");
                Raise(onPostRender);
            }
            finally
            {
                s_Current = previous;
            }
        }

        void Raise(CameraCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback(this);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        void SendToScripts(string message)
        {
            foreach (Component c in m_GameObject.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.m_Destroyed && b.isActiveAndEnabled)
                {
                    Engine.CallMessage(b, message, null);
                }
            }
        }
    }
}
