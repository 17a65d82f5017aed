// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): renderers, meshes, materials, sprites,
// textures, text, particles, the camera, gizmos and the UI widgets, as plain state. Not the real
// engine: nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws nothing here; in Unity it draws a line in the scene view while gizmos are being drawn.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField]
        Material m_SharedMaterial;
        bool m_OwnsMaterial;

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = false;
            }
        }

        /// <summary>On first read the renderer gets its own copy of the shared material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    m_SharedMaterial = m_SharedMaterial == null ? new Material("Default-Material") : new Material(m_SharedMaterial);
                    m_SharedMaterial.name += " (Instance)";
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = true;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        /// <summary>Centred on the transform, of size scaled by the (absolute) world scale.</summary>
        public override Bounds bounds
        {
            // Size comes from the size property whatever the sprite, with zero depth. In Unity, a
            // sprite renderer in simple draw mode takes its bounds from the sprite, and size
            // counts only in sliced or tiled mode.
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0f));
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        /// <summary>The mesh filter's mesh bounds placed by the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                    return base.bounds;
                Bounds local = filter.sharedMesh.bounds;
                Vector3 s = transform.lossyScale;
                // Only the scale is applied to the extent, so rotation never widens these bounds.
                // Unity's renderer bounds are the world-aligned box around the rotated mesh
                // bounds.
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        Mesh m_Mesh;

        /// <summary>Made on first read when there is none.</summary>
        public Mesh mesh
        {
            get => m_Mesh == null ? (m_Mesh = new Mesh()) : m_Mesh;
            set => m_Mesh = value;
        }

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        /// <summary>Setting the vertices recalculates the bounds, as in Unity.</summary>
        public Vector3[] vertices
        {
            get => m_Vertices;
            set
            {
                m_Vertices = value ?? new Vector3[0];
                RecalculateBounds();
            }
        }

        public void Clear()
        {
            vertices = null;
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            Vector3 min = m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, max = min;
            foreach (Vector3 v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        /// <summary>Stand-in for a material made from a shader: a blank material with this name.</summary>
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 offset) ? offset : Vector2.zero;
        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }
    }

    /// <summary>
    /// Carries no data here, unlike Unity's Sprite, which has a texture, a rect and bounds.
    /// </summary>
    public sealed class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// Particles as time: a playOnAwake system plays each time its object becomes active, and lives
    /// for duration seconds of scaled time.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        double m_PlayStart;

        [field: SerializeField] public bool playOnAwake { get; set; } = true;

        /// <summary>Stand-in only: how long the particles last once playing, in seconds.</summary>
        [field: SerializeField] public float duration { get; set; } = 1f;

        public bool isPlaying => m_Playing && Time.s_Time - m_PlayStart < duration;

        public bool IsAlive(bool withChildren = true) => Array.Exists(Systems(withChildren), ps => ps.isPlaying);
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        internal override void OnGameObjectActivated() => SetPlaying(playOnAwake);
        internal override void OnGameObjectDeactivated() => SetPlaying(false);

        void SetPlaying(bool playing)
        {
            m_Playing = playing;
            m_PlayStart = Time.s_Time;
        }
    }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_All = new List<Camera>();

        public Camera() => s_All.Add(this);

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                return s_All.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float aspect { get; set; } = 16f / 9f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing here; in Unity it draws a line in the scene view while gizmos are being
        /// drawn.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Behaviour
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public sealed class Image : Behaviour
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        /// <summary>
        /// Any value is kept as set; Unity clamps fillAmount to the range 0 to 1.
        /// </summary>
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
    }

    public sealed class InputField : Behaviour
    {
        [field: SerializeField] public string text { get; set; } = "";
    }
}
