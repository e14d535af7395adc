// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): a button's click and a
// slider's value, as the start's typed lines use them.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private Action<T0> listeners;

        public void AddListener(Action<T0> call) => listeners += call;

        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public readonly UnityEvent onClick = new();
    }

    public class Slider : MonoBehaviour
    {
        public readonly UnityEvent<float> onValueChanged = new();
        private float current;

        public float value
        {
            get => current;
            set
            {
                if (value != current)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
