/*
 * Connects a button and a slider to a stick handler: a click launches the stick, and each slider
 * change sets the stick force to the slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenvotix
{
    public class UIController : MonoBehaviour
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Slider slider;

        public void SetIsOwnerPlayer(StickHandlerOld handler)
        {
            // Listeners build up, so each call adds one more pair to both controls.
            button.onClick.AddListener(() => handler.Launch());
            slider.onValueChanged.AddListener((value) => handler.SetForceStick(value));
        }
    }
}
