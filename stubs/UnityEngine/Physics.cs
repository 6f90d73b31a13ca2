// Stand-in for the Unity engine (not the engine itself): colliders, rigid bodies and contacts,
// written for this project. There is no collision detection: the host says which objects touch
// (EngineHost.Collide / Trigger). Non-kinematic bodies integrate gravity and forces each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public readonly GameObject gameObject;
        public readonly ContactPoint[] contacts;

        public Collision(GameObject other, Vector3 contactPoint)
        {
            gameObject = other;
            contacts = new ContactPoint[] { new ContactPoint { point = contactPoint } };
        }

        public Transform transform { get { return gameObject.transform; } }
        /// <summary>
        /// Unity's Collision.collider is the collider that was hit; this returns the first collider
        /// on the other object, which differs when that object has several.
        /// </summary>
        public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public float mass = 1f;
        public float drag;
        public bool isKinematic;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;
        Vector3 pendingAcceleration = Vector3.zero;
        Vector3 pendingVelocityChange = Vector3.zero;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        internal override void EngineFixedUpdate(float dt)
        {
            if (isKinematic)
            {
                pendingAcceleration = pendingVelocityChange = Vector3.zero;
                return;
            }
            // Gravity acts on every non-kinematic body; Unity's Rigidbody has a useGravity switch,
            // which this stub lacks.
            Vector3 acceleration = pendingAcceleration + Physics.gravity;
            velocity += acceleration * dt + pendingVelocityChange;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            pendingAcceleration = pendingVelocityChange = Vector3.zero;
            // Only the position flags act; with no rotation simulated, the FreezeRotation flags
            // change nothing.
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            transform.position += velocity * dt;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static List<KeyValuePair<Collider, Collider>> ignored = new List<KeyValuePair<Collider, Collider>>();

        /// <summary>There is no scene geometry to hit, so a ray never hits.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            ignored.RemoveAll(delegate (KeyValuePair<Collider, Collider> p) { return IsPair(p, collider1, collider2); });
            if (ignore) ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            foreach (KeyValuePair<Collider, Collider> p in ignored)
            {
                if (IsPair(p, collider1, collider2)) return true;
            }
            return false;
        }

        static bool IsPair(KeyValuePair<Collider, Collider> p, Collider a, Collider b)
        {
            return (ReferenceEquals(p.Key, a) && ReferenceEquals(p.Value, b)) || (ReferenceEquals(p.Key, b) && ReferenceEquals(p.Value, a));
        }

        internal static bool Ignored(GameObject a, GameObject b)
        {
            foreach (KeyValuePair<Collider, Collider> p in ignored)
            {
                if ((p.Key.gameObject == a && p.Value.gameObject == b) || (p.Key.gameObject == b && p.Value.gameObject == a)) return true;
            }
            return false;
        }

        internal static void ResetIgnored() { ignored.Clear(); }
    }
}
