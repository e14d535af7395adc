/*
 * Lets the owning client drag the cue ball with the mouse and strike it. While the left button is
 * held, a sphere is cast from the main camera through the cursor inside this object's own physics
 * scene. A hit inside the table bounds moves the ball there, and a miss zeroes its velocity.
 * Movement applies the shot as an impulse and then tells this scene's GameManager, which waits for
 * the ball to stop before passing the turn.
 */
using UnityEngine;

namespace Zenvotix
{
    public class CueBall : Ball
    {
        [SerializeField]
        private LayerMask layerMask;
        [SerializeField]
        private CreateBounds createBounds;
        [SerializeField]
        private float sphereRadius = 1f;

        [SerializeField] private bool isDraggable = false;

        private new Camera camera;
        /// <summary>
        /// The last cast's origin, direction and distance are kept so the selection gizmo can draw
        /// it.
        /// </summary>
        Vector3 origin = new Vector3();
        Vector3 direction;
        float hitDistance;
        public override void Start()
        {
            base.Start();
            camera = Camera.main;
        }

        private void LateUpdate()
        {
            // Dragging needs three things at once: this client owns the ball, isDraggable is set,
            // and the left mouse button is held.
            if (IsOwner)
            {
                if (isDraggable)
                {
                    if (Input.GetKey(KeyCode.Mouse0))
                    {
                        DragController();
                    }
                }
            }

        }

        public void Movement(Vector3 direction, float forceStick)
        {
            // The impulse changes velocity by direction times forceStick divided by mass; for
            // example, direction (0,0,1), force 5 and mass 1 give a speed of 5 along z.
            rigidbody.AddForce(direction * forceStick, ForceMode.Impulse);
            // Reports the shot to this scene's match manager so it can wait for the ball to stop
            // and pass the turn.
            GameManager.FindInScene(gameObject.scene)?.OnPlayerShoot();
        }

        private void DragController()
        {
            var mouse = Input.mousePosition;

            Ray ray = camera.ScreenPointToRay(mouse);

            origin = ray.origin;
            direction = ray.direction;
            var maxCastDistance = 35.0f;

            // Casting in the object's own physics scene finds the colliders of a scene loaded with
            // local physics, which the default physics scene does not contain.
            var scene = gameObject.scene.GetPhysicsScene();

            if (scene.SphereCast(origin, sphereRadius, direction, out RaycastHit hit, maxCastDistance, layerMask, QueryTriggerInteraction.UseGlobal))
            {
                hitDistance = hit.distance;
                // Moving along the ray by the hit distance gives the sphere's centre at contact;
                // for example, a distance of 10 puts the ball 10 units from the camera.
                var positionToDrag = origin + direction * hitDistance;
                // A hit outside the bounds leaves the ball in place, though hitDistance is still
                // updated.
                if (createBounds.InAreaBounds(positionToDrag))
                {
                    DragBall(positionToDrag);
                }
            }
            else
            {
                // After a miss the gizmo draws the full 35-unit cast.
                hitDistance = maxCastDistance;
                IdleBall();
            }
        }

        private void DragBall(Vector3 positionToDrag)
        {
            transform.position = positionToDrag;
        }

        private void IdleBall()
        {
            // Only linear velocity is cleared; any spin is kept.
            rigidbody.linearVelocity = Vector3.zero;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Debug.DrawLine(origin, origin + direction * hitDistance);
            Gizmos.DrawWireSphere(origin + direction * hitDistance, sphereRadius);
        }
    }
}
