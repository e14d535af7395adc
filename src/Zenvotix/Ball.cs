using FishNet.Object;
using UnityEngine;

namespace Zenvotix
{
    public class Ball : NetworkBehaviour, IBall
    {
        protected Rigidbody rigidbody;
        /// <summary>
        /// Refreshed every physics step, so it can lag one FixedUpdate behind the rigidbody.
        /// </summary>
        [SerializeField] private bool isStopped = true;
        private const float velocityThreshold = 0.01f; // Ajuste conforme necessário
        private const float angularThreshold = 0.01f;

        public virtual void Start()
        {
            TryGetComponent<Rigidbody>(out rigidbody);
            // Registers itself with its own scene's GameManager ball list and removes itself in
            // OnDestroy, so the list only tracks live balls.
            GameManager.FindInScene(gameObject.scene)?.Balls.Add(this);
        }

        private void FixedUpdate()
        {
            UpdateStoppedState();
        }

        private void UpdateStoppedState()
        {
            // Squared magnitudes are compared with the squared threshold to avoid a square root:
            // 0.01 becomes 0.0001.
            bool velocityStopped = rigidbody.linearVelocity.sqrMagnitude < velocityThreshold * velocityThreshold;
            bool angularStopped = rigidbody.angularVelocity.sqrMagnitude < angularThreshold * angularThreshold;

            // Estado de parada quando ambas as velocidades são zero
            isStopped = velocityStopped && angularStopped;
        }

        internal void SetIsKinematic(bool activated)
        {
            rigidbody.isKinematic = activated;
        }


        public bool IsStopped()
        {
            return isStopped;
        }


        private void OnDestroy()
        {
            GameManager.FindInScene(gameObject.scene)?.Balls.Remove(this);
        }
    }
}
