// Engine stand-in (not the engine): colliders as world-space boxes, and raycasts against the
// enabled ones on the masked layers, nearest first.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool disabled;

        public bool enabled { get { return !disabled; } set { disabled = !value; } }

        /// <summary>
        /// A plain Collider here is a point-sized box at the object's position, where Unity gives
        /// the box around the collider's shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds
        {
            get { return sharedMesh == null ? base.bounds : sharedMesh.bounds.Transformed(transform.localToWorldMatrix); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.localToWorldMatrix.MultiplyPoint(center), Vector3.one * (2 * r));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            var colliders = Engine.GameObjects.Where(go => go.IsLive && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.Components.OfType<Collider>()).Where(c => c.enabled);
            foreach (Collider c in colliders)
            {
                float distance;
                // The test is against the collider's axis-aligned box, not its sphere or mesh
                // shape as in Unity, so hits can land in the box's empty corners.
                if (c.bounds.IntersectRay(ray, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = c };
                    found = true;
                }
            }
            return found;
        }
    }

    public static class LayerMask
    {
        /// <summary>The index of the layer of that name in Engine.Layers, or -1.</summary>
        public static int NameToLayer(string layerName) { return Engine.Layers.IndexOf(layerName); }
    }
}
