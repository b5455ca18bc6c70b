// Stand-in for Unity's physics queries (Physics, RaycastHit, Collider, BoxCollider): raycasts over
// axis-aligned box colliders placed around their transforms' world positions.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test; a ray starting inside the box does not hit it, as in Unity.
        internal override bool Intersect(Ray ray, out float distance)
        {
            // The box is axis-aligned at the transform's world position and ignores its rotation
            // and scale, unlike Unity, whose BoxCollider turns and scales with its transform.
            Vector3 min = transform.position + center - size / 2f, max = min + size;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) enter = float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            distance = enter;
            return enter >= 0f && enter <= exit;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(ray, maxDistance, layerMask, queryTriggerInteraction).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Hits nearest first in the array's first slots, the rest cleared; returns the count.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(ray, maxDistance, layerMask, queryTriggerInteraction).Take(results.Length).ToArray();
            Array.Clear(results);
            hits.CopyTo(results, 0);
            return hits.Length;
        }

        private static RaycastHit[] Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            ray = new Ray(ray.origin, ray.direction);
            // Triggers are hit under UseGlobal just as under Collide and are left out only for
            // Ignore, whereas Unity resolves UseGlobal through Physics.queriesHitTriggers.
            return Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore))
                .Select(c => c.Intersect(ray, out var dist) && dist <= maxDistance
                    ? new RaycastHit { collider = c, distance = dist, point = ray.GetPoint(dist) }
                    : default)
                .Where(h => h.collider != null)
                .OrderBy(h => h.distance)
                .ToArray();
        }
    }
}
