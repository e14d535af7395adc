/*
 * Each frame sweeps a sphere along either the mouse ray through the main camera or this object's
 * forward axis. It stores the first object hit within maxDistance that passes the layer mask. The
 * stored origin, direction and hit distance are then reused by the editor gizmo drawing when the
 * object is selected.
 */
using UnityEngine;

namespace Zenvotix
{
    public class SphereCaster : MonoBehaviour
    {
        public GameObject currentHitObject;
        public float sphereRadius;
        public float maxDistance;
        public LayerMask layerMask;
        public bool UseCamera;

        private Vector3 origin;
        private Vector3 direction;
        private float currentHitDistance;

        private void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            // Camera.main is queried only when UseCamera is set, so forward mode works without a
            // main camera. In forward mode the default ray is never read.
            Ray ray = UseCamera ? Camera.main.ScreenPointToRay(mousePosition) : default;
            if (UseCamera)
            {
                origin = ray.origin;
                direction = ray.direction;
            }
            else
            {
                origin = transform.position;
                direction = transform.forward;
            }

            RaycastHit hit;

            // Casts in this object's own scene's physics scene, so a scene with its own physics
            // only sees its own colliders.
            if (gameObject.scene.GetPhysicsScene().SphereCast(origin,sphereRadius, direction, out hit, maxDistance, layerMask))
            {
                currentHitObject = hit.transform.gameObject;
                currentHitDistance = hit.distance;
            }
            else
            {
                currentHitObject = null;
                // On a miss the distance falls back to maxDistance, so the gizmo shows the full
                // sweep length.
                currentHitDistance = maxDistance;
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Debug.DrawLine(origin, origin + direction * currentHitDistance);
            Gizmos.DrawWireSphere(origin + direction * currentHitDistance, sphereRadius);
        }
    }
}
