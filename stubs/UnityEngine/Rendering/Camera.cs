// Stand-in for the Unity engine: Camera (settings and real projections, nothing rendered).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float m_FieldOfView = 60f;

        [SerializeField]
        private float m_NearClipPlane = 0.3f;

        [SerializeField]
        private float m_FarClipPlane = 1000f;

        [SerializeField]
        private bool m_Orthographic;

        [SerializeField]
        private float m_OrthographicSize = 5f;

        [SerializeField]
        private int m_CullingMask = -1;

        [SerializeField]
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        [SerializeField]
        private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        [SerializeField]
        private RenderTexture m_TargetTexture;

        [SerializeField]
        private DepthTextureMode m_DepthTextureMode = DepthTextureMode.None;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                // With scenes loaded side by side, the active scene's camera comes first.
                Camera found = null;
                foreach (Camera camera in AllLive<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        if (camera.gameObject.scene == SceneManagement.SceneManager.GetActiveScene())
                        {
                            return camera;
                        }
                        found = found ?? camera;
                    }
                }
                return found;
            }
        }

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

        public DepthTextureMode depthTextureMode
        {
            get { return m_DepthTextureMode; }
            set { m_DepthTextureMode = value; }
        }

        // The size of the target texture when there is one, else of the screen.
        public int pixelWidth
        {
            // There is no viewport rect here, so the camera always spans the whole target or
            // screen, unlike Unity, which scales these sizes, and the projections built on them,
            // by Camera.rect.
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        // Viewport (0..1 from the bottom-left corner); z is the distance along the view axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = m_Orthographic ? m_OrthographicSize : c.z * HalfTan();
            float halfWidth = halfHeight * Aspect();
            return new Vector3(0.5f + 0.5f * c.x / halfWidth, 0.5f + 0.5f * c.y / halfHeight, c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : position.z * HalfTan();
            float halfWidth = halfHeight * Aspect();
            Vector3 c = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * c;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        // The ray starts on the near plane; it spreads from the camera, or runs along the view
        // axis for an orthographic camera.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        private float HalfTan()
        {
            return (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0);
        }

        private float Aspect()
        {
            return (float)pixelWidth / pixelHeight;
        }
    }
}
