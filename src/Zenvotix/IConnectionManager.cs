/*
 * Maps integer client ids to player controllers, letting callers register, look up and remove each
 * player.
 */
using FishNet.Connection;
using UnityEngine;

namespace Zenvotix
{
    public interface IConnectionManager
    {
        void AddConnection(int clientId, IPlayerController playerController);
        IPlayerController GetPlayerController(int clientId);
        void RemoveConnection(int clientId);

    }
}
