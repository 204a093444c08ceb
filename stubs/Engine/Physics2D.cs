// Stand-in for the Unity engine: plain 2D physics (bodies, distance joints, trigger detection).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        internal Vector2 force;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Degrees round z, kept in the transform.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // A force acts over the next step.
        public void AddForce(Vector2 force)
        {
            this.force += force;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal abstract Physics2D.Shape WorldShape();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Physics2D.Shape WorldShape()
        {
            // Through the full transform, so rotation, scale and mirroring all apply.
            Vector2 center = transform.TransformPoint(offset);
            Vector2 halfX = (Vector2)transform.TransformPoint(offset + new Vector2(size.x / 2f, 0f)) - center;
            Vector2 halfY = (Vector2)transform.TransformPoint(offset + new Vector2(0f, size.y / 2f)) - center;
            var corners = new[] { center + halfX + halfY, center + halfX - halfY, center - halfX - halfY, center - halfX + halfY };
            return new Physics2D.Shape { center = center, corners = corners };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics2D.Shape WorldShape()
        {
            var scale = transform.lossyScale;
            return new Physics2D.Shape { center = transform.TransformPoint(offset), radius = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)) };
        }
    }

    public abstract class Joint2D : Behaviour
    {
        private Rigidbody2D body;
        internal bool configured;

        public Rigidbody2D connectedBody
        {
            get { return body; }
            set
            {
                body = value;
                configured = false;
            }
        }
    }

    public sealed class DistanceJoint2D : Joint2D
    {
        public float distance { get; set; } = 1f;
        public bool autoConfigureDistance { get; set; } = true;

        internal Vector2 WorldAnchor => transform.position;
        internal Vector2 ConnectedPoint => connectedBody.transform.position;

        // Puts the connected body back on the circle and takes away the velocity that leaves it.
        internal void Constrain()
        {
            // Only the connected body is moved and has its velocity changed, and the joint's own
            // object stays where it is, while Unity moves both bodies, the joint's own Rigidbody2D
            // included, when they are dynamic.
            var body = connectedBody;
            Vector2 offset = ConnectedPoint - WorldAnchor;
            float length = offset.magnitude;
            if (length < 1e-6f) return;
            Vector2 normal = offset / length;
            body.position += normal * (distance - length);
            float radial = body.velocity.x * normal.x + body.velocity.y * normal.y;
            body.velocity -= normal * radial;
        }
    }

    public static class Physics2D
    {
        // A box as its four corners (in order round it), or a circle.
        internal struct Shape
        {
            public Vector2 center;
            public Vector2[] corners;
            public float radius;
        }

        private static readonly bool[,] ignored = new bool[32, 32];
        private static HashSet<long> touching = new HashSet<long>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        internal static void Reset()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
            gravity = new Vector2(0f, -9.81f);
        }

        // One fixed step: move the bodies, hold the joints, then report triggers that start to overlap.
        internal static void Simulate(float dt)
        {
            var live = Runtime.SceneOrder().Where(go => go.activeInHierarchy).SelectMany(go => go.components).ToList();
            // A joint whose connectedBody is null is left out and does nothing in this stub, while
            // Unity then holds the joint's body at the set distance from a fixed point in the
            // world.
            var joints = live.OfType<DistanceJoint2D>().Where(j => j.enabled && j.connectedBody != null && j.connectedBody.gameObject.activeInHierarchy).ToList();
            foreach (var joint in live.OfType<Joint2D>())
            {
                if (!joints.Contains(joint)) joint.configured = false;
            }
            foreach (var joint in joints)
            {
                if (!joint.configured && joint.autoConfigureDistance) joint.distance = (joint.ConnectedPoint - joint.WorldAnchor).magnitude;
                joint.configured = true;
            }

            foreach (var body in live.OfType<Rigidbody2D>())
            {
                body.velocity += (gravity * body.gravityScale + body.force) * dt;
                body.force = Vector2.zero;
                body.position += body.velocity * dt;
                if (body.angularVelocity != 0f) body.rotation += body.angularVelocity * dt;
            }

            foreach (var joint in joints)
            {
                joint.Constrain();
            }

            // isTrigger is never read in this stub: every overlapping pair that has a body gets
            // OnTriggerEnter2D, and solid bodies pass through each other. Unity sends
            // OnTriggerEnter2D only when one of the pair is a trigger; otherwise it pushes the
            // bodies apart and sends OnCollisionEnter2D. OnTriggerStay2D and OnTriggerExit2D are
            // never sent here, unlike Unity.
            DetectTriggers(live.OfType<Collider2D>().Where(c => c.enabled).ToList());
        }

        private static void DetectTriggers(List<Collider2D> colliders)
        {
            var bodies = new Rigidbody2D[colliders.Count];
            var shapes = new Shape[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                shapes[i] = colliders[i].WorldShape();
            }

            var now = new HashSet<long>();
            var entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    // A pair of two bodies is seen once, from the lower index.
                    if (j == i || (bodies[j] != null && (j < i || bodies[j] == bodies[i]))) continue;
                    Collider2D a = colliders[i], b = colliders[j];
                    if (ignored[a.gameObject.layer, b.gameObject.layer] || !Overlap(shapes[i], shapes[j])) continue;
                    int idA = Math.Min(a.GetInstanceID(), b.GetInstanceID()), idB = Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    long key = ((long)idA << 32) | (uint)idB;
                    if (now.Add(key) && !touching.Contains(key)) entered.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            touching = now;

            foreach (var pair in entered)
            {
                Notify(pair.Key, pair.Value);
                Notify(pair.Value, pair.Key);
            }
        }

        // The collider's own object hears it, and its body's object when that is another one.
        private static void Notify(Collider2D self, Collider2D other)
        {
            if (self == null) return;
            Tell(self.gameObject, other);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Tell(body.gameObject, other);
        }

        private static void Tell(GameObject go, Collider2D other)
        {
            foreach (var script in go.GetComponents<MonoBehaviour>())
            {
                if (!script.destroyed) Messages.Send(script, "OnTriggerEnter2D", other);
            }
        }

        private static bool Overlap(Shape a, Shape b)
        {
            if (a.corners == null && b.corners == null) return (a.center - b.center).magnitude < a.radius + b.radius;
            if (a.corners == null) return CircleBox(a, b);
            if (b.corners == null) return CircleBox(b, a);
            return !Separated(a.corners, b.corners) && !Separated(b.corners, a.corners);
        }

        // Whether one of polygon p's edge normals separates the two polygons.
        private static bool Separated(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
            {
                var edge = p[(i + 1) % p.Length] - p[i];
                var axis = new Vector2(-edge.y, edge.x);
                Project(p, axis, out float minP, out float maxP);
                Project(q, axis, out float minQ, out float maxQ);
                if (maxP <= minQ || maxQ <= minP) return true;
            }
            return false;
        }

        private static void Project(Vector2[] points, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var p in points)
            {
                float d = p.x * axis.x + p.y * axis.y;
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        private static bool CircleBox(Shape circle, Shape box)
        {
            var c = box.corners;
            bool inside = true;
            float nearest = float.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = c[i], b = c[(i + 1) % 4], edge = b - a, toCenter = circle.center - a;
                float cross = edge.x * toCenter.y - edge.y * toCenter.x;
                float winding = (c[1] - c[0]).x * (c[2] - c[1]).y - (c[1] - c[0]).y * (c[2] - c[1]).x;
                if (cross * winding < 0f) inside = false;
                float t = Math.Max(0f, Math.Min(1f, (toCenter.x * edge.x + toCenter.y * edge.y) / Math.Max(edge.sqrMagnitude, 1e-12f)));
                nearest = Math.Min(nearest, (a + edge * t - circle.center).magnitude);
            }
            return inside || nearest < circle.radius;
        }
    }
}
