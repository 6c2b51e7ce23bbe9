// Stand-in for the Unity engine: Camera, whose projection maths are real (screen, viewport and world
// points, rays) while nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Color = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f, farClipPlane = 1000;
        public bool orthographic;
        public float orthographicSize = 5;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        float m_aspect = -1;
        bool customProjection;
        Matrix4x4 m_projection;

        public float aspect { get { return m_aspect > 0 ? m_aspect : pixelWidth / Mathf.Max(1, pixelHeight); } set { m_aspect = value; } }
        public Rect pixelRect
        {
            // Always measured against the screen size, even when targetTexture is set, unlike
            // Unity, which measures against the target texture.
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection) return m_projection;
                Matrix4x4 m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    m[0, 0] = 1 / (orthographicSize * aspect); m[1, 1] = 1 / orthographicSize;
                    m[2, 2] = -2 / (f - n); m[2, 3] = -(f + n) / (f - n); m[3, 3] = 1;
                }
                else
                {
                    float t = 1 / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                    m[0, 0] = t / aspect; m[1, 1] = t;
                    m[2, 2] = -(f + n) / (f - n); m[2, 3] = -2 * f * n / (f - n); m[3, 2] = -1;
                }
                return m;
            }
            set { m_projection = value; customProjection = true; }
        }
        public void ResetProjectionMatrix() { customProjection = false; }

        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }
        public static Camera[] allCameras { get { return Engine.Live<Camera>().Where(c => c.enabled).ToArray(); } }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            rect = other.rect; targetTexture = other.targetTexture; m_aspect = other.m_aspect;
            customProjection = other.customProjection; m_projection = other.m_projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view into its target on this
        /// call.
        /// </summary>
        public void Render() { }

        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight(local.z);
            if (Mathf.Abs(h) < 1e-8f) h = 1e-8f;
            return new Vector3(0.5f + local.x / (h * aspect) * 0.5f, 0.5f + local.y / h * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            Vector3 local = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Rect p = pixelRect;
            return ViewportToWorldPoint(new Vector3((screen.x - p.x) / p.width, (screen.y - p.y) / p.height, screen.z));
        }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 screen)
        {
            Rect p = pixelRect;
            return ViewportPointToRay(new Vector3((screen.x - p.x) / p.width, (screen.y - p.y) / p.height, 0));
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }
}
