// Stand-in for the Unity engine's physics, camera and mouse (UnityEngine): bodies move by their
// velocity and slow by their damping, with no gravity and no contacts; colliders are axis-aligned
// boxes; the screen is 1920 x 1080 with a 60 degree vertical field of view. Input is set by the
// start and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal
    }

    public enum KeyCode
    {
        Mouse0 = 323
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity, angularVelocity;
        public bool isKinematic;
        public float mass = 1, linearDamping, angularDamping;

        /// <summary>
        /// ForceMode.Impulse: adds force / mass to the velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force / mass;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The distance along the ray at which it enters this box grown by radius, or infinity.
        /// </summary>
        internal float Enter(Vector3 origin, Vector3 direction, float radius)
        {
            float near = 0, far = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                float half = size[axis] / 2 + radius, offset = transform.position[axis] - origin[axis];
                if (direction[axis] == 0)
                {
                    far = Math.Abs(offset) <= half ? far : float.NegativeInfinity;
                    continue;
                }
                float first = (offset - half) / direction[axis], second = (offset + half) / direction[axis];
                near = Math.Max(near, Math.Min(first, second));
                far = Math.Min(far, Math.Max(first, second));
            }
            return near <= far ? near : float.PositiveInfinity;
        }

        internal bool Overlaps(Vector3 center, Vector3 halfExtents)
        {
            return Enumerable.Range(0, 3).All(axis => Math.Abs(transform.position[axis] - center[axis]) <= size[axis] / 2 + halfExtents[axis]);
        }
    }

    public struct PhysicsScene
    {
        private readonly int handle;

        internal PhysicsScene(int handle) => this.handle = handle;

        public static bool operator ==(PhysicsScene a, PhysicsScene b) => a.handle == b.handle;

        public static bool operator !=(PhysicsScene a, PhysicsScene b) => a.handle != b.handle;

        internal IEnumerable<T> Components<T>(int layerMask = -1) where T : Component
        {
            var scene = this;
            return Object.FindObjectsByType<T>(FindObjectsSortMode.None).Where(c => c.gameObject.scene.GetPhysicsScene() == scene && (layerMask & 1 << c.gameObject.layer) != 0);
        }

        public void Simulate(float step)
        {
            foreach (var body in Components<Rigidbody>().Where(body => !body.isKinematic))
            {
                body.transform.position += body.linearVelocity * step;
                body.linearVelocity /= 1 + body.linearDamping * step;
                // Angular velocity is only damped here and never turns the transform, unlike
                // Unity's Simulate.
                body.angularVelocity /= 1 + body.angularDamping * step;
            }
        }

        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var box in Components<BoxCollider>(layerMask))
            {
                // The box is grown by radius on each axis, so its corners are square rather than
                // rounded. A sphere that starts inside a box reports a hit at distance 0. Unity's
                // SphereCast sweeps a true sphere and ignores colliders it overlaps at the start.
                var distance = box.Enter(origin, direction.normalized, radius);
                if (distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = distance, transform = box.transform };
                }
            }
            return hitInfo.transform != null;
        }
    }

    public struct PhysicsScene2D
    {
        /// <summary>
        /// Every 2D physics scene compares equal here and its Simulate does nothing, unlike Unity.
        /// </summary>
        public static bool operator ==(PhysicsScene2D a, PhysicsScene2D b) => true;

        public static bool operator !=(PhysicsScene2D a, PhysicsScene2D b) => false;

        public void Simulate(float step)
        {
        }
    }

    public static class Physics
    {
        public static PhysicsScene defaultPhysicsScene => new(0);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            // Boxes in the scene are never rotated here. Only the query box's orientation is used,
            // widened to its axis-aligned extents, so a tilted query can report boxes it does not
            // touch.
            var extents = Enumerable.Range(0, 3).Select(axis => orientation * new Vector3(axis == 0 ? halfExtents.x : 0, axis == 1 ? halfExtents.y : 0, axis == 2 ? halfExtents.z : 0))
                .Aggregate(Vector3.zero, (sum, side) => sum + new Vector3(Math.Abs(side.x), Math.Abs(side.y), Math.Abs(side.z)));
            return defaultPhysicsScene.Components<BoxCollider>(layerMask).Where(box => box.Overlaps(center, extents)).ToArray();
        }
    }

    public static class Physics2D
    {
        public static PhysicsScene2D defaultPhysicsScene => default;
    }

    public class Camera : Component
    {
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(camera => camera.tag == "MainCamera");

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var scale = MathF.Tan(30 * Mathf.Deg2Rad);
            var direction = new Vector3((pos.x / 960 - 1) * scale * 1920 / 1080, (pos.y / 540 - 1) * scale, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    public static class Input
    {
        private static Vector3 move;
        private static bool leftButton;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && leftButton;

        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && leftButton;

        /// <summary>
        /// "Mouse X" and "Mouse Y": the last mouse move in pixels times 0.1, for one frame.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? move.x * 0.1f : axisName == "Mouse Y" ? move.y * 0.1f : 0;

        public static void MoveMouse(float x, float y)
        {
            move = new Vector3(x, y) - mousePosition;
            mousePosition = new Vector3(x, y);
        }

        public static void SetMouseButton(bool pressed) => leftButton = pressed;

        internal static void EndFrame() => move = Vector3.zero;

        internal static void Reset()
        {
            mousePosition = move = Vector3.zero;
            leftButton = false;
        }
    }
}
