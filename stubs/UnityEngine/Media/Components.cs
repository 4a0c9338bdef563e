// Stands in for UnityEngine's Camera, Material, Renderer, Rigidbody and Animation: state only, no picture or physics.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }

        /// <summary>Nothing is drawn; the target keeps its (blank) content.</summary>
        public void Render() { }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material mat;

        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own material, made on first use as in Unity.</summary>
        public Material material
        {
            get { return mat ?? (mat = new Material { name = "Default-Material (Instance)" }); }
            set { mat = value; }
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }

    public class Animation : Behaviour
    {
        /// <summary>No clips exist here, so, as Unity does for an Animation without a clip,
        /// Play starts nothing and returns false.</summary>
        public bool Play() { return false; }

        public bool isPlaying => false;

        public void Stop() { }
    }
}
