/*
 * On Start, starts both a FishNet server and client when no host is running yet, otherwise only a
 * client, and logs which role it took.
 */
using FishNet;
using UnityEngine;

namespace Zenvotix
{
    public class AutoConnectHostAndClient : MonoBehaviour
    {
        private void Start()
        {
            if (!InstanceFinder.IsHostStarted)
            {
                InstanceFinder.ServerManager.StartConnection();
                InstanceFinder.ClientManager.StartConnection();
                
                Debug.Log("Server");
            }
            else
            {
                InstanceFinder.ClientManager.StartConnection();
                
                Debug.Log("Client");
            }
        }
    }
}
