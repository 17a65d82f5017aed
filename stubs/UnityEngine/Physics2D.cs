// Stand-in for the Unity engine (UnityEngine): 2D physics as plain state (bodies, colliders, joint,
// collision data). Not the real engine: nothing moves or collides by itself; the host moves bodies
// and delivers OnTriggerEnter2D / OnCollisionEnter2D / OnCollisionStay2D with SendMessage.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }

        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A body's state. AddForce and AddTorque change the velocities; nothing else moves it.</summary>
    public sealed class Rigidbody2D : Component
    {
        [field: SerializeField] public Vector2 velocity { get; set; }
        [field: SerializeField] public float angularVelocity { get; set; }
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        [field: SerializeField] public bool simulated { get; set; } = true;
        [field: SerializeField] public RigidbodyConstraints2D constraints { get; set; }
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public float angularDrag { get; set; } = 0.05f;
        [field: SerializeField] public float mass { get; set; } = 1f;

        /// <summary>The transform's position in the plane.</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Impulse: velocity += force / mass. Force: the same over one fixed step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>As AddForce, on the angular velocity, with the mass as the inertia.</summary>
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += torque / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = new Vector2[0];
    }

    public sealed class HingeJoint2D : Behaviour
    {
    }

    /// <summary>What a collision message carries; the host makes it from the other collider.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider == null ? null : collider.gameObject;
        public Transform transform => collider == null ? null : collider.transform;
    }
}
