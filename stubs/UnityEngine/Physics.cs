// Stand-in for the engine's Ray, Plane, RaycastHit, Physics, Collider, BoxCollider, SphereCollider,
// Rigidbody and LayerMask. Physics.Raycast tests the ray against the enabled box and sphere colliders of
// the active objects, in their transforms; rigid bodies hold their flags (nothing is simulated).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", origin, dir); }
    }

    public struct Plane
    {
        Vector3 n;
        float d;
        public Plane(Vector3 inNormal, float d) { n = inNormal.normalized; this.d = d; }
        public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; d = -Vector3.Dot(n, inPoint); }
        public Vector3 normal { get { return n; } set { n = value; } }
        public float distance { get { return d; } set { d = value; } }

        /// <summary>Distance along the ray to the plane; false when the ray is parallel or the plane lies behind it.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, n);
            float toPlane = -Vector3.Dot(ray.origin, n) - d;
            if (Mathf.Approximately(along, 0f)) { enter = 0f; return false; }
            enter = toPlane / along;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>The index of a built-in layer, -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(builtIn, layerName);
            return layerName == null ? -1 : i;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Distance along the (normalized) ray to this collider's surface, if it is hit.</summary>
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float distance)
        {
            // In the box's own space the transform is undone; the ray parameter stays the world distance.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 dir = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tMin = 0f, tMax = float.MaxValue;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = Math.Abs(size[axis]) * 0.5f, lo = center[axis] - half, hi = center[axis] + half;
                if (Math.Abs(dir[axis]) < 1e-8f)
                {
                    if (o[axis] < lo || o[axis] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[axis]) / dir[axis], t2 = (hi - o[axis]) / dir[axis];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 toCenter = transform.TransformPoint(center) - ray.origin;
            float along = Vector3.Dot(toCenter, ray.direction);
            float off2 = toCenter.sqrMagnitude - along * along;
            distance = 0f;
            if (off2 > r * r) return false;
            float half = (float)Math.Sqrt(r * r - off2);
            float near = along - half, far = along + half;
            if (far < 0f) return false;
            distance = Math.Max(near, 0f);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        /// <summary>The nearest enabled collider of an active object on the masked layers that the ray meets within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (GameObject go in GameObject.Live)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.Components)
                    if (c is Collider col && col.enabled && col.Intersect(ray, out float d) && d <= best)
                    {
                        best = d;
                        found = true;
                        hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col };
                    }
            }
            return found;
        }
    }
}
