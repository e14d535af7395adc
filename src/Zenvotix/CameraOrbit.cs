using UnityEngine;

namespace Zenvotix
{
    public class CameraOrbit : MonoBehaviour
    {
        public Transform target; // O taco
        public float rotationSpeed = 5f; // Velocidade da rotação
        public float distance = 1.5f; // Distância da câmera ao taco
        public Vector2 verticalLimits = new Vector2(-30f, 30f); // Limites para rotação vertical (pitch)
        public LayerMask collisionLayers; // Camadas que representam os obstáculos

        private float currentX;
        private float currentY;
        private BoxCollider cueCollider;

        private void Start()
        {
            // WillCollide depends on this BoxCollider being present on the same object.
            cueCollider = GetComponent<BoxCollider>();

            if (target != null)
            {
                UpdateCuePosition();
            }
        }

        public void UpdateOrbit()
        {
            if (target == null)
                return;

            // Verifica se o botão do mouse está pressionado
            if (Input.GetMouseButton(0))
            {
                float mouseX = Input.GetAxis("Mouse X");
                float mouseY = Input.GetAxis("Mouse Y");

                // Calcula os novos ângulos
                float newX = currentX + (mouseX * rotationSpeed);
                // Only the pitch is clamped to verticalLimits; yaw grows without bound.
                float newY = Mathf.Clamp(currentY - (mouseY * rotationSpeed), verticalLimits.x, verticalLimits.y);

                // Verifica se a nova posição colidiria com paredes ou objetos
                if (!WillCollide(newX, newY))
                {
                    print("aki");
                    currentX = newX;
                    currentY = newY;
                    UpdateCuePosition();
                }
            }
        }
        
        /// <summary>
        /// Places the object at distance behind the target along the rotated -Z axis, e.g. distance
        /// 1.5 with zero angles gives target.position plus (0, 0, -1.5).
        /// </summary>
        private void UpdateCuePosition()
        {
            // Calcula a posição com base na rotação atual
            Vector3 offset = new Vector3(0, 0, -distance);
            Quaternion rotation = Quaternion.Euler(currentY, currentX, 0);
            transform.position = target.position + rotation * offset;

            // Faz a câmera olhar para o alvo
            transform.LookAt(target);
        }

        /// <summary>
        /// Tests the same placement UpdateCuePosition would use, with this object's BoxCollider
        /// half extents, before committing the angles.
        /// </summary>
        private bool WillCollide(float newX, float newY)
        {
            // Calcula a posição hipotética com base nos novos ângulos
            Vector3 offset = new Vector3(0, 0, -distance);
            Quaternion rotation = Quaternion.Euler(newY, newX, 0);
            Vector3 hypotheticalPosition = target.position + rotation * offset;

            // Verifica colisões usando o BoxCollider
            Collider[] collisions = Physics.OverlapBox(
                hypotheticalPosition,
                cueCollider.size / 2, // Usa a metade do tamanho do BoxCollider
                rotation,
                collisionLayers
            );

            // Se houver qualquer colisão, retorna true
            return collisions.Length > 0;
        }
    }
}
