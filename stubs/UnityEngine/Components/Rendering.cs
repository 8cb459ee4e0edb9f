// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, TrailRenderer), MeshFilter, Mesh and Light: they keep their values and draw nothing.

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialField;
        bool materialInstanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // As in Unity, reading .material gives this renderer its own copy of the material it had.
        public Material material
        {
            get
            {
                if (!materialInstanced)
                {
                    materialField = materialField != null ? new Material(materialField) : new Material((Shader)null);
                    materialInstanced = true;
                }
                return materialField;
            }
            set { materialField = value; materialInstanced = true; }
        }

        // World-space axis-aligned bounds of what it draws; an empty box at its position when it draws nothing.
        public Bounds bounds
        {
            get
            {
                Bounds? local = LocalBounds();
                if (!local.HasValue) return new Bounds(transform.position, Vector3.zero);
                return WorldBounds(transform, local.Value);
            }
        }

        internal virtual Bounds? LocalBounds() => null;

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override Bounds? LocalBounds() => sprite != null ? sprite.bounds : (Bounds?)null;
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            return filter != null && filter.mesh != null && filter.mesh.vertexCount > 0 ? filter.mesh.LocalBounds() : (Bounds?)null;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set { var p = new Vector3[Mathf.Max(0, value)]; System.Array.Copy(points, p, Mathf.Min(points.Length, p.Length)); points = p; }
        }
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        // Nothing is drawn, so there is no trail to clear.
        public void Clear() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;

        internal Bounds LocalBounds()
        {
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            return b;
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
