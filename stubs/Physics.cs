// A plain stand-in for Unity's engine API, written for these scripts: rigidbodies, colliders,
// raycasts, collisions, joints and cloth. Not Unity's code. There is no gravity and there are no
// contacts: the host sends the collision and trigger messages itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Always the transform's position, unlike Unity, which places the centre of mass from the
        /// attached colliders.
        /// </summary>
        public Vector3 worldCenterOfMass { get { return transform.position; } }

        private Vector3 Change(Vector3 v, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * Time.fixedDeltaTime / mass;
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }

        // Added forces are kept until the next rigidbody step.
        private Vector3 addedVelocity, addedAngularVelocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { addedVelocity += Change(force, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { addedAngularVelocity += Change(rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // Torque becomes spin by dividing by mass as for a force, not by an inertia tensor as
            // in Unity.
            addedAngularVelocity += Change(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void WakeUp() { }

        public Vector3 ClosestPointOnBounds(Vector3 point)
        {
            return collider != null ? collider.bounds.ClosestPoint(point) : position;
        }

        // The rigidbody step: a body that is not kinematic takes the added forces, then moves by
        // its velocities.
        internal void Step(float deltaTime)
        {
            Vector3 added = addedVelocity, addedAngular = addedAngularVelocity;
            addedVelocity = addedAngularVelocity = Vector3.zero;
            if (isKinematic) return;
            velocity += added;
            angularVelocity += addedAngular;
            position += velocity * deltaTime;
            // Only freezeRotation stops turning; the constraints field is never read, so
            // FreezeRotation set there has no effect, unlike Unity.
            if (!freezeRotation && angularVelocity.sqrMagnitude > 0)
                rotation = Quaternion.AngleAxis(angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg, angularVelocity) * rotation;
        }
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.rigidbody != null) return t.rigidbody;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// The box ignores rotation and grandparents' scale, and center is neither scaled nor
        /// rotated, unlike Unity, whose bounds follow the full world transform.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, Scaled(size)); } }

        internal Vector3 Scaled(Vector3 v)
        {
            Vector3 s = transform.parent == null ? transform.localScale : Vector3.Scale(transform.localScale, transform.parent.localScale);
            return new Vector3(Math.Abs(v.x * s.x), Math.Abs(v.y * s.y), Math.Abs(v.z * s.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// Radius and center are not scaled here, unlike Unity, which scales the sphere by the
        /// object's largest scale axis.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, Vector3.one * radius * 2); } }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string name)
        {
            // Any other name gives -1 here, while Unity also knows its other built-in and user
            // layers.
            return name == "Default" ? 0 : name == "Ignore Raycast" ? 2 : -1;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
        {
            return RaycastAll(new Ray(origin, direction), distance, DefaultRaycastLayers);
        }

        // Tests the ray against the world bounds of the enabled colliders, nearest first, leaving
        // out a collider whose bounds hold the ray's origin.
        private static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || c.bounds.Contains(ray.origin)) continue;
                float d = c.bounds.Intersect(ray);
                if (d >= 0 && d <= distance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    // The host fills in what the collision was.
    public class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 relativeVelocity, impactForceSum, frictionForceSum;
        public GameObject gameObject;
    }

    public struct JointLimits
    {
        public float min, max;
    }

    public class Joint : Component
    {
        public Vector3 axis = Vector3.right;
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits;
    }

    public class FixedJoint : Joint { }
    public class ConfigurableJoint : Joint { }
    public class SpringJoint : Joint { }

    public class InteractiveCloth : Component
    {
        public Vector3 externalAcceleration, randomAcceleration;
        public void AddForceAtPosition(Vector3 force, Vector3 position, float radius) { }
    }
}
