/*
 * Exposes a player's spawn action, game object, display name and network connection to other code.
 */
using FishNet.Connection;
using UnityEngine;
namespace Zenvotix
{
    public interface IPlayerController
    {
        void SpawnPlayer();

        GameObject GetGameObject();
        string GetPlayerName();
        NetworkConnection GetNetworkConnection();
    }
}   
