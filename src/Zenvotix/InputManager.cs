/*
 * Owns an InputSystem_Actions instance and switches it on and off whenever this component is
 * enabled or disabled.
 */
using System;
using UnityEngine;

namespace Zenvotix
{
    public class InputManager : MonoBehaviour, IInputManager
    {
        private InputSystem_Actions inputSystemActions;
        private void Awake()
        {
            // Awake runs before OnEnable, so the instance exists by the time Enable is called.
            inputSystemActions = new InputSystem_Actions();
        }
        private void OnEnable()
        {
            inputSystemActions.Enable();
        }
        private void OnDisable()
        {
            inputSystemActions.Disable();
        }

        public Vector2 GetMousePosition()
        {
            throw new NotSupportedException();
        }
    }
}
