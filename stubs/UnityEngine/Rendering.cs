// Engine stand-in (not Unity): a renderer that draws nothing but keeps what the scripts hand it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    /// The host decides whether a shader is supported.
    public class Shader : Object
    {
        public bool isSupported { get; set; } = true;
        public Shader() { }
        public static Shader Find(string name) { return null; }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { }
        public static Vector4 GetGlobalVector(string propertyName) { return Vector4.zero; }
        internal static void Reset() { }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; }
        public void SetFloat(string propertyName, float value) { }
        public void SetVector(string propertyName, Vector4 vector) { }
        public void SetColor(string propertyName, Color color) { }
        public Color GetColor(string propertyName) { return Color.clear; }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { }
        public void SetTexture(string propertyName, Texture texture) { }
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
        public void SetTextureScale(string propertyName, Vector2 scale) { }
        public bool SetPass(int pass) { return true; }
    }

    public class ProceduralMaterial : Material
    {
        public ProceduralMaterial() : base((Shader)null) { }
        public void SetProceduralFloat(string inputName, float value) { }
        public void RebuildTextures() { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) { return Color.clear; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture r = new RenderTexture(width, height, depthBuffer);
            r.format = format;
            return r;
        }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// The host sets a movie's size and audio clip.
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class Graphics
    {
        internal static void Reset() { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void MultiTexCoord2(int unit, float x, float y) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public DepthTextureMode depthTextureMode;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;

        /// The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public void CopyFrom(Camera other) { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public Vector3 WorldToViewportPoint(Vector3 position) { return Vector3.zero; }

        internal static void RenderAll() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class TrailRenderer : Renderer
    {
        public float time;
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        internal static void Reset() { }
        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
