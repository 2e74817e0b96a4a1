// A stand-in for the Unity engine: plain physics. Bodies move by velocity and gravity, agents walk
// their surface, colliders are spheres that send OnTriggerEnter when they come to overlap, and rays
// find the nearest of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 8,
        FreezeRotation = 112,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        /// <summary>
        /// The stub's Step reads neither constraints nor angularVelocity, so frozen axes still move
        /// and bodies never spin, unlike Unity, which applies both.
        /// </summary>
        public RigidbodyConstraints constraints;
        [NonSerialized] Vector3? targetPosition;
        [NonSerialized] Quaternion? targetRotation;

        public void MovePosition(Vector3 position) => targetPosition = position;
        public void MoveRotation(Quaternion rot) => targetRotation = rot;

        internal void Step(float dt)
        {
            if (targetPosition.HasValue)
            {
                transform.position = targetPosition.Value;
                targetPosition = null;
            }
            else
            {
                if (useGravity) velocity += new Vector3(0f, -9.81f, 0f) * dt;
                transform.position += velocity * dt;
            }
            if (targetRotation.HasValue)
            {
                transform.rotation = targetRotation.Value;
                targetRotation = null;
            }
        }
    }

    public class Collider : Component
    {
        static long created;
        [NonSerialized] internal readonly long id = created++;
        bool isEnabled = true;

        public bool enabled { get => isEnabled; set => isEnabled = value; }

        /// <summary>
        /// Every collider is tested here as a sphere around it: a box by half its largest side, a
        /// capsule by the larger of radius and half height, a mesh by a fixed 0.5. Unity tests each
        /// collider's real shape.
        /// </summary>
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual float LocalRadius => 0.5f;

        /// <summary>The sphere that bounds this collider in world space.</summary>
        internal void Bounds(out Vector3 centre, out float radius)
        {
            centre = transform.TransformPoint(LocalCenter);
            Vector3 s = transform.lossyScale;
            radius = LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override float LocalRadius => radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override float LocalRadius => Math.Max(radius, height / 2f);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override float LocalRadius => Math.Max(size.x, Math.Max(size.y, size.z)) / 2f;
    }

    public class MeshCollider : Collider { }

    public struct Ray
    {
        Vector3 dir;

        public Vector3 origin;
        public Vector3 direction { get => dir; set => dir = value.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };

        /// <summary>Layer names are numbered as they are first named, after Unity's built-in ones.</summary>
        public static int NameToLayer(string layerName)
        {
            // A name not yet known gets a new layer here, 7 plus the count so far, so the first
            // new name gets 8. In Unity an undefined name gives -1.
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = 7 + layers.Count;
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        struct Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 centre;
            public float radius;
        }

        static HashSet<(long, long)> overlapping = new HashSet<(long, long)>();

        static List<Shape> Shapes(int layerMask)
        {
            var shapes = new List<Shape>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled)
                    {
                        col.Bounds(out Vector3 centre, out float radius);
                        shapes.Add(new Shape { collider = col, body = col.attachedRigidbody, centre = centre, radius = radius });
                    }
            }
            return shapes;
        }

        /// <summary>One physics step: bodies, then agents, then the triggers of pairs that came to overlap.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                    {
                        if (c is Rigidbody body) body.Step(dt);
                        else if (c is AI.NavMeshAgent agent && agent.enabled) agent.Step(dt);
                    }

            // Any two overlapping colliders on different bodies get OnTriggerEnter here, whether
            // or not either is a trigger, and nothing pushes them apart. Unity sends it only when
            // one of the pair is a trigger and one has a Rigidbody.
            List<Shape> shapes = Shapes(~0);
            shapes.Sort((a, b) => (a.centre.x - a.radius).CompareTo(b.centre.x - b.radius));
            var now = new HashSet<(long, long)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count && shapes[j].centre.x - shapes[j].radius <= shapes[i].centre.x + shapes[i].radius; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (a.body != null && a.body == b.body) continue;
                    if ((a.centre - b.centre).magnitude > a.radius + b.radius) continue;
                    var key = (Math.Min(a.collider.id, b.collider.id), Math.Max(a.collider.id, b.collider.id));
                    now.Add(key);
                    if (!overlapping.Contains(key)) entered.Add((a.collider, b.collider));
                }
            overlapping = now;

            foreach ((Collider a, Collider b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour script && script.awoken) Engine.Send(script, "OnTriggerEnter", other);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Shape s in Shapes(layerMask))
            {
                Vector3 oc = ray.origin - s.centre;
                float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - s.radius * s.radius;
                float disc = b * b - c;
                if (c <= 0f || disc < 0f) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance || t >= nearest) continue;
                nearest = t;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, collider = s.collider };
            }
            return nearest < float.MaxValue;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed;
        public float acceleration;
        public float baseOffset;
        [NonSerialized] float surface;
        [NonSerialized] bool onSurface;
        [NonSerialized] Vector3? destination;

        /// <summary>Enabling places the agent on the surface under it: its height less baseOffset.</summary>
        public override bool enabled
        {
            get => base.enabled;
            set
            {
                base.enabled = value;
                if (value)
                {
                    surface = transform.position.y - baseOffset;
                    onSurface = true;
                }
            }
        }

        public bool SetDestination(Vector3 target)
        {
            // SetDestination always succeeds here, and Step walks straight at full speed, ignoring
            // acceleration and any NavMesh. Unity's agent plans a path and speeds up gradually.
            destination = target;
            return true;
        }

        internal void Step(float dt)
        {
            Vector3 p = transform.position;
            if (!onSurface)
            {
                surface = p.y - baseOffset;
                onSurface = true;
            }
            p.y = surface + baseOffset;
            if (destination.HasValue)
            {
                var flat = new Vector3(destination.Value.x - p.x, 0f, destination.Value.z - p.z);
                float step = speed * dt, distance = flat.magnitude;
                p += distance <= step ? flat : flat / distance * step;
            }
            transform.position = p;
        }
    }
}
