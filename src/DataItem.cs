/*
 * Declares an empty ScriptableObject type that can be created as an asset from the editor's create
 * menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DataItem", menuName = "Scriptable Objects/DataItem")]
public class DataItem : ScriptableObject
{
   
}
