using UnityEngine;

public class CreateBounds : MonoBehaviour
{
    public Vector3 areaCenter;  // Ponto central da área
    public Vector3 areaSize;    // Tamanho da área (largura, altura, profundidade)

    /// <summary>
    /// Computed once in Start from the transform position at that time, so moving the object later
    /// does not move the checked area.
    /// </summary>
    private Bounds bounds;

    // Start é chamado antes da primeira atualização
    private void Start()
    {

        // Calcula os limites da área
        bounds = new Bounds(areaCenter + this.transform.position, areaSize);
        
    }

    public bool InAreaBounds(Vector3 position)
    {
        return bounds.Contains(position);
    }
    
    // Para visualizar a área no Editor
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(areaCenter + this.transform.position, areaSize);
    }
}
