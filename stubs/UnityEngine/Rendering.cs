// Stand-in for Unity's rendering types: no renderer here, so they hold their values and draw
// nothing; Texture2D writes and reads real PNG files through BigGustave.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    /// <summary>
    /// Rendering types that hold their values without drawing anything.
    /// </summary>
    public class Sprite : Object { }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1f, 1f);
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public enum MeshTopology { Triangles }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] indices = new int[0];

        public void MarkDynamic() { }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetIndices(int[] inIndices, MeshTopology topology, int submesh) => indices = inIndices;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>
        /// Unity picks the first enabled camera tagged MainCamera; this stub takes any enabled
        /// camera on an active object.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public void Render() { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                // The PNG is a blank image of the right size, since ReadPixels copies nothing
                // here; Unity encodes the texture's pixels.
                PngBuilder.Create(width, height, true).Save(stream);
                return stream.ToArray();
            }
        }

        public bool LoadImage(byte[] data)
        {
            var png = Png.Open(new MemoryStream(data));
            width = png.Width;
            height = png.Height;
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        float speed = 1f;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public float simulationSpeed { get => system.speed; set => system.speed = value; }
        }
    }
}
