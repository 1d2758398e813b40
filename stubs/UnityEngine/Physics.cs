// Stand-in for the Unity engine: box physics, the top-down camera's ray and straight-line agents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        internal Vector3 force;

        public void AddForce(Vector3 force) => this.force += force;
    }

    /// <summary>
    /// An axis-aligned box of the given size around its object's position.
    /// </summary>
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1.0f, 1.0f, 1.0f);
        public bool isTrigger;

        internal Vector3 min => this.transform.position - this.size * 0.5f;
        internal Vector3 max => this.transform.position + this.size * 0.5f;

        internal bool Overlaps(Collider other)
        {
            return this.min.x < other.max.x && other.min.x < this.max.x
                && this.min.y < other.max.y && other.min.y < this.max.y
                && this.min.z < other.max.z && other.min.z < this.max.z;
        }

        internal Vector3 ClosestPoint(Vector3 point) => new Vector3(Math.Clamp(point.x, this.min.x, this.max.x), Math.Clamp(point.y, this.min.y, this.max.y), Math.Clamp(point.z, this.min.z, this.max.z));
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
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
        public Vector3 point { get; internal set; }
        public Transform transform { get; internal set; }
    }

    /// <summary>
    /// Looks straight down: a screen point (x, y) is the world point (x, z) below the camera.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, this.transform.position.y, position.y), new Vector3(0.0f, -1.0f, 0.0f));
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider box in Host.Active<Collider>())
            {
                float enter = 0.0f;
                float exit = float.MaxValue;
                // Triggers are skipped and a box around the ray's origin is hit at the origin;
                // Unity's default raycast hits triggers and ignores colliders containing the
                // origin.
                if (!box.isTrigger
                    && Slab(ray.origin.x, ray.direction.x, box.min.x, box.max.x, ref enter, ref exit)
                    && Slab(ray.origin.y, ray.direction.y, box.min.y, box.max.y, ref enter, ref exit)
                    && Slab(ray.origin.z, ray.direction.z, box.min.z, box.max.z, ref enter, ref exit)
                    && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.point = ray.origin + ray.direction * enter;
                    hitInfo.transform = box.transform;
                }
            }
            return nearest < float.MaxValue;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0.0f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>
        /// Moves agents and bodies, then sends the messages of the contacts that begin or end.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (NavMeshAgent agent in Host.Active<NavMeshAgent>())
            {
                agent.Move(dt);
            }
            List<Collider> colliders = Host.Active<Collider>();
            foreach (Rigidbody body in Host.Active<Rigidbody>())
            {
                // No gravity and no mass: force adds straight to velocity, as in Unity with mass
                // 1, but without the gravity Unity applies by default.
                body.velocity += body.force * dt;
                body.force = new Vector3();
                body.transform.position += body.velocity * dt;
                Collider own = body.gameObject.GetComponent<Collider>();
                foreach (Collider other in colliders)
                {
                    bool overlaps = other != own && own.Overlaps(other);
                    if (!(overlaps ? Host.touching.Add((own, other)) : Host.touching.Remove((own, other))))
                    {
                        continue;
                    }
                    if (own.isTrigger || other.isTrigger)
                    {
                        string message = overlaps ? "OnTriggerEnter" : "OnTriggerExit";
                        Host.Send(own.gameObject, message, other);
                        Host.Send(other.gameObject, message, own);
                    }
                    else if (overlaps)
                    {
                        ContactPoint[] contacts = { new ContactPoint { point = other.ClosestPoint(body.transform.position) } };
                        // A contact only zeroes velocity without pushing the boxes apart, and no
                        // OnCollisionExit or Stay message is ever sent, unlike Unity.
                        body.velocity = new Vector3();
                        Host.Send(own.gameObject, "OnCollisionEnter", new Collision { collider = other, contacts = contacts });
                        Host.Send(other.gameObject, "OnCollisionEnter", new Collision { collider = own, contacts = contacts });
                    }
                }
            }
        }
    }

    /// <summary>
    /// No navmesh: the agent walks straight toward its destination.
    /// </summary>
    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        public bool hasPath { get; private set; }
        Vector3 target;
        bool stopped;

        public Vector3 destination
        {
            get { return this.target; }
            set
            {
                this.target = value;
                this.hasPath = true;
            }
        }

        public float remainingDistance => (this.target - this.transform.position).magnitude;

        public void Stop() => this.stopped = true;

        internal void Move(float dt)
        {
            if (this.hasPath && !this.stopped)
            {
                // The agent is at full speed at once and never turns to face its path, unlike
                // Unity's agent, which accelerates and rotates by default; Stop cannot be undone
                // here.
                float step = Math.Min(this.speed * dt, this.remainingDistance);
                this.transform.position += (this.target - this.transform.position).normalized * step;
            }
        }
    }
}
