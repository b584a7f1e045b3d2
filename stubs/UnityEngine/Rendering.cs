// Engine stand-in: cameras, renderers, materials and textures; rendering itself only clears to the camera's colour.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextureFormat { ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public sealed class Camera : Behaviour
    {
        internal Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0);

        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float fieldOfView { get; set; } = 60;
        public RenderTexture targetTexture { get; set; }

        float Aspect
        {
            get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Only a target texture is touched, and it is filled with the background colour whatever
        /// clearFlags says; no scene objects are drawn, and with no target texture nothing happens,
        /// whereas Unity renders the scene into the target or onto the screen.
        /// </summary>
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }

        public void ResetAspect() { }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            Vector3 local = new Vector3((2 * position.x / w - 1) * tan * Aspect, (2 * position.y / h - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>True when the point lies inside this camera's view.</summary>
        internal bool Sees(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            if (local.z <= nearClipPlane) return false;
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            return Math.Abs(local.y / local.z) <= tan && Math.Abs(local.x / local.z) <= tan * Aspect;
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new Material[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = false; }
        }

        /// <summary>The first use makes this renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < shared.Length; i++)
                        shared[i] = shared[i] == null ? new Material((Shader)null) : new Material(shared[i]);
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }

        public Material material
        {
            get
            {
                if (shared.Length == 0) { shared = new Material[] { new Material((Shader)null) }; instanced = true; }
                return materials[0];
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
            name = "Material";
        }

        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, float> pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (KeyValuePair<string, Texture> pair in source.textures) textures[pair.Key] = pair.Value;
        }

        public int renderQueue { get; set; } = 2000;
        public Color color { get; set; }
        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { textures["_MainTex"] = value; }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        internal Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        internal Shader(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        internal int w, h;
        internal byte[] pixels;

        internal int width { get { return w; } }
        internal int height { get { return h; } }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }

        internal void Allocate(int width, int height)
        {
            w = width;
            h = height;
            pixels = new byte[width * height * 4];
        }

        internal void Fill(Color c)
        {
            byte[] rgba = { ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a) };
            for (int i = 0; i < pixels.Length; i++) pixels[i] = rgba[i % 4];
        }

        static byte ToByte(float v)
        {
            return (byte)Math.Round(Mathf.Clamp(v, 0, 1) * 255);
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }
        /// <summary>
        /// The format and mipmap arguments are ignored: every texture here holds four RGBA bytes
        /// per pixel and has no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Allocate(width, height); }

        internal static Texture2D Decode(byte[] data)
        {
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Texture2D tex = new Texture2D(image.Width, image.Height);
            tex.pixels = image.Data;
            return tex;
        }

        /// <summary>Copies a block of the active render texture (or of the screen, cleared to the main camera's colour).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture from = RenderTexture.active;
            if (from == null)
            {
                from = new RenderTexture(Screen.width, Screen.height, 24);
                Camera cam = Camera.main;
                from.Fill(cam != null ? cam.backgroundColor : new Color(0, 0, 0, 1));
            }
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx >= from.w || sy >= from.h || dx >= w || dy >= h) continue;
                    Array.Copy(from.pixels, (sy * from.w + sx) * 4, pixels, (dy * w + dx) * 4, 4);
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored, and antiAliasing has no effect; only the colour buffer is
        /// allocated.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }

        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }
    }

    public sealed class Cubemap : Texture { }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        public Texture customBakedTexture { get; set; }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class TextMesh : Component { }

    public sealed class RenderSettings : Object
    {
        public static float ambientIntensity { get; set; } = 1;
        public static Color ambientSkyColor { get; set; }
    }
}
