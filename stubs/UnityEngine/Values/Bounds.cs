// Stand-in for UnityEngine's Bounds (headless engine; see README).
namespace UnityEngine
{
    /// <summary>
    /// Stores a box as a center and half-size extents; unlike Unity's Bounds, min and max here can
    /// only be read, not set.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }
}
