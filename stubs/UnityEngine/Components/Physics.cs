// Stand-in for Unity's 2D and 3D physics: colliders and rigidbodies keep their values, a 3D ray finds box colliders,
// a 2D point finds the collider under it, nothing moves or collides.
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // A ray hits the nearest enabled BoxCollider of an active object ahead of its origin, the box
        // (size, centred) taken in its object's space.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled) continue;
                Vector3 o = box.transform.InverseTransformPoint(ray.origin);
                Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(ds[i]) < 1e-9f) { if (Mathf.Abs(os[i]) > hs[i]) near = float.PositiveInfinity; continue; }
                    float a = (-hs[i] - os[i]) / ds[i], b = (hs[i] - os[i]) / ds[i];
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near > far || near < 0 || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(near) };
            }
            return hitInfo.collider != null;
        }
    }

    public static class Physics2D
    {
        public static float velocityThreshold { get; set; } = 1f;

        // A zero-length ray, as the callers cast it, is a point test: it hits an enabled collider under
        // the point, the one nearest the camera (lowest z) first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) =>
            new RaycastHit2D { collider = Object.FindObjectsOfType<Collider2D>().Where(c => c.OverlapPoint(origin)).OrderBy(c => c.transform.position.z).FirstOrDefault() };
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct ContactPoint2D
    {
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // ---- 3D ----

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Rigidbody : Component
    {
        Vector3 velocity, angularVelocity;

        // A force for one physics step of unit mass, as ForceMode.Force applies it.
        public void AddForce(float x, float y, float z) => velocity += new Vector3(x, y, z) * Time.fixedDeltaTime;
        public void AddTorque(float x, float y, float z) => angularVelocity += new Vector3(x, y, z) * Time.fixedDeltaTime;
    }

    // ---- 2D ----

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        // Shape corners in local space; the world bounds are their box after the transform.
        internal abstract Vector2[] LocalOutline();

        // As in Unity, a disabled collider (or one on an inactive object) has empty bounds at the origin.
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds(Vector3.zero, Vector3.zero);
                var pts = LocalOutline().Select(p => transform.TransformPoint(p)).ToArray();
                if (pts.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (var p in pts) b.Encapsulate(p);
                b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
                b.extents = new Vector3(b.extents.x, b.extents.y, 0f);
                return b;
            }
        }

        // Whether a world point lies inside the shape (tested in the collider's local plane).
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector2 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Inside(local);
        }

        internal virtual bool Inside(Vector2 p) => PolygonContains(LocalOutline(), p);

        internal static bool PolygonContains(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        // The sprite's local rectangle, which Unity fits a new 2D collider to.
        internal Bounds? SpriteBounds()
        {
            var sr = GetComponent<SpriteRenderer>();
            return sr != null && sr.sprite != null ? sr.sprite.bounds : (Bounds?)null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2? sizeField, offsetField;

        // Unset, size and offset fit the sprite as Unity fits a BoxCollider2D added to a sprite (1 x 1 without one).
        public Vector2 size { get => sizeField ?? (Vector2)(SpriteBounds()?.size ?? Vector3.one); set => sizeField = value; }
        public Vector2 offset { get => offsetField ?? (Vector2)(SpriteBounds()?.center ?? Vector3.zero); set => offsetField = value; }

        internal override Vector2[] LocalOutline()
        {
            Vector2 h = size * 0.5f, o = offset;
            return new[] { o + new Vector2(-h.x, -h.y), o + new Vector2(h.x, -h.y), o + new Vector2(h.x, h.y), o + new Vector2(-h.x, h.y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] pointsField;

        // Unset, the outline is the sprite's rectangle (or a unit square without one).
        public Vector2[] points
        {
            get
            {
                if (pointsField != null) return (Vector2[])pointsField.Clone();
                var b = SpriteBounds() ?? new Bounds(Vector3.zero, Vector3.one);
                return new Vector2[] { new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y), new Vector2(b.max.x, b.max.y), new Vector2(b.min.x, b.max.y) };
            }
            set => pointsField = value == null ? null : (Vector2[])value.Clone();
        }

        internal override Vector2[] LocalOutline() => points;
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
    }
}
