// Engine stand-in (not Unity): cameras and renderers as plain state. Each frame every enabled
// camera hands its image effects (OnRenderImage) screen-sized render textures, chained as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public DepthTextureMode depthTextureMode;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;

        int pixelWidth { get { return targetTexture ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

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

        /// Takes the other camera's settings, its transform's place and its object's layer.
        public void CopyFrom(Camera other)
        {
            cullingMask = other.cullingMask;
            depthTextureMode = other.depthTextureMode;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            fieldOfView = other.fieldOfView;
            targetTexture = other.targetTexture;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// Renders at once into targetTexture (null: the screen); kept as a "Render" drawing.
        public void RenderWithShader(Shader shader, string replacementTag)
        {
            Graphics.Keep(new Drawing { kind = "Render", target = targetTexture, shader = shader, replacementTag = replacementTag, cullingMask = cullingMask });
        }

        /// Perspective projection: x, y in 0..1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            return new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
        }

        internal static void RenderAll()
        {
            foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
                if (c.enabled) c.RenderImageEffects();
        }

        // The scene goes into a screen-sized texture; each effect's destination is the next one's
        // source; the last one's is the camera's target (null: the screen).
        void RenderImageEffects()
        {
            List<MonoBehaviour> effects = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
                if (b.started && b.enabled && OnRenderImage(b.GetType()) != null) effects.Add(b);
            if (effects.Count == 0) return;
            RenderTexture target = targetTexture;
            int w = pixelWidth, h = pixelHeight;
            RenderTexture source = RenderTexture.GetTemporary(w, h);
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture destination = i == effects.Count - 1 ? target : RenderTexture.GetTemporary(w, h);
                Engine.Invoke(effects[i], OnRenderImage(effects[i].GetType()), new object[] { source, destination });
                RenderTexture.ReleaseTemporary(source);
                source = destination;
            }
        }

        /// OnRenderImage(source, destination) of the most derived type that declares an OnRenderImage.
        static MethodInfo OnRenderImage(Type type)
        {
            return Array.Find(Engine.Declared(type, "OnRenderImage"), m => m.GetParameters().Length == 2);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;

        /// This renderer's own copy of sharedMaterial, made the first time it is asked for, as in Unity.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, instance)) instance = sharedMaterial = new Material(sharedMaterial);
                return sharedMaterial;
            }
            set { sharedMaterial = instance = value; }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class TrailRenderer : Renderer
    {
        public float time;
    }
}
