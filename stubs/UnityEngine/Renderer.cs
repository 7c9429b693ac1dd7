// Stand-in for the Unity engine (UnityEngine.Renderer): base of renderers; holds materials, sorting and gives world bounds (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";

        // The material instance this renderer made for itself (Unity's renderer.material makes one on first use).
        [System.NonSerialized] Material ownInstance;

        static Material spritesDefault, defaultMaterial;

        // Unity gives a new SpriteRenderer the built-in "Sprites-Default" material, other renderers "Default-Material".
        public Renderer()
        {
            if (this is SpriteRenderer)
            {
                if (spritesDefault == null) spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
                m_Material = spritesDefault;
            }
            else
            {
                if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                m_Material = defaultMaterial;
            }
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        // First use makes a copy of the shared material that only this renderer uses.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null) return null;
                if (!ReferenceEquals(shared, ownInstance))
                {
                    ownInstance = new Material(shared);
                    ownInstance.name = shared.name + " (Instance)";
                    m_Material = ownInstance;
                }
                return ownInstance;
            }
            set { sharedMaterial = value; ownInstance = value; }
        }

        // Bounds of what is drawn, in the object's local space; false when nothing is drawn.
        protected virtual bool GetLocalBounds(out Bounds local)
        {
            local = new Bounds(Vector3.zero, Vector3.zero);
            return false;
        }

        // World-space axis-aligned box around the local bounds moved by the transform (position, rotation, scale).
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!GetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
                Vector3 min = local.min, max = local.max;
                Vector3 wmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 wmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 w = transform.TransformPoint(corner);
                    wmin = Vector3.Min(wmin, w);
                    wmax = Vector3.Max(wmax, w);
                }
                return new Bounds((wmin + wmax) * 0.5f, wmax - wmin);
            }
        }
    }
}
