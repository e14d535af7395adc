/*
 * Looks up the IInputManager through the GameController once at Start.
 */
using UnityEngine;

namespace Zenvotix
{
    public class GameServer : MonoBehaviour
    {
        void Start()
        {
            GameController.Instance.GetComponentManager<IInputManager>();
        }

        void Update()
        {
        }
    }
}
