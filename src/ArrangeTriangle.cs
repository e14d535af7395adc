/*
 * Once at Start, places exactly three assigned transforms as the corners of an equilateral
 * triangle on a horizontal circle around center; any other count logs an error instead.
 */
using UnityEngine;

public class ArrangeTriangle : MonoBehaviour
{
    [Header("Objetos que formarão o triângulo")]
    public Transform[] objectsToArrange;

    [Header("Configurações do Triângulo")]
    public float radius = 5f; // Raio para distribuir os objetos
    public Vector3 center = Vector3.zero; // Centro do triângulo

    void Start()
    {
        if (objectsToArrange == null || objectsToArrange.Length != 3)
        {
            Debug.LogError("É necessário exatamente 3 objetos referenciados para formar um triângulo!");
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // Angles are 0, 2π/3 and 4π/3; with radius 5 the first corner lands at center plus (5,
            // 0, 0).
            float angle = i * Mathf.PI * 2f / 3f; // Divide o círculo em 3 partes iguais
            float x = center.x + Mathf.Cos(angle) * radius;
            float z = center.z + Mathf.Sin(angle) * radius;
            objectsToArrange[i].position = new Vector3(x, center.y, z);
        }
    }
}
