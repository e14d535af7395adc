/*
 * Abstracts input reading so callers get the mouse position as a 2D vector.
 */
using UnityEngine;

namespace Zenvotix
{
    public interface IInputManager
    {
        Vector2 GetMousePosition();
    }
}
