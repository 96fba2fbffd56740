// A stand-in for Unity (UnityEngine): plain physics. The terrain is a flat plane at its object's
// height; every other enabled collider is a sphere around its object. Rigidbodies take gravity,
// forces by ForceMode, rest on what they meet (or bounce, by their collider's bounciness) and send
// OnCollisionEnter / OnCollisionStay; WheelColliders drive their Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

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
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
        /// <summary>
        /// No angular drag is applied here, so spin is damped only by Drive, and only for yaw.
        /// Unity's Rigidbody defaults to an angularDrag of 0.05.
        /// </summary>
        public Vector3 angularVelocity; // radians per second, world space

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        // The body is taken as a unit sphere of its mass: inertia = mass
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 world = transform.rotation * torque;
            switch (mode)
            {
                case ForceMode.Force: angularVelocity += world / mass * Time.deltaTime; break;
                case ForceMode.Acceleration: angularVelocity += world * Time.deltaTime; break;
                case ForceMode.Impulse: angularVelocity += world / mass; break;
                default: angularVelocity += world; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 offset = transform.position - from;
            float distance = Math.Max(0, Vector3.Distance(transform.position, explosionPosition) - Physics.RadiusOf(Physics.ShapeOf(this)));
            if (explosionRadius > 0 && distance > explosionRadius)
            {
                return;
            }
            float wearoff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            AddForce((offset.magnitude > 1e-5f ? offset.normalized : Vector3.up) * explosionForce * wearoff, mode);
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public PhysicMaterial material = new PhysicMaterial();

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider
    {
    }

    public class TerrainCollider : Collider
    {
    }

    public class WheelCollider : Collider
    {
        internal float radius = 0.5f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // This gives the collider's own position and its steer only. Unity's GetWorldPose also
            // moves the wheel for suspension and ground contact and turns it by its spin.
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public class Collision
    {
        public Transform transform { get; }

        /// <summary>
        /// Only the transform is carried here. Unity's Collision also has the contacts, the
        /// collider, the relative velocity and more.
        /// </summary>
        internal Collision(Transform transform) { this.transform = transform; }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed here. In Unity it is Physics.gravity, a settable vector that defaults
        /// to 9.81 downward.
        /// </summary>
        const float Gravity = 9.81f;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            ignored.Add((collider1.GetInstanceID(), collider2.GetInstanceID()));
            ignored.Add((collider2.GetInstanceID(), collider1.GetInstanceID()));
        }

        // The project's layer collision matrix (the host sets it, as the project's physics settings do)
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in Engine.sceneObjects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider col && col.enabled && !col.destroyed)
                        {
                            yield return col;
                        }
                    }
                }
            }
        }

        internal static float RadiusOf(Collider c)
        {
            if (c == null)
            {
                return 0;
            }
            Vector3 s = c.transform.lossyScale;
            float largest = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            if (c is SphereCollider sphere)
            {
                return sphere.radius * largest;
            }
            if (c is WheelCollider wheel)
            {
                return wheel.radius * largest;
            }
            return largest / 2;
        }

        // The collider that is the body's own shape: one on its object, not a wheel
        internal static Collider ShapeOf(Rigidbody rb)
        {
            foreach (Component c in rb.gameObject.components)
            {
                if (c is Collider col && !(col is WheelCollider) && col.enabled && !col.destroyed)
                {
                    return col;
                }
            }
            return null;
        }

        // Distance along the ray to the collider, or -1
        static float Intersect(Collider c, Vector3 origin, Vector3 direction, float inflate, out Vector3 normal)
        {
            if (c is TerrainCollider)
            {
                float y = c.transform.position.y + inflate;
                normal = Vector3.up;
                if (origin.y < y - 1e-3f || direction.y >= 0)
                {
                    return -1;
                }
                return Math.Max(0, (y - origin.y) / direction.y);
            }
            Vector3 center = c.transform.position;
            float r = RadiusOf(c) + inflate;
            Vector3 m = origin - center;
            normal = Vector3.zero;
            if (m.magnitude < r - 1e-3f)
            {
                return -1;
            }
            float b = Vector3.Dot(m, direction);
            float cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0 || b > 0 && cc > 0)
            {
                return -1;
            }
            float t = Math.Max(0, -b - (float)Math.Sqrt(disc));
            normal = (origin + direction * t - center).normalized;
            return t;
        }

        // Unity's default mask: every layer but "Ignore Raycast" (2); of the masks only that one is modelled
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders().Where(x => layerMask != DefaultRaycastLayers || x.gameObject.layer != 2))
            {
                float t = Intersect(c, origin, direction, 0, out Vector3 normal);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * t, normal = normal, distance = t, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => c is TerrainCollider
                ? Math.Abs(position.y - c.transform.position.y) <= radius
                : Vector3.Distance(position, c.transform.position) <= radius + RadiusOf(c)).ToArray();
        }

        internal static void Simulate(float dt)
        {
            Collider[] colliders = Colliders().ToArray();
            var now = new HashSet<(int, int)>();
            var messages = new List<(GameObject, Collision, bool)>();
            foreach (GameObject go in Engine.sceneObjects.ToArray())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null || go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                Collider shape = ShapeOf(rb);
                bool grounded = shape != null && colliders.Any(c => c is TerrainCollider && touching.Contains((shape.GetInstanceID(), c.GetInstanceID())));
                if (rb.useGravity)
                {
                    rb.velocity += Vector3.down * Gravity * dt;
                }
                if (grounded)
                {
                    Drive(rb, dt);
                }
                RigidbodyConstraints k = rb.constraints;
                rb.velocity = new Vector3((k & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : rb.velocity.x,
                    (k & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : rb.velocity.y,
                    (k & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : rb.velocity.z);
                // Any one rotation-freeze bit stops all turning here, whereas Unity freezes each
                // axis on its own.
                if ((k & RigidbodyConstraints.FreezeRotation) == 0 && rb.angularVelocity.magnitude > 1e-6f)
                {
                    float degrees = rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                    rb.transform.rotation = AxisAngle(rb.angularVelocity, degrees) * rb.transform.rotation;
                }
                if (grounded && rb.velocity.y < 0)
                {
                    // on the ground a body slides along it, so that it meets in full what stands in its way there
                    rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                }
                Vector3 start = rb.transform.position;
                Vector3 motion = rb.velocity * dt;
                if (shape == null)
                {
                    rb.transform.position = start + motion;
                    continue;
                }
                float radius = RadiusOf(shape);
                float length = motion.magnitude;
                Vector3 direction = length > 1e-6f ? motion / length : Vector3.down;
                float travel = length;
                foreach (Collider other in colliders)
                {
                    // a WheelCollider is no solid shape for other bodies: it only holds its own body up
                    if (other == shape || other is WheelCollider || other.transform.root == rb.transform.root || ignored.Contains((shape.GetInstanceID(), other.GetInstanceID()))
                        || ignoredLayers.Contains((shape.gameObject.layer, other.gameObject.layer)))
                    {
                        continue;
                    }
                    // a body sunk into the terrain is pushed back out onto it, as Unity depenetrates
                    if (other is TerrainCollider && start.y - radius < other.transform.position.y && (k & RigidbodyConstraints.FreezePositionY) == 0)
                    {
                        start = new Vector3(start.x, other.transform.position.y + radius, start.z);
                    }
                    // a contact: met along the way, or resting within a hair of it
                    float t = Intersect(other, start, direction, radius, out Vector3 normal);
                    bool resting = other is TerrainCollider ? start.y - radius <= other.transform.position.y + 0.01f
                        : Vector3.Distance(start, other.transform.position) <= radius + RadiusOf(other) + 0.01f;
                    if ((t >= 0 && t <= length) || resting)
                    {
                        if (t >= 0 && t <= travel)
                        {
                            travel = t;
                        }
                        if (other is TerrainCollider || t >= 0)
                        {
                            Vector3 n = other is TerrainCollider ? Vector3.up : (t >= 0 ? normal : (start - other.transform.position).normalized);
                            float into = Vector3.Dot(rb.velocity, n);
                            if (into < 0)
                            {
                                rb.velocity -= n * into * (1 + shape.material.bounciness);
                            }
                        }
                        var pair = (shape.GetInstanceID(), other.GetInstanceID());
                        if (now.Add(pair) && now.Add((pair.Item2, pair.Item1)))
                        {
                            bool enter = !touching.Contains(pair);
                            Rigidbody otherBody = other.attachedRigidbody;
                            messages.Add((rb.gameObject, new Collision(otherBody != null ? otherBody.transform : other.transform), enter));
                            messages.Add((other.gameObject, new Collision(rb.transform), enter));
                        }
                    }
                }
                rb.transform.position = start + direction * travel;
                if (travel < length && rb.velocity.magnitude > 1e-6f)
                {
                    // slide on along what was met for the rest of the step
                    Vector3 rest = rb.velocity * dt * (1 - travel / length);
                    if (rest.y < 0 && colliders.Any(c => c is TerrainCollider && rb.transform.position.y - radius + rest.y < c.transform.position.y))
                    {
                        rest.y = 0;
                    }
                    rb.transform.position += rest;
                }
            }
            touching = now;
            // Unity sets no order between a body's contacts: the ground's come last, so that a tank's once-a-step
            // OnCollisionStay (Movement's canCollide) sees what it hit rather than the ground it always rests on
            foreach (var (target, collision, enter) in messages.OrderBy(m => m.Item2.transform.GetComponent<TerrainCollider>() != null))
            {
                foreach (Component c in target.components.ToArray())
                {
                    // Disabled behaviours get no collision message here. Unity sends collision
                    // messages to disabled MonoBehaviours too.
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && !target.destroyed)
                    {
                        // Only Enter and Stay are sent. A contact that ends raises no
                        // OnCollisionExit here, unlike Unity, which sends one.
                        mb.Send(enter ? "OnCollisionEnter" : "OnCollisionStay", collision);
                    }
                }
            }
        }

        static Quaternion AxisAngle(Vector3 axis, float degrees)
        {
            Vector3 a = axis.normalized;
            float half = degrees * Mathf.Deg2Rad / 2;
            float s = (float)Math.Sin(half);
            return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(half));
        }

        // Wheel colliders on the ground: their motor torque pushes along the body's forward, the
        // difference between left and right wheels turns it, brake torque and the ground slow it
        static void Drive(Rigidbody rb, float dt)
        {
            var wheels = new List<WheelCollider>();
            CollectWheels(rb.transform, rb, wheels);
            Vector3 forward = rb.transform.forward;
            forward = new Vector3(forward.x, 0, forward.z).normalized;
            Vector3 side = Vector3.Cross(Vector3.up, forward);
            float along = Vector3.Dot(rb.velocity, forward);
            float push = 0, turn = 0, brake = 0, steer = 0;
            foreach (WheelCollider w in wheels)
            {
                float force = w.motorTorque / w.radius;
                float x = rb.transform.InverseTransformPoint(w.transform.position).x;
                push += force;
                turn -= force * x;
                brake += w.brakeTorque / w.radius;
                steer += w.steerAngle;
            }
            along += push / rb.mass * dt;
            float slow = brake / rb.mass * dt;
            along = Math.Abs(along) <= slow ? 0 : along - Math.Sign(along) * slow;
            // Sideways speed decays by a fixed rate instead of Unity's WheelFrictionCurve: with dt
            // 0.02, each step keeps 1 - 10 × 0.02 = 0.8 of it.
            float sideways = Vector3.Dot(rb.velocity, side) * Math.Max(0, 1 - 10 * dt);
            rb.velocity = forward * along + side * sideways + Vector3.up * rb.velocity.y;
            if (wheels.Count > 0)
            {
                float yaw = rb.angularVelocity.y + turn / (2 * rb.mass) * dt;
                yaw *= Math.Max(0, 1 - 5 * dt);
                if (steer != 0)
                {
                    yaw = along * (float)Math.Tan(steer / wheels.Count * Mathf.Deg2Rad) / 3;
                }
                rb.angularVelocity = new Vector3(rb.angularVelocity.x, yaw, rb.angularVelocity.z);
            }
        }

        static void CollectWheels(Transform t, Rigidbody rb, List<WheelCollider> wheels)
        {
            foreach (Component c in t.gameObject.components)
            {
                if (c is WheelCollider w && w.enabled && !w.destroyed && t.gameObject.activeInHierarchy && w.attachedRigidbody == rb)
                {
                    wheels.Add(w);
                }
            }
            foreach (Transform child in t.children)
            {
                CollectWheels(child, rb, wheels);
            }
        }
    }
}
