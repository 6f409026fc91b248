// Stand-in for Unity's engine, not the engine itself (see Object.cs): cameras, materials, textures,
// GL and the screen. The renderer draws nothing, so what a camera renders is a blank image.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public Rect rect;
        public RenderTexture targetTexture;

        /// <summary>
        /// The first camera in the scene, enabled or not, unlike Unity, which gives the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault();

        public static Camera[] allCameras =>
            PlayerLoop.objects.Select(o => o.GetComponent<Camera>()).Where(c => c != null).ToArray();

        /// <summary>Draws nothing, then sends OnPostRender to the camera's GameObject.</summary>
        public void Render()
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                PlayerLoop.Send(behaviour, "OnPostRender");
            }
        }
    }

    public class Renderer : Component
    {
        public Material material;

        internal override Component Copy()
        {
            Renderer copy = (Renderer)base.Copy();
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The active render texture holds nothing drawn, so the texture stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public byte[] EncodeToPNG()
        {
            // Encodes a fresh, fully transparent bitmap of the texture's size rather than the
            // texture's pixels, which Unity would encode.
            using (Bitmap image = new Bitmap(width, height))
            using (MemoryStream png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }
    }

    /// <summary>Immediate-mode lines; the vertices of the last Begin are kept, for a test.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static readonly List<Vector3> vertices = new List<Vector3>();
        public static readonly List<Color> colors = new List<Color>();
        private static Color current;

        public static void Begin(int mode)
        {
            vertices.Clear();
            colors.Clear();
        }

        public static void Color(Color color)
        {
            current = color;
        }

        public static void Vertex(Vector3 vertex)
        {
            vertices.Add(vertex);
            colors.Add(current);
        }

        public static void End()
        {
        }
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static bool fullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once, where Unity applies the change when the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
