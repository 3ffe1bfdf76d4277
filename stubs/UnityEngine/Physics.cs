// Stand-in for the Unity engine's physics and camera (UnityEngine.dll): not a physics engine. Bodies
// move by their velocity, overlapping colliders get enter/stay/exit messages, rays hit spheres and
// axis-aligned boxes, and the camera is a plain perspective projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// angularVelocity is stored but never applied, and nothing here adds gravity; in Unity a
        /// body turns by its angular velocity and, with the default useGravity, falls.
        /// </summary>
        public Vector3 velocity, angularVelocity;
        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            // Force and Acceleration do nothing in this stub, and Impulse adds the rotated force
            // to velocity with no mass, while Unity divides an impulse by mass and applies the
            // other two modes over the step.
            if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) velocity += transform.rotation * force;
        }
    }

    public class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public bool isTrigger;
        public PhysicMaterial material;
        internal bool Live { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class SphereCollider : Collider { public float radius = 0.5f; }

    public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        static List<Collider> colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { colliders.Clear(); touching.Clear(); }
        internal static void Register(Component c) { if (c is Collider) colliders.Add((Collider)c); }

        /// <summary>One fixed step: bodies move, then overlaps are told to both objects.</summary>
        internal static void Simulate(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            List<Collider> live = colliders.Where(c => c.Live).ToList();
            foreach (Rigidbody body in live.Select(c => c.GetComponent<Rigidbody>()).Where(b => b != null).Distinct())
                body.transform.position += body.velocity * dt;
            foreach ((Collider, Collider) pair in touching.ToList())
                if (!pair.Item1.Live || !pair.Item2.Live) touching.Remove(pair);
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.Live || !b.Live) continue;
                    if (a.gameObject == b.gameObject) continue;
                    bool overlap = Overlap(a, b);
                    bool was = touching.Contains((a, b));
                    // Any two live colliders get messages here, even with no Rigidbody on either,
                    // and a non-trigger pair gets no Stay message; Unity needs a Rigidbody on at
                    // least one side and sends OnCollisionStay each step.
                    if (overlap && !was) { touching.Add((a, b)); Tell(a, b, "Enter"); }
                    else if (overlap && (a.isTrigger || b.isTrigger)) Tell(a, b, "Stay");
                    else if (!overlap && was) { touching.Remove((a, b)); Tell(a, b, "Exit"); }
                }
            }
        }

        static void Tell(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendAll(a.gameObject, "OnTrigger" + phase, b);
                if (a.Live && b.Live) Engine.SendAll(b.gameObject, "OnTrigger" + phase, a);
            }
            else if (phase != "Stay")
            {
                Vector3 va = Velocity(a), vb = Velocity(b);
                Engine.SendAll(a.gameObject, "OnCollision" + phase, new Collision { gameObject = b.gameObject, relativeVelocity = va - vb });
                if (a.Live && b.Live) Engine.SendAll(b.gameObject, "OnCollision" + phase, new Collision { gameObject = a.gameObject, relativeVelocity = vb - va });
            }
        }

        static Vector3 Velocity(Collider c) { Rigidbody r = c.GetComponent<Rigidbody>(); return r == null ? Vector3.zero : r.velocity; }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider && b is SphereCollider)
                return Vector3.Distance(a.transform.position, b.transform.position) < ((SphereCollider)a).radius + ((SphereCollider)b).radius;
            if (a is BoxCollider && b is BoxCollider)
            {
                // Sizes and radii are used as given, ignoring the transform's scale and rotation,
                // whereas Unity's colliders follow both.
                Vector3 d = a.transform.position - b.transform.position, s = (((BoxCollider)a).size + ((BoxCollider)b).size) / 2;
                return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
            }
            SphereCollider sphere = (a as SphereCollider) ?? (SphereCollider)b;
            BoxCollider box = (a as BoxCollider) ?? (BoxCollider)b;
            Vector3 p = sphere.transform.position, c = box.transform.position, h = box.size / 2;
            Vector3 q = new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
            return Vector3.Distance(p, q) < sphere.radius;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest live collider in the mask along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in colliders.Where(c => c.Live && ((1 << c.gameObject.layer) & layerMask) != 0))
            {
                float t = Distance(ray, c);
                if (t >= 0 && t < best) { best = t; hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * t }; }
            }
            return hitInfo.collider != null;
        }

        static float Distance(Ray ray, Collider c)
        {
            Vector3 centre = c.transform.position;
            if (c is SphereCollider)
            {
                float r = ((SphereCollider)c).radius;
                Vector3 m = ray.origin - centre;
                float b = Vector3.Dot(m, ray.direction), cc = Vector3.Dot(m, m) - r * r;
                if (cc > 0 && b > 0) return -1;
                float disc = b * b - cc;
                if (disc < 0) return -1;
                // A ray starting inside a sphere, or inside a box since tmin starts at 0, hits at
                // distance 0, while Unity's raycast does not detect a collider that contains its
                // origin.
                return Math.Max(0, -b - (float)Math.Sqrt(disc));
            }
            Vector3 h = ((BoxCollider)c).size / 2;
            float tmin = 0, tmax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { centre.x - h.x, centre.y - h.y, centre.z - h.z }, hi = { centre.x + h.x, centre.y + h.y, centre.z + h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return -1;
            }
            return tmin;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Camera>())
                    .FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));
            }
        }

        float Tan { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + local.x / local.z / (2 * Tan * Aspect), 0.5f + local.y / local.z / (2 * Tan), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2 * Tan * Aspect, (position.y / Screen.height - 0.5f) * 2 * Tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
