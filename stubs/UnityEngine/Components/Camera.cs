// Stand-in for UnityEngine.Camera (real screen/viewport/world conversions from its transform, projection and the Screen size; renders nothing), Graphics and Gizmos.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? m_Aspect;

        // The stand-in's cameras start orthographic, as every camera of this 2D game is.
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public float aspect
        {
            get { return m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_Aspect = value; }
        }

        int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public int pixelWidth { get { return (int)(TargetWidth * rect.width); } }
        public int pixelHeight { get { return (int)(TargetHeight * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight); } }

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().Where(c => c.gameObject.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault(); }
        }
        public static Camera current { get; internal set; }

        // Clears the target texture to the background colour; nothing is drawn.
        public void Render()
        {
            if (targetTexture == null || clearFlags == CameraClearFlags.Nothing || clearFlags == CameraClearFlags.Depth) return;
            Color[] p = targetTexture.Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = backgroundColor;
        }

        // ---- conversions: viewport (0..1) <-> camera space <-> world ----
        Vector3 ViewportToCamera(Vector3 v)
        {
            float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3((v.x * 2f - 1f) * halfH * aspect, (v.y * 2f - 1f) * halfH, v.z);
        }
        Vector3 CameraToViewport(Vector3 c)
        {
            float halfH = orthographic ? orthographicSize : c.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Mathf.Approximately(halfH, 0f)) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3((c.x / (halfH * aspect) + 1f) * 0.5f, (c.y / halfH + 1f) * 0.5f, c.z);
        }
        Vector3 CameraToWorld(Vector3 c) { return transform.position + transform.rotation * c; }
        Vector3 WorldToCamera(Vector3 w) { return Quaternion.Inverse(transform.rotation) * (w - transform.position); }

        public Vector3 ViewportToWorldPoint(Vector3 position) { return CameraToWorld(ViewportToCamera(position)); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return CameraToViewport(WorldToCamera(position)); }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.width > 0 ? (position.x - pr.x) / pr.width : 0f, pr.height > 0 ? (position.y - pr.y) / pr.height : 0f, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
    }

    public static class Graphics
    {
        // Copies the source's pixels into the destination (scaled, nearest); materials have no effect.
        public static void Blit(Texture source, RenderTexture dest) { if (dest != null) dest.CopyFrom(source); }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { Blit(source, dest); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
