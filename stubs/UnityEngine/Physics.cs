// Stand-in for UnityEngine's physics, kept plain: Rigidbody integration with forces, drag and
// constraints, FixedJoint, BoxCollider bounds, trigger messages from overlapping bounds, and
// Physics.Raycast against collider bounds. There is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        Vector3 _force, _torque;

        public bool freezeRotation
        {
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else _force += force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Divides by mass, whereas Unity divides torque by the body's inertia tensor;
            // Integrate does the same for continuous torque.
            if (mode == ForceMode.Impulse) angularVelocity += torque / mass;
            else _torque += torque;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>
        /// No gravity is applied, unlike Unity, where useGravity is on by default.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += _force / mass * dt;
                angularVelocity += _torque / mass * dt;
                velocity *= Math.Max(0, 1 - drag * dt);
                angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
                if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
                velocity = Constrain(velocity, RigidbodyConstraints.FreezePositionX);
                angularVelocity = Constrain(angularVelocity, RigidbodyConstraints.FreezeRotationX);
                transform.position += velocity * dt;
                var spin = angularVelocity.magnitude;
                if (spin > 0) transform.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            _force = _torque = Vector3.zero;
        }

        Vector3 Constrain(Vector3 v, RigidbodyConstraints x)
        {
            var c = (int)constraints;
            var bit = (int)x;
            return new Vector3((c & bit) != 0 ? 0 : v.x, (c & bit * 2) != 0 ? 0 : v.y, (c & bit * 4) != 0 ? 0 : v.z);
        }
    }

    public class FixedJoint : Component
    {
        Rigidbody _connected;
        Vector3 _relativePosition;
        Quaternion _relativeRotation;

        /// <summary>The body this one moves with, keeping the pose it had when connected.</summary>
        public Rigidbody connectedBody
        {
            get => _connected;
            set
            {
                _connected = value;
                if (!value) return;
                var inverse = Quaternion.Inverse(value.transform.rotation);
                _relativePosition = inverse * (transform.position - value.transform.position);
                _relativeRotation = inverse * transform.rotation;
            }
        }

        /// <summary>
        /// Snaps onto the connected body's pose and copies its velocities instead of solving a
        /// joint as Unity does, so forces on this body are lost.
        /// </summary>
        internal void Follow()
        {
            if (!_connected) return;
            var body = GetComponent<Rigidbody>();
            var rotation = _connected.transform.rotation;
            transform.position = _connected.transform.position + rotation * _relativePosition;
            transform.rotation = rotation * _relativeRotation;
            if (!body) return;
            body.velocity = _connected.velocity;
            body.angularVelocity = _connected.angularVelocity;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>The axis-aligned box around the rotated, scaled box.</summary>
        public override Bounds bounds
        {
            // Centred on the transform's position, with no offset like Unity's BoxCollider.center.
            get
            {
                var rotation = transform.rotation;
                var half = Vector3.Scale(transform.lossyScale, size) / 2;
                var ax = rotation * new Vector3(half.x, 0, 0);
                var ay = rotation * new Vector3(0, half.y, 0);
                var az = rotation * new Vector3(0, 0, half.z);
                var extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.position, extents * 2);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        internal const float Step = 0.02f;
        internal static readonly HashSet<(Collider, Collider)> Overlaps = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Engine.Components.OfType<Collider>()
            .Where(c => !c.destroyed && c.enabled && c.gameObject.Scene != null && c.gameObject.activeInHierarchy).ToList();

        internal static void Simulate()
        {
            var bodies = Engine.Components.OfType<Rigidbody>().Where(b => !b.destroyed && b.gameObject.Scene != null && b.gameObject.activeInHierarchy).ToList();
            var joints = Engine.Components.OfType<FixedJoint>().Where(j => !j.destroyed && j.connectedBody).ToList();
            foreach (var body in bodies) body.Integrate(Step);
            foreach (var joint in joints) joint.Follow();

            var colliders = Colliders();
            var attached = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = attached[i], rb = attached[j];
                    // Needs a rigidbody opposite the trigger, so a trigger with its own rigidbody
                    // against a collider without one sends nothing, unlike Unity.
                    if (!(a.isTrigger && rb || b.isTrigger && ra) || ra && ra == rb) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    Send(Overlaps.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
                }
            }
            foreach (var (a, b) in Overlaps.ToList())
            {
                if (!now.Contains((a, b)) && colliders.Contains(a) && colliders.Contains(b)) Send("OnTriggerExit", a, b);
            }
            Overlaps.Clear();
            Overlaps.UnionWith(now);
        }

        /// <summary>
        /// Messages go only to the colliders' own objects, whereas Unity also sends them to the
        /// object holding the attached rigidbody.
        /// </summary>
        static void Send(string message, Collider a, Collider b)
        {
            foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(m, message, b);
            foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(m, message, a);
        }

        /// <summary>
        /// Tests collider bounds, not shapes, so a rotated box is hit on its enclosing axis-aligned
        /// box.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var found = false;
            direction = direction.normalized;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var box = c.bounds;
                if (box.Contains(origin)) continue;
                float near = 0, far = maxDistance;
                var hit = true;
                for (var axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Get(origin, axis), d = Get(direction, axis), lo = Get(box.min, axis), hi = Get(box.max, axis);
                    if (Math.Abs(d) < 1e-6f)
                    {
                        hit = o >= lo && o <= hi;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (!hit || found && near >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { point = origin + direction * near, distance = near, collider = c };
            }
            return found;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
