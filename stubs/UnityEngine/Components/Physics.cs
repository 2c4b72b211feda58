// Stand-in for UnityEngine's 2D and 3D colliders and the Physics queries the code makes (from the objects' world positions and sizes).
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        /// <summary>Whether the world point lies inside this collider.</summary>
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 p)
        {
            Vector3 s = transform.lossyScale;
            Vector2 d = p - (Vector2)transform.position;
            return Mathf.Abs(d.x) <= Mathf.Abs(size.x * s.x) / 2f && Mathf.Abs(d.y) <= Mathf.Abs(size.y * s.y) / 2f;
        }
    }

    public static class Physics2D
    {
        /// <summary>The active, enabled collider containing the point; of several, as in Unity, the one with the lowest Z.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.Contains(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }

    public class Collider : Behaviour { }

    /// <summary>An axis-aligned box: center and size in local units, scaled by the object.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest active BoxCollider the ray enters (slab test against its world box).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled) continue;
                Vector3 m = c.transform.TransformPoint(c.center), h = Vector3.Scale(c.size, c.transform.lossyScale) * 0.5f;
                float[] mid = { m.x, m.y, m.z }, half = { h.x, h.y, h.z }, org = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
                float near = 0f, far = float.MaxValue;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = org[i], d = dir[i], lo = mid[i] - Mathf.Abs(half[i]), hi = mid[i] + Mathf.Abs(half[i]);
                    if (Mathf.Abs(d) < 1e-6f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near < hit.distance) hit = new RaycastHit { collider = c, distance = near };
            }
            return hit.collider != null;
        }
    }
}
